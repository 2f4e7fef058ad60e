using System;
using System.IO;
using Cyvovel.Player.Screenshot;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A recording's screenshots go through the one upload queue; finishing the group waits for its
    /// uploads before the site is told the group is complete.
    /// </summary>
    [Collection("PlayerSite")]
    public class ScreenshotUploadTests
    {
        [Fact]
        public void FinishUploadReportsTheGroupAfterItsScreenshots()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cyvovel_shots_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "s1.png"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(dir, "s2.png"), new byte[] { 4, 5, 6 });
            using (var site = new PlayerSite("u4"))
            {
                var handler = new ScreenshotHandler(dir, "group-4", "u4");
                handler.UploadScreenshot(Path.Combine(dir, "s1.png"), "s1");
                handler.UploadScreenshot(Path.Combine(dir, "s2.png"), "s2");

                handler.FinishUpload();

                var requests = site.Requests;
                Assert.Equal(3, requests.Count);
                Assert.Contains("<filename>s1</filename>", requests[0]);
                Assert.Contains("<fileContentBase64>AQID</fileContentBase64>", requests[0]);
                Assert.Contains("<filename>s2</filename>", requests[1]);
                Assert.Contains("<UpdateScreenshotsUploadFinishedRequest", requests[2]);
                Assert.Contains("<groupId>group-4</groupId>", requests[2]);
                Assert.Contains("<uploadCanceled>false</uploadCanceled>", requests[2]);
            }
            Directory.Delete(dir, true);
        }
    }
}
