using System;
using System.Linq;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using WeltaRa.WebSite.ResponseXml;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// WebSiteConnector against the site on 127.0.0.1 (PlayerSite) that speaks the player servlet
    /// protocol: a GZip XML request in, a GZip XML reply out.
    /// </summary>
    public class WebSiteConnectorTests
    {
        [Fact]
        public void SendServerRequest_PostsGzippedRequestXml_AndParsesTypedResponse()
        {
            using (var site = new PlayerSite("u1"))
            {
                site.Reply("ValidateSignatureRequest", "<SignatureValidationResponse><serverTime>5</serverTime><result>true</result>"
                    + "<signDate>2024-01-02T03:04:05</signDate></SignatureValidationResponse>");

                var response = WebSiteConnector.GetInstance().SendServerRequest(new ValidateSignatureRequest { uid = "u1", password = "secret" });

                var signature = Assert.IsType<SignatureValidationResponse>(response);
                Assert.True(signature.result);
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), signature.signDate);
                Assert.Equal(5, signature.serverTime);
                string request = site.Received.Single();
                Assert.StartsWith("POST /playerServlet/\n<ValidateSignatureRequest", request);
                Assert.Contains("<uid>u1</uid>", request);
                Assert.Contains("<password>secret</password>", request);
            }
        }

        /// <summary>
        /// The plain requests of the synchronizer (hotSynchServlet): a reply led by 'S' gives its
        /// text, and each request gives its connection back, so that several in a row all return.
        /// </summary>
        [Fact]
        public void SendHttpRequest_SeveralInARow_AllReturnTheirReply()
        {
            using (var site = new PlayerSite("u1"))
            {
                site.ReplyPlain("/hotSynchServlet/", "Sdone");

                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal("done", WebSiteConnector.GetInstance().SendHttpRequest("hotSynchServlet/", "?uid=u1&action=notifySynchronizeStarted", false));
                }
                Assert.Equal(3, site.Received.Count);
            }
        }

        [Theory]
        [InlineData("INVALID_REQ", typeof(WebSiteProtocolException))]
        [InlineData("AUTHENTICATION_FAILURE", typeof(WebSiteConnectorGeneralException))]
        public void SendServerRequest_FailureResponse_BecomesConnectorException(string reason, Type exceptionType)
        {
            using (var site = new PlayerSite("u1"))
            {
                site.Reply("CheckIfScenarioExistsRequest", "<PlayerFailureResponse><serverTime>1</serverTime><reason>" + reason + "</reason></PlayerFailureResponse>");

                var exception = Assert.Throws(exceptionType, () => WebSiteConnector.GetInstance().SendServerRequest(new CheckIfScenarioExistsRequest { uid = "u1" }));

                var failure = Assert.IsType<PlayerFailureResponse>(((WebSiteConnectorGeneralException)exception).Response);
                Assert.Equal(reason, failure.reason.ToString());
            }
        }
    }
}
