using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvovel.Player.Record;
using Cyvovel.Player.Runner;
using PlayerLogic;
using PlayerLogic.Interfaces;
using WeltaRa.Api.Impl;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Defects reported while a manual-only recording runs (no SAP, web or universal engine), from the
    /// recorder's defect button (RecorderLogic) and from the player (PlayerDefectReporter): each takes
    /// a screenshot of the screen, uploads it to the site (PlayerSite on 127.0.0.1) and adds its defect
    /// event to the manual recording.
    /// </summary>
    [Collection("SapSession")]
    public class DefectTests
    {
        private readonly SapSessionStandIn sap = new SapSessionStandIn(LaunchMode.RECORDER);

        [Fact]
        public void DefectsOfAManualOnlyRecordingReachTheRecordingWithTheirScreenshots()
        {
            using (var site = new PlayerSite("u1"))
            {
                RecorderMgr.ClearInstance();
                GuiRunner.ActiveRunner = new GuiRunner(new GuiInitializerContext { LaunchMode = LaunchMode.RECORDER, Uid = "u1" }, null);
                var recorderLogic = SapSessionStandIn.Resolve<IRecorderLogic>();
                recorderLogic.StartRecordFromPlayer(new List<RecordingSystemType>());

                recorderLogic.CreateDefect();
                var defect = new DefectData();
                SapSessionStandIn.Resolve<PlayerDefectReporter>().ReportDefect(defect);

                Assert.True(File.Exists(defect.ScreenshotFullPath), defect.ScreenshotFullPath);
                Assert.Contains("<filename>" + defect.ScreenshotName + "</filename>", site.Requests.Last(body => body.Contains("<UploadScreenshotRequest")));
                RecorderMgr.getInstance().StopRecording(true);
                UploadMultiRecordingRequest request = RecorderMgr.getInstance().createUploadRecordingRequest(false, null, "comment", "actual", null);
                string manualRecording = request.recordingDataList.Single(entry => entry.recSysType == RecordingSystemType.MANUAL).guiRecordXml;
                Assert.Equal(2, manualRecording.Split(new[] { "ADD_DEFECT" }, System.StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void ManualRecordingStoppedWithoutKeepingItTakesNoMoreSteps()
        {
            var manual = new Cyvovel.Player.Record.Manual.ManualRecorderEngine();
            manual.StartRecording();
            manual.StopRecording(false);

            manual.AddManualStep("Open the order", "The order opens", "order.png", "SAP", "VA02", 0, "");

            Assert.False(manual.IsActionsRecorded());
        }
    }
}
