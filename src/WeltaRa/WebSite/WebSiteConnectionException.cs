using System;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.WebSite
{
    /// <summary>
    /// The site could not be reached, or the connection broke before a reply was read.
    /// </summary>
    public class WebSiteConnectionException : WebSiteConnectorGeneralException
    {
        public WebSiteConnectionException(String message, Exception cause, AppBaseRequest request, AppBaseResponse response)
            : base(message, cause, request, response) { }
    }
}
