using Cyvovel.Player;
using Cyvovel.Player.Infrastructure;
using Cyvovel.Player.Utils;
using WeltaRa.Data.Enums;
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
