using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WebRecorderUtils;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// ScreenshotsManager.IsSimilar on PNG screenshots written and read back: the step generator
    /// closes a step when the page image changed.
    /// </summary>
    public class ScreenshotsManagerTests
    {
        [Fact]
        public void IsSimilar_TrueForSamePageWithSmallChange_FalseForOtherPage()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ScreenshotsManagerTests_" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                using (var page = LoadPng(dir, "page.png", g => DrawForm(g, false)))
                using (var pageWithCursor = LoadPng(dir, "page_cursor.png", g => DrawForm(g, true)))
                using (var otherPage = LoadPng(dir, "other.png", DrawStripes))
                {
                    var manager = new ScreenshotsManager();
                    Assert.True(manager.IsSimilar(page, pageWithCursor, false));
                    Assert.False(manager.IsSimilar(page, otherPage, false));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static Bitmap LoadPng(string dir, string name, Action<Graphics> draw)
        {
            var path = Path.Combine(dir, name);
            using (var image = new Bitmap(120, 80, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    draw(g);
                }
                image.Save(path, ImageFormat.Png);
            }
            return new Bitmap(path);
        }

        /// <summary>
        /// A header bar and two input fields; optionally a small dot, like a cursor.
        /// </summary>
        private static void DrawForm(Graphics g, bool withDot)
        {
            g.FillRectangle(Brushes.DarkBlue, 0, 0, 120, 15);
            g.DrawRectangle(Pens.Black, 10, 25, 90, 14);
            g.DrawRectangle(Pens.Black, 10, 50, 90, 14);
            if (withDot)
            {
                g.FillRectangle(Brushes.Black, 60, 70, 2, 2);
            }
        }

        private static void DrawStripes(Graphics g)
        {
            for (int x = 0; x < 120; x += 6)
            {
                g.FillRectangle(Brushes.Black, x, 0, 3, 80);
            }
        }
    }
}
