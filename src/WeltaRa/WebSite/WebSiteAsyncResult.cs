using System;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.WebSite
{
    /// <summary>
    /// A request started by WebSiteConnector.SendServerRequestAsync.
    /// </summary>
    public class WebSiteAsyncResult : IWebSiteAsyncResult
    {
        public WebSiteAsyncResult(IAsyncResult asyncResult, AppBaseRequest request, bool isWithCallback)
        {
            AsyncResult = asyncResult;
            Request = request;
            IsWithCallback = isWithCallback;
        }

        public IAsyncResult AsyncResult { get; private set; }
        public AppBaseRequest Request { get; private set; }
        public bool IsWithCallback { get; private set; }

        /// <summary>
        /// Waits for the request and returns its response, or throws its exception.
        /// </summary>
        public AppBaseResponse endServerRequest()
        {
            return WebSiteConnector.GetInstance().EndServerRequest(this);
        }
    }
}
