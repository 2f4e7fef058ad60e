using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Cyvovel.Player.Recovery;
using CyvovelPlayer.Wpf.Events;
using GalaSoft.MvvmLight.Messaging;
using WeltaRa.Config;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A run whose results could not be sent is packed into a recovery zip; at the next start the
    /// user is asked (the recover dialog, answered here through its Messenger event) and the zip's
    /// request and log go to the site again. (The result popup that follows is WPF: on Mono, which
    /// has no PresentationFramework, recovery stops there and the zip stays.)
    /// </summary>
    [Collection("PlayerSite")]
    public class RecoveryTests
    {
        [Fact]
        public void FailedRunIsPackedAndReUploadedAtTheNextStart()
        {
            PlayerDirectories dirs = PlayerDirectories.getInstance();
            Directory.CreateDirectory(dirs.CurrentRunScreenshotDirectory);
            foreach (string stale in RecoveryUtils.GetRecoveryFiles())
            {
                File.Delete(stale);
            }
            var finishRequest = new FinishPlaybackRequest { uid = "run-7", testResult = "Passed" };
            var logRequest = new UploadLogRequest { uid = "run-7", logBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("run log")) };
            RecoveryUtils.CreateRecoveryZipFile(finishRequest, logRequest, "run-7", "group-7", "Order entry", new List<Cyvovel.Model.Screenshot>());
            Assert.Single(RecoveryUtils.GetRecoveryFiles());

            object user = new object();
            Messenger.Default.Register<OpenRecoverMessageBoxEvent>(user, dialog => dialog.DialogResult = DialogResult.Yes);
            try
            {
                using (var site = new PlayerSite("u2"))
                {
                    site.Reply("CheckIfScenarioExistsRequest", "<BooleanResultResponse><serverTime>1</serverTime><result>false</result></BooleanResultResponse>");
                    site.Reply("FinishPlaybackRequest", "<UploadRecordingResponse><serverTime>1</serverTime><scenarioId>7</scenarioId></UploadRecordingResponse>");

                    RecoveryUtils.RecoverFailedRuns();

                    // A finish-playback zip skips the scenario ownership check.
                    Assert.Null(site.RequestOf("CheckIfScenarioExistsRequest"));
                    Assert.Contains("<uid>run-7</uid>", site.RequestOf("FinishPlaybackRequest"));
                    string log = site.RequestOf("UploadLogRequest");
                    string logText = Encoding.Default.GetString(Convert.FromBase64String(log.Split(new[] { "<logBase64>" }, StringSplitOptions.None)[1].Split('<')[0]));
                    Assert.StartsWith("Recovered with uid= u2", logText);
                    Assert.EndsWith("run log", logText);
                }
            }
            finally
            {
                Messenger.Default.Unregister(user);
                foreach (string zip in RecoveryUtils.GetRecoveryFiles())
                {
                    File.Delete(zip);
                }
            }
        }
    }
}
