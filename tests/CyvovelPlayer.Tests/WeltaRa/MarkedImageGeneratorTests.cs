using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Cyvovel.Model;
using WeltaRa.Utils.Image;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class MarkedImageGeneratorTests
    {
        [Fact]
        public void BuildMarkedImage_DrawsMarkerAroundTheClick_AndLeavesTheRestFaded()
        {
            string path = CreateWhitePng(400, 400);
            var click = new DrawInformation { Type = DrawActionType.LEFT_CLICK, Location = new ActionLocation { X = 200, Y = 200 }, ActionIndex = 1 };

            using (Bitmap marked = new MarkedImageGenerator(new MarkedImageConfiguration()).BuildMarkedImage(path, new List<DrawInformation> { click }))
            {
                Assert.True(click.MarkedImageAvailable);
                Assert.True(CountNonWhite(marked, new Rectangle(180, 180, 40, 40)) > 0, "nothing drawn at the click");
                // the numbered marker sits about 125 px from the click, outside the click's area
                Assert.True(CountNonWhite(marked, new Rectangle(0, 0, 400, 400)) > CountNonWhite(marked, new Rectangle(150, 150, 100, 100)));
                Assert.Equal(Color.White.ToArgb(), marked.GetPixel(2, 2).ToArgb());
            }

            // On a small screenshot no spot 125 px from the click fits: the marker is drawn at the click.
            var smallClick = new DrawInformation { Type = DrawActionType.LEFT_CLICK, Location = new ActionLocation { X = 100, Y = 100 }, ActionIndex = 1 };
            using (Bitmap marked = new MarkedImageGenerator(new MarkedImageConfiguration()).BuildMarkedImage(CreateWhitePng(200, 200), new List<DrawInformation> { smallClick }))
            {
                Assert.True(CountNonWhite(marked, new Rectangle(80, 80, 40, 40)) > 0, "nothing drawn at the click");
            }
        }

        [Fact]
        public void BuildMarkedImage_ActionOutsideTheImage_IsNotMarked()
        {
            string path = CreateWhitePng(400, 400);
            var click = new DrawInformation { Type = DrawActionType.LEFT_CLICK, Location = new ActionLocation { X = 900, Y = 50 }, ActionIndex = 1 };

            using (Bitmap marked = new MarkedImageGenerator(new MarkedImageConfiguration()).BuildMarkedImage(path, new List<DrawInformation> { click }))
            {
                Assert.False(click.MarkedImageAvailable);
                Assert.False(string.IsNullOrEmpty(click.NoMarkedImageReason));
                Assert.Equal(0, CountNonWhite(marked, new Rectangle(0, 0, 400, 400)));
            }

            // -1 coordinates stand for an action without a location, which is marked.
            var noLocation = new DrawInformation { Type = DrawActionType.LEFT_CLICK, Location = new ActionLocation { X = -1, Y = -1 }, ActionIndex = 1 };
            new MarkedImageGenerator(new MarkedImageConfiguration()).BuildMarkedImage(path, new List<DrawInformation> { noLocation }).Dispose();
            Assert.True(noLocation.MarkedImageAvailable);
        }

        private static string CreateWhitePng(int width, int height)
        {
            string path = Path.Combine(Path.GetTempPath(), "marked_image_test_" + System.Guid.NewGuid() + ".png");
            using (var image = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                image.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static int CountNonWhite(Bitmap image, Rectangle area)
        {
            int count = 0;
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    if (image.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
