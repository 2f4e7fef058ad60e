using System.IO;
using System.Linq;
using Cyvovel.Player.WebSite;
using TelraVan.Interfaces.Recorder;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The synchronizer's blueprint import: SapGuiRecorderManager runs the ABAP export on the SAP
    /// session with the file it should write, and the file is handed on to the site (PlayerSite on
    /// 127.0.0.1) as the synchronizer form does after it.
    /// </summary>
    [Collection("SapSession")]
    public class SynchronizerTests
    {
        private readonly SapSessionStandIn sap = new SapSessionStandIn(LaunchMode.IMPORT_BLUEPRINTS);

        [Fact]
        public void RunsTheAbapExportAndUploadsItsFile()
        {
            PlayerDirectories.getInstance().initSynchronizerFile(LaunchMode.IMPORT_BLUEPRINTS);
            string exportFile = PlayerDirectories.getInstance().SynchronizerImportFilePath;
            var synchParams = new SynchronizationParams();

            Assert.True(SapSessionStandIn.Resolve<ISapGuiRecorderManager>().SynchronizeSAPData(LaunchMode.IMPORT_BLUEPRINTS, synchParams));

            Assert.Equal("SendCommand(/*ZPANAYA_SOLMAN_SYNCH R_EXP_BP=X; FILENAME=" + exportFile + ")", sap.Session.Calls.Single());
            // What the ABAP program writes to the file it was given.
            File.WriteAllText(exportFile, "BP;Order to Cash;1.0");
            using (var site = new PlayerSite("u1"))
            {
                site.ReplyPlain("/hotSynchServlet/", "S");

                Assert.True(PlayerWebSiteFacade.GetInstance().UploadSynchronizerData(LaunchMode.IMPORT_BLUEPRINTS, synchParams));
                Assert.Equal("POST /hotSynchServlet/?uid=u1&action=importBlueprints\nBP;Order to Cash;1.0", site.Received.Single());
            }
        }
    }
}
