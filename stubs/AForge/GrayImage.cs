// Stand-in for AForge.Imaging 2.2.5 (LGPL, not served by any registry): a small working
// replacement of what WebRecorderUtils.ScreenshotsManager calls. This file holds the pixel access the filters
// below share: 8 bpp grayscale bitmaps read and written through LockBits.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    internal static class GrayImage
    {
        /// <summary>
        /// Reads the bitmap's pixels as gray levels: an 8 bpp image gives its index values, any
        /// other format gives the weighted sum of red, green and blue.
        /// </summary>
        public static byte[] Read(Bitmap image, double cr, double cg, double cb)
        {
            int width = image.Width, height = image.Height;
            var gray = new byte[width * height];
            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    var row = new byte[width];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, width);
                        Buffer.BlockCopy(row, 0, gray, y * width, width);
                    }
                }
                finally
                {
                    image.UnlockBits(data);
                }
                return gray;
            }

            using (var rgb = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(rgb))
                {
                    g.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                }
                BitmapData data = rgb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    var row = new byte[width * 3];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, row.Length);
                        for (int x = 0; x < width; x++)
                        {
                            // 24 bpp rows are stored blue, green, red.
                            double v = cr * row[3 * x + 2] + cg * row[3 * x + 1] + cb * row[3 * x];
                            gray[y * width + x] = (byte)Math.Min(255, Math.Max(0, (int)(v + 0.5)));
                        }
                    }
                }
                finally
                {
                    rgb.UnlockBits(data);
                }
            }
            return gray;
        }

        /// <summary>
        /// Builds an 8 bpp grayscale bitmap (palette 0..255) from gray levels.
        /// </summary>
        public static Bitmap Write(byte[] gray, int width, int height)
        {
            var image = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = image.Palette;
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            image.Palette = palette;

            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(gray, y * width, IntPtr.Add(data.Scan0, y * data.Stride), width);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
            return image;
        }
    }
}
