// Stand-in for AForge.Imaging 2.2.5 (LGPL, not served by any registry): a small working
// replacement of the exhaustive template matching that WebRecorderUtils.ScreenshotsManager calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Imaging
{
    /// <summary>
    /// One place where the template was found in the image, with its similarity (0..1).
    /// </summary>
    public class TemplateMatch
    {
        public TemplateMatch(Rectangle rect, float similarity)
        {
            Rectangle = rect;
            Similarity = similarity;
        }

        public Rectangle Rectangle { get; private set; }

        public float Similarity { get; private set; }
    }

    /// <summary>
    /// Slides the template over every position of the image and scores each position by
    /// 1 - (sum of absolute gray differences) / (template pixels * 255). Positions scoring at least
    /// the threshold are returned best first; a position overlapping a better one is dropped.
    /// </summary>
    public class ExhaustiveTemplateMatching
    {
        private readonly float similarityThreshold;

        public ExhaustiveTemplateMatching(float similarityThreshold)
        {
            this.similarityThreshold = similarityThreshold;
        }

        public TemplateMatch[] ProcessImage(Bitmap image, Bitmap template)
        {
            if (template.Width > image.Width || template.Height > image.Height)
            {
                throw new ArgumentException("Template's size should be smaller or equal to source image's size.");
            }

            int iw = image.Width, ih = image.Height, tw = template.Width, th = template.Height;
            byte[] img = GrayImage.Read(image, 0.2125, 0.7154, 0.0721);
            byte[] tpl = GrayImage.Read(template, 0.2125, 0.7154, 0.0721);
            double maxDiff = (double)tw * th * 255;

            var candidates = new List<TemplateMatch>();
            for (int y = 0; y <= ih - th; y++)
            {
                for (int x = 0; x <= iw - tw; x++)
                {
                    long diff = 0;
                    for (int ty = 0; ty < th; ty++)
                    {
                        int io = (y + ty) * iw + x, to = ty * tw;
                        for (int tx = 0; tx < tw; tx++)
                        {
                            diff += Math.Abs(img[io + tx] - tpl[to + tx]);
                        }
                    }
                    float similarity = (float)(1 - diff / maxDiff);
                    if (similarity >= similarityThreshold)
                    {
                        candidates.Add(new TemplateMatch(new Rectangle(x, y, tw, th), similarity));
                    }
                }
            }

            candidates.Sort((a, b) => b.Similarity.CompareTo(a.Similarity));
            var matches = new List<TemplateMatch>();
            foreach (var candidate in candidates)
            {
                if (!matches.Exists(m => m.Rectangle.IntersectsWith(candidate.Rectangle)))
                {
                    matches.Add(candidate);
                }
            }
            return matches.ToArray();
        }
    }
}
