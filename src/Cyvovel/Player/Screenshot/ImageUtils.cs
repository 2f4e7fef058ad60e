using System.Drawing;

namespace Cyvovel.Player.Screenshot
{
    /// <summary>
    /// Checks on captured images.
    /// </summary>
    public class ImageUtils
    {
        public static readonly ImageUtils Instance = new ImageUtils();

        /// <summary>
        /// The share of black pixels in the image, in percent (0 to 100); a window drawn off screen
        /// is captured black.
        /// </summary>
        public double CalculateBlackness(Bitmap image)
        {
            long black = 0;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    Color pixel = image.GetPixel(x, y);
                    if (pixel.R == 0 && pixel.G == 0 && pixel.B == 0)
                    {
                        black++;
                    }
                }
            }
            long total = (long)image.Width * image.Height;
            return total == 0 ? 0 : black * 100.0 / total;
        }
    }
}
