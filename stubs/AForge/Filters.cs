// Stand-in for AForge.Imaging 2.2.5 (LGPL, not served by any registry): a small working
// replacement of the filters that WebRecorderUtils.ScreenshotsManager calls (grayscale, Otsu threshold, edges).
using System;
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Turns a color image into an 8 bpp grayscale image, weighting red, green and blue.
    /// </summary>
    public class Grayscale
    {
        private readonly double RedCoefficient;
        private readonly double GreenCoefficient;
        private readonly double BlueCoefficient;

        public Grayscale(double cr, double cg, double cb)
        {
            RedCoefficient = cr;
            GreenCoefficient = cg;
            BlueCoefficient = cb;
        }

        public Bitmap Apply(Bitmap image)
        {
            byte[] gray = GrayImage.Read(image, RedCoefficient, GreenCoefficient, BlueCoefficient);
            return GrayImage.Write(gray, image.Width, image.Height);
        }
    }

    /// <summary>
    /// Binarizes a grayscale image at the threshold chosen by Otsu's method (the one that maximizes
    /// the variance between the two classes): pixels at or above it become 255, the others 0.
    /// </summary>
    public class OtsuThreshold
    {
        public Bitmap Apply(Bitmap image)
        {
            byte[] gray = GrayImage.Read(image, 0.2125, 0.7154, 0.0721);
            var histogram = new int[256];
            foreach (byte v in gray)
            {
                histogram[v]++;
            }

            int total = gray.Length;
            double sumAll = 0;
            for (int i = 0; i < 256; i++)
            {
                sumAll += i * (double)histogram[i];
            }

            double sumBelow = 0, maxVariance = -1;
            int countBelow = 0, threshold = 0;
            for (int t = 0; t < 256; t++)
            {
                // Class "below" holds the levels < t, class "above" the levels >= t.
                int countAbove = total - countBelow;
                if (countBelow > 0 && countAbove > 0)
                {
                    double meanBelow = sumBelow / countBelow;
                    double meanAbove = (sumAll - sumBelow) / countAbove;
                    double variance = (double)countBelow * countAbove * (meanBelow - meanAbove) * (meanBelow - meanAbove);
                    if (variance > maxVariance)
                    {
                        maxVariance = variance;
                        threshold = t;
                    }
                }
                countBelow += histogram[t];
                sumBelow += t * (double)histogram[t];
            }

            var result = new byte[total];
            for (int i = 0; i < total; i++)
            {
                result[i] = (byte)((maxVariance >= 0 && gray[i] >= threshold) ? 255 : 0);
            }
            return GrayImage.Write(result, image.Width, image.Height);
        }
    }

    /// <summary>
    /// Simple edge detector: convolution with the kernel {0,-1,0; -1,4,-1; 0,-1,0}, clamped to
    /// 0..255. At the image border only the neighbours inside the image are used.
    /// </summary>
    public class Edges
    {
        private static readonly int[,] Kernel = { { 0, -1, 0 }, { -1, 4, -1 }, { 0, -1, 0 } };

        public Bitmap Apply(Bitmap image)
        {
            int width = image.Width, height = image.Height;
            byte[] gray = GrayImage.Read(image, 0.2125, 0.7154, 0.0721);
            var result = new byte[gray.Length];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sum = 0, weight = 0;
                    for (int ky = -1; ky <= 1; ky++)
                    {
                        for (int kx = -1; kx <= 1; kx++)
                        {
                            int nx = x + kx, ny = y + ky;
                            if (nx < 0 || ny < 0 || nx >= width || ny >= height)
                            {
                                continue;
                            }
                            int k = Kernel[ky + 1, kx + 1];
                            sum += k * gray[ny * width + nx];
                            weight += k;
                        }
                    }
                    // Inside the image the kernel sums to 0; at the border the missing neighbours
                    // leave a positive weight that the sum is divided by.
                    if (weight != 0)
                    {
                        sum /= weight;
                    }
                    result[y * width + x] = (byte)Math.Min(255, Math.Max(0, sum));
                }
            }
            return GrayImage.Write(result, width, height);
        }
    }
}
