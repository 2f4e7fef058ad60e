using System;
using System.Drawing;
using System.Windows.Forms;
using WeltaRa.Utils.win;

namespace WeltaRa.Utils.Image
{
    /// <summary>
    /// Captures the whole desktop: all screens together, or only the primary one. The window
    /// arguments are not used.
    /// </summary>
    public class FullScreenImageCaptureLogic : IImageCaptureLogic
    {
        private readonly bool allScreens;

        public FullScreenImageCaptureLogic(bool allScreens)
        {
            this.allScreens = allScreens;
        }

        public CapturedImageData CaptureAppImage(IntPtr windowHandle, WindowInfo windowInfo)
        {
            Rectangle bounds = allScreens ? SystemInformation.VirtualScreen : Screen.PrimaryScreen.Bounds;
            var bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return new CapturedImageData(bitmap, bounds.X, bounds.Y);
        }
    }
}
