using Cyvovel.Player;
using Cyvovel.Player.Infrastructure;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;
using Microsoft.Win32;
using TelraVan;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The site's launch line, read by the Player's ProgramArgumentsReader (args[0] is the program).
    /// </summary>
    public class ProgramArgumentsReaderTests
    {
        private static ProgramArguments Read(params string[] args)
        {
            StartupUtil.Arguments = args;
            try
            {
                return new ProgramArgumentsReader().ReadProgramArguments();
            }
            finally
            {
                StartupUtil.Arguments = null;
            }
        }

        [Fact]
        public void PlayerRecorderAndAppenderLaunchesAreRead()
        {
            var player = Read("CyvovelPlayer.exe", "u1", "https://site.example:443/", "PLAYER", "QC", "5123", "Vendor", "1000");
            Assert.True(player.AreAllArgumentsValid);
            Assert.Equal("u1", player.PlayerUid);
            Assert.Equal("https://site.example/", player.ServerUrl);
            Assert.Equal(LaunchMode.PLAYER, player.LaunchMode);
            Assert.Equal(LaunchBy.QC, player.LaunchBy);
            Assert.Equal(5123, player.ExternalApplicationRunId);
            Assert.Equal("Vendor", player.ParamName);
            Assert.Equal("1000", player.ParamValue);

            var recorder = Read("CyvovelPlayer.exe", @"u2&&&bob&&&Root\Sub&&&77", "https://site.example/", "RECORDER", "QC");
            Assert.True(recorder.AreAllArgumentsValid);
            Assert.Equal("u2", recorder.PlayerUid);
            Assert.Equal("bob", recorder.QcUserName);
            Assert.Equal(@"Root\Sub", recorder.QcFolderPath);
            Assert.Equal("77", recorder.QcInstantTestFolderId);
            Assert.Equal(LaunchMode.RECORDER, recorder.LaunchMode);
            Assert.Equal(-1, recorder.ExternalApplicationRunId);

            var appender = Read("CyvovelPlayer.exe", "u3", "https://site.example/", "appender", "15");
            Assert.True(appender.AreAllArgumentsValid);
            Assert.Equal(LaunchMode.APPENDER, appender.LaunchMode);
            Assert.Equal(15, appender.stepIdToBreak);
            Assert.Equal(LaunchBy.Unknown, appender.LaunchBy);

            // A seamless instant test is an instant test and a SAP recorder: its run id is read.
            var seamless = Read("CyvovelPlayer.exe", "u4", "https://site.example/", "RECORDER_INSTANT_TEST_SEAMLESS", "WIDGETQC", "4321");
            Assert.True(seamless.AreAllArgumentsValid);
            Assert.True(seamless.IsSeamless && seamless.LaunchMode.IsSapProject());
            Assert.Equal(4321, seamless.ExternalApplicationRunId);

            // Recording an Oracle test from a requirement is an Oracle recording, which is web.
            var oracle = Read("CyvovelPlayer.exe", "u5", "https://site.example/", "ORACLE_RECORDER_FROM_REQUIREMENT", "CYVOVEL");
            Assert.True(oracle.LaunchMode.IsOracleRecorder() && oracle.LaunchMode.IsWeb());
        }

        /// <summary>
        /// The initializer hands the launch line's QC user, folder and run id to the site facade,
        /// which puts them into every recording upload.
        /// </summary>
        [Fact]
        public void QcUserFolderAndRunIdOfTheLaunchLineReachTheUpload()
        {
            using (var site = new PlayerSite("u7"))
            {
                AppSettings.init(Registry.CurrentUser.CreateSubKey(@"Software\CyvovelPlayerTests"));
                var args = Read("CyvovelPlayer.exe", "u7&&&qcbob&&&Root/Sub", WebSiteConnector.GetInstance().GetSiteUrl(), "RECORDER_INSTANT_TEST_SEAMLESS", "WIDGETQC", "4321");
                try
                {
                    typeof(ApplicationInitializer).GetMethod("LoadSettingsAndProperties", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(new ApplicationInitializer(null, null), new object[] { args });
                    PlayerWebSiteFacade.GetInstance().UploadScenario(new UploadMultiRecordingRequest(), false);
                }
                finally
                {
                    PlayerAppContext.GetInstance().IsSeamless = false;
                }

                string upload = site.RequestOf("UploadMultiRecordingRequest");
                Assert.Contains("<uid>u7</uid>", upload);
                Assert.Contains("<qcUserName>qcbob</qcUserName>", upload);
                Assert.Contains("<qcFolderId>Root/Sub</qcFolderId>", upload);
                Assert.Contains("<externalApplicationRunId>4321</externalApplicationRunId>", upload);
            }
        }

        [Fact]
        public void RunIdThatIsNoNumberMakesTheLaunchInvalid()
        {
            var args = Read("CyvovelPlayer.exe", "u1", "https://site.example/", "PLAYER", "CYVOVEL", "abc");
            Assert.False(args.AreAllArgumentsValid);
            Assert.Equal(LaunchMode.PLAYER, args.LaunchMode);
        }
    }
}
