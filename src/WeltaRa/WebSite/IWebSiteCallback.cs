/*
 * Receives the server's AppBaseResponse once it is ready.
 */
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.WebSite
{
    public interface IWebSiteCallback
    {
        void onServerResponseReady(AppBaseResponse resp);
    }
}
