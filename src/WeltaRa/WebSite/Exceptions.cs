/*
 * Exception types that carry the request and response objects of a failed exchange, so a handler
 * can inspect both alongside the message and any inner cause. WebSiteProtocolException adds no
 * state; its type alone marks the failure kind, and catching the general exception also catches
 * it.
 */
using System;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.WebSite {
    public class WebSiteConnectorGeneralException: Exception {
        /// <summary>
        /// Set only by the constructors; no null check is made, so either may be null.
        /// </summary>
        public AppBaseRequest Request { get; private set; }
        public AppBaseResponse Response { get; private set; }

        public WebSiteConnectorGeneralException(String message, AppBaseRequest request, AppBaseResponse response)
            : base(message) {
            Request = request;
            Response = response;
        }
        public WebSiteConnectorGeneralException(String message, Exception cause, AppBaseRequest request, AppBaseResponse response)
            : base(message, cause) {
            Request = request;
            Response = response;
        }
    }

    /// <summary>
    /// Both constructors just forward every argument to the matching base constructor.
    /// </summary>
    public class WebSiteProtocolException: WebSiteConnectorGeneralException {
        public WebSiteProtocolException(String message, AppBaseRequest request, AppBaseResponse response)
            : base(message, request, response) { }
        public WebSiteProtocolException(String message, Exception cause, AppBaseRequest request, AppBaseResponse response)
            : base(message, cause, request, response) { }

    }

}
