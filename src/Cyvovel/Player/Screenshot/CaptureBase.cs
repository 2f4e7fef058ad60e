using System.Drawing.Imaging;

namespace Cyvovel.Player.Screenshot
{
    /// <summary>
    /// What every screenshot capture of the Player shares: the image format of the files.
    /// </summary>
    public abstract class CaptureBase
    {
        public static readonly ImageFormat CaptureImageFormat = ImageFormat.Png;
    }
}
