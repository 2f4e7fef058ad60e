using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace WeltaRa.Utils.Image
{
    /// <summary>
    /// Screen capture and bitmap helpers (GDI+). Capturing needs a display.
    /// </summary>
    public class ImageHelper
    {
        /// <summary>
        /// Draws the image at the given size over white with the given opacity (0 to 1), which
        /// gives a faded copy.
        /// </summary>
        public static Bitmap ChangeOpacity(Bitmap image, int width, int height, float opacity)
        {
            var result = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(result))
            using (var attributes = new ImageAttributes())
            {
                graphics.Clear(Color.White);
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity }, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
            return result;
        }

        public static Bitmap CaptureWholeScreen(Screen screen)
        {
            return CaptureRectangle(screen.Bounds);
        }

        /// <summary>
        /// Saves as PNG, creating the directory when missing.
        /// </summary>
        public static void SaveImageToFile(Bitmap image, string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            image.Save(filePath, ImageFormat.Png);
        }

        /// <summary>
        /// Saves as PNG with 24 bits per pixel (no alpha channel), which keeps the files small.
        /// </summary>
        public static void SaveImageToFileIn24BppFormat(Bitmap image, string filePath)
        {
            using (Bitmap image24Bpp = image.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format24bppRgb))
            {
                SaveImageToFile(image24Bpp, filePath);
            }
        }

        /// <summary>
        /// Scales the image to fit in the target size, keeping its proportions.
        /// </summary>
        public static Bitmap GetPreviewImage(Bitmap source, int targetWidth, int targetHeight)
        {
            double scale = Math.Min((double)targetWidth / source.Width, (double)targetHeight / source.Height);
            int width = Math.Max(1, (int)(source.Width * scale));
            int height = Math.Max(1, (int)(source.Height * scale));
            var preview = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(preview))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(source, 0, 0, width, height);
            }
            return preview;
        }

        private static Bitmap CaptureRectangle(Rectangle bounds)
        {
            var bitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return bitmap;
        }
    }
}
