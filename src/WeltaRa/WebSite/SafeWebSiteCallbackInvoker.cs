using System;
using NLog;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.WebSite
{
    /// <summary>
    /// Forwards the response to the wrapped callback and never lets an exception out; a failure is
    /// logged.
    /// </summary>
    public class SafeWebSiteCallbackInvoker : IWebSiteCallback
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IWebSiteCallback _callback;

        public SafeWebSiteCallbackInvoker(IWebSiteCallback callback)
        {
            this._callback = callback;
        }

        public void onServerResponseReady(AppBaseResponse resp)
        {
            try
            {
                this._callback.onServerResponseReady(resp);
            }
            catch (Exception e)
            {
                Logger.ErrorException("error while calling callback onServerResponseReady", e);
            }
        }
    }
}
