using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Cyvovel.Player.Record;
using PlayerLogic.Interfaces;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A SAP session recorded as the Player records it: RecorderLogic sets up the SAP recorder engine
    /// and starts it through RecorderMgr, SAP GUI raises its events on the in-memory session, ZP_RECORD
    /// leaves its trace, RecorderMgr stops the recording and builds the upload request; the status bar's message is collected.
    /// </summary>
    [Collection("SapSession")]
    public class SapRecordingTests
    {
        private readonly SapSessionStandIn sap = new SapSessionStandIn(LaunchMode.RECORDER);

        [Fact]
        public void RecordsTheSessionIntoTheUploadRequest()
        {
            RecorderMgr.ClearInstance();
            var messages = new SapRecordingMessagesHandler();
            ((SapRecording)TelraVan.PlayerAppContext.GetInstance().SystemSpecificRecording).SapRecordingMessagesHandler = messages;
            SapSessionStandIn.Resolve<IRecorderLogic>().StartRecordFromPlayer(new List<RecordingSystemType> { RecordingSystemType.SAP });

            // The start sends ZP_RECORD the trace file's 8.3 path (kernel32, Windows only), then opens
            // the GUI recorder file with the session's recording on. Under Mono it stops at the 8.3
            // path and turns recording off again, so the rest of the start is done here as it does it.
            var recorderManager = SapSessionStandIn.Resolve<ISapGuiRecorderManager>();
            var sapConnector = SapSessionStandIn.Resolve<ISapGuiComConnectorService>();
            sapConnector.InitSessionRecordingFlags();
            sapConnector.InitRecorderFile(recorderManager.RecorderFilePath, RecorderMgr.getInstance().ScreenshotHandler.ScreenshotGroupId, "u1");

            sap.Session.RaiseFocusChanged(sap.OrderType);
            sap.Session.RaiseStartRequest();
            sap.OrderType.Text = "OR";
            sap.Session.RaiseChange(sap.OrderType, new object[] { new object[] { "SP", "text", "OR" } });
            sap.Session.RaiseEndRequest();
            // What ZP_RECORD writes for the client.
            File.WriteAllText(PlayerDirectories.getInstance().TraceFilePath.LongPath, "<trace tcode=\"VA01\"/>");

            RecorderMgr.getInstance().StopRecording(true);
            UploadMultiRecordingRequest request = RecorderMgr.getInstance().createUploadRecordingRequest(false, null, "comment", "actual", null);

            Assert.Equal(new[] { "SendCommand(/*ZP_RECORD P_TCODE=$CYVOVEL_END$;P_SCENAR=1;P_MODE=)" }, sap.Session.Calls);
            RecordingDataEntry entry = request.recordingDataList.Single();
            Assert.Equal(RecordingSystemType.SAP, entry.recSysType);
            Assert.Equal("<trace tcode=\"VA01\"/>", entry.traceXml);
            XElement recording = XElement.Parse(entry.guiRecordXml);
            XElement change = recording.Elements("event").Single(e => (string)e.Attribute("name") == "Change");
            Assert.Equal(sap.OrderType.Id, (string)change.Attribute("componentId"));
            Assert.Equal("OR", (string)change.Element("command").Element("param"));
            Assert.Equal("VA01", (string)recording.Elements("event").Single(e => (string)e.Attribute("name") == "EndRequest").Attribute("transaction"));
            Assert.Equal(RecorderMgr.getInstance().ScreenshotHandler.ScreenshotGroupId, request.screenshotGroupId);
            // The status bar's success message ("S") reached the recording's messages.
            Assert.Single(messages.GetAllMessages(), message => message.Contains("Order 4711 saved"));
        }
    }
}
