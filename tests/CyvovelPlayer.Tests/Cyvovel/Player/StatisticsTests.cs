using Cyvovel.Player;
using Cyvovel.Player.Utils;
using TelraVan;
using WeltaRa.Data.Enums;
using WeltaRa.Statistics;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Closing a player run: the run's statistics are written as XML (with the machine's versions)
    /// and uploaded to the site.
    /// </summary>
    [Collection("PlayerSite")]
    public class StatisticsTests
    {
        [Fact]
        public void ClosingAPlayerRunUploadsItsStatisticsXml()
        {
            using (var site = new PlayerSite("u3"))
            {
                PlayerAppContext.GetInstance().LaunchMode = LaunchMode.PLAYER;
                StatisticsMgr.getInstance().Stats.SapSystemName = "ERP";

                new ApplicationCloser(new PlayerLogManager()).FinishedCurrentRun(true);

                string upload = site.RequestOf("UploadStatisticsRequest");
                Assert.Contains("<uid>u3</uid>", upload);
                Assert.Contains("&lt;player-stats", upload);
                Assert.Contains("system_name=\"ERP\"", upload);
                Assert.Matches("windows_version=\"[^\"]+\"", upload);
            }
        }
    }
}
