using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Runner;
using Cyvovel.Player.WebSite;
using TelraVan.Interfaces.Recorder;
using WeltaRa.Api.Impl;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The synchronizer's blueprint import: SapGuiRecorderManager runs the ABAP export on the SAP
    /// session with the file it should write, and the file is handed on to the site (PlayerSite on
    /// 127.0.0.1) as the synchronizer form does after it; the launch of the synchronizer's form.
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

        /// <summary>
        /// A synchronizer launch shows its form until the user closes it (here SAP GUI cannot be
        /// reached, so the form offers only Close); Close ends the form and the run.
        /// </summary>
        [Fact]
        public void CloseEndsTheSynchronizerForm()
        {
            using (var site = new PlayerSite("u1"))
            {
                var launch = new Thread(() => GuiRunner.Run(new GuiInitializerContext { LaunchMode = LaunchMode.IMPORT_BLUEPRINTS, Uid = "u1" }, null)) { IsBackground = true };
                launch.SetApartmentState(ApartmentState.STA);
                launch.Start();
                Button close = null;
                Assert.True(SpinWait.SpinUntil(() => (close = PlayerNavigator.GetInstance().CurrentForm?.Controls.Find("btnClose", true).Cast<Button>().SingleOrDefault()) != null
                    && close.IsHandleCreated && (bool)close.Invoke(new Func<bool>(() => close.Visible)), 30000));

                close.Invoke(new Action(close.PerformClick));

                Assert.True(launch.Join(30000));
                Assert.True(PlayerNavigator.GetInstance().CurrentForm.IsDisposed);
            }
        }
    }
}
