using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using WeltaRa.WebSite.ResponseXml;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// WebSiteConnector against a one-request site on 127.0.0.1 that speaks the player servlet
    /// protocol: a GZip XML request in, a GZip XML reply out.
    /// </summary>
    public class WebSiteConnectorTests
    {
        [Fact]
        public async Task SendServerRequest_PostsGzippedRequestXml_AndParsesTypedResponse()
        {
            Task<string> received = StartSite("<SignatureValidationResponse><serverTime>5</serverTime><result>true</result>"
                + "<signDate>2024-01-02T03:04:05</signDate></SignatureValidationResponse>");

            var response = WebSiteConnector.GetInstance().SendServerRequest(new ValidateSignatureRequest { uid = "u1", password = "secret" });

            var signature = Assert.IsType<SignatureValidationResponse>(response);
            Assert.True(signature.result);
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), signature.signDate);
            Assert.Equal(5, signature.serverTime);
            string request = await received;
            Assert.StartsWith("POST /playerServlet/\n<ValidateSignatureRequest", request);
            Assert.Contains("<uid>u1</uid>", request);
            Assert.Contains("<password>secret</password>", request);
        }

        [Theory]
        [InlineData("INVALID_REQ", typeof(WebSiteProtocolException))]
        [InlineData("AUTHENTICATION_FAILURE", typeof(WebSiteConnectorGeneralException))]
        public void SendServerRequest_FailureResponse_BecomesConnectorException(string reason, Type exceptionType)
        {
            StartSite("<PlayerFailureResponse><serverTime>1</serverTime><reason>" + reason + "</reason></PlayerFailureResponse>");

            var exception = Assert.Throws(exceptionType, () => WebSiteConnector.GetInstance().SendServerRequest(new CheckIfScenarioExistsRequest { uid = "u1" }));

            var failure = Assert.IsType<PlayerFailureResponse>(((WebSiteConnectorGeneralException)exception).Response);
            Assert.Equal(reason, failure.reason.ToString());
        }

        /// <summary>
        /// Points the connector at a new site that answers one request with the given XML; the task
        /// gives "METHOD path" and the unzipped request body.
        /// </summary>
        private static Task<string> StartSite(string replyXml)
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
                    byte[] reply = Encoding.UTF8.GetBytes(replyXml);
                    var zipped = new MemoryStream();
                    using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
                    {
                        gzip.Write(reply, 0, reply.Length);
                    }
                    context.Response.Close(zipped.ToArray(), false);
                    return context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + "\n" + body;
                }
                finally
                {
                    listener.Close();
                }
            });
        }
    }
}
