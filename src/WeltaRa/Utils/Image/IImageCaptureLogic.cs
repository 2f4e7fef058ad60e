/*
 * Captures an image of a window from its handle and window info.
 */
using System;
using WeltaRa.Utils.win;

namespace WeltaRa.Utils.Image
{
    public interface IImageCaptureLogic
    {
        CapturedImageData CaptureAppImage(IntPtr windowHandle, WindowInfo windowInfo);
    }
}
