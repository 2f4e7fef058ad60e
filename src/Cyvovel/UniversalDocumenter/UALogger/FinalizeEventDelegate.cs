/*
 * Callback signature taking event details and a bitmap passed as the before screenshot.
 */
using System.Drawing;
namespace Cyvovel.UniversalDocumenter.UALogger{
    internal delegate void FinalizeEventDelegate(BaseEventDetails baseEventDetails, Bitmap beforeScreenshot);
}
