using System.Drawing;

namespace WeltaRa.Utils.win
{
    /// <summary>
    /// A captured image and where the captured window starts in it.
    /// </summary>
    public class CapturedImageData
    {
        public CapturedImageData(Bitmap screenshot, int windowX, int windowY)
        {
            Screenshot = screenshot;
            WindowX = windowX;
            WindowY = windowY;
        }

        public Bitmap Screenshot { get; private set; }
        public int WindowX { get; private set; }
        public int WindowY { get; private set; }
    }
}
