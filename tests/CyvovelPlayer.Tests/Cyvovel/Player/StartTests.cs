using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cyvovel.Player;
using Cyvovel.Player.Runner;
using TelraVan;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Runs the Player (Main -> PlayerMain.Init) in its own process, since it ends with
    /// Environment.Exit: without the WPF UI it stops where the navigation controller is resolved
    /// and closes through ApplicationCloser. The start of the app after that point is run here.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void PlayerLaunchRunsToTheUiBoundaryAndCloses()
        {
            // The program next to the tests (the test runner may load a shadow copy elsewhere).
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(Cyvovel.Player.PlayerMain).Assembly.Location));
            string tempDir = Path.Combine(Path.GetTempPath(), "cyvovel_start_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempDir);
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" u1 http://127.0.0.1:9/ PLAYER CYVOVEL")
            {
                UseShellExecute = false
            };
            // The Player keeps its files (log, terminate file) under the temp folder.
            startInfo.EnvironmentVariables["TMPDIR"] = tempDir;
            startInfo.EnvironmentVariables["TEMP"] = tempDir;
            using (Process player = Process.Start(startInfo))
            {
                Assert.True(player.WaitForExit(60000));
                Assert.Equal(0, player.ExitCode);
            }

            string log = File.ReadAllText(Directory.GetFiles(tempDir, "player.log", SearchOption.AllDirectories).Single());
            Assert.Contains("CyvovelPlayer.Wpf.Interfaces.INavigationController", log);
            Assert.Contains("Exiting", log);
            // The terminate file stands from the start of the closing until its end.
            Assert.Empty(Directory.GetFiles(tempDir, "terminate_*", SearchOption.AllDirectories));
        }

        /// <summary>
        /// A seamless launch at its first start: no run is active and no recording data is
        /// downloaded yet, so StartApp starts no seamless recording.
        /// </summary>
        [Fact]
        public void SeamlessLaunchGetsPastStartApp()
        {
            GuiRunner.ActiveRunner = null;
            PlayerAppContext.GetInstance().ModelSpecificRecording = null;
            PlayerAppContext.GetInstance().IsSeamless = true;
            try
            {
                new ApplicationInitializer(null, null).StartApp();
            }
            finally
            {
                PlayerAppContext.GetInstance().IsSeamless = false;
            }
        }
    }
}
