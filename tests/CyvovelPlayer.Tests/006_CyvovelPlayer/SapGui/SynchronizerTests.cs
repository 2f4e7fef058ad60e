using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Cyvovel.Player.WebSite;
using TelraVan.Interfaces.Recorder;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The synchronizer's blueprint import: SapGuiRecorderManager runs the ABAP export on the SAP
    /// session with the file it should write, and the file is handed on to the site (a one-request
    /// site on 127.0.0.1) as the synchronizer form does after it.
    /// </summary>
    [Collection("SapSession")]
    public class SynchronizerTests
    {
        private readonly SapSessionStandIn sap = new SapSessionStandIn(LaunchMode.IMPORT_BLUEPRINTS);

        [Fact]
        public async Task RunsTheAbapExportAndUploadsItsFile()
        {
            PlayerDirectories.getInstance().initSynchronizerFile(LaunchMode.IMPORT_BLUEPRINTS);
            string exportFile = PlayerDirectories.getInstance().SynchronizerImportFilePath;
            var synchParams = new SynchronizationParams();

            Assert.True(SapSessionStandIn.Resolve<ISapGuiRecorderManager>().SynchronizeSAPData(LaunchMode.IMPORT_BLUEPRINTS, synchParams));

            Assert.Equal("SendCommand(/*ZPANAYA_SOLMAN_SYNCH R_EXP_BP=X; FILENAME=" + exportFile + ")", sap.Session.Calls.Single());
            // What the ABAP program writes to the file it was given.
            File.WriteAllText(exportFile, "BP;Order to Cash;1.0");
            Task<string> received = StartSite("S");
            PlayerWebSiteFacade.GetInstance().InitUid("u1", true);

            Assert.True(PlayerWebSiteFacade.GetInstance().UploadSynchronizerData(LaunchMode.IMPORT_BLUEPRINTS, synchParams));
            Assert.Equal("POST /hotSynchServlet/?uid=u1&action=importBlueprints\nBP;Order to Cash;1.0", await received);
        }

        /// <summary>
        /// Points the site connector at a site that answers one upload with the given reply; the task
        /// gives "METHOD path?query" and the unzipped body.
        /// </summary>
        private static Task<string> StartSite(string reply)
        {
            var portProbe = new TcpListener(IPAddress.Loopback, 0);
            portProbe.Start();
            int port = ((IPEndPoint)portProbe.LocalEndpoint).Port;
            portProbe.Stop();
            string siteUrl = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(siteUrl);
            listener.Start();
            WebSiteConnector.GetInstance().InitServerUrl(siteUrl);

            return Task.Run(() =>
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(new GZipStream(context.Request.InputStream, CompressionMode.Decompress), Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    context.Response.Close(Encoding.UTF8.GetBytes(reply), false);
                    return context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + "\n" + body;
                }
                finally
                {
                    listener.Close();
                }
            });
        }
    }
}
