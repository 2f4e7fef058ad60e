using NLog;
using WeltaRa.Config;
using WeltaRa.WebSite;

namespace Cyvovel.Player.Gui
{
    /// <summary>
    /// Sets the proxy the Player reaches its web site through: the one saved in the settings, if
    /// any, else the default proxy of the machine.
    /// </summary>
    public class ProxyHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly ProxyHandler instance = new ProxyHandler();

        public static ProxyHandler getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Returns true when the web site answers through the proxy set; false leaves it to the
        /// caller to ask the user for proxy settings.
        /// </summary>
        public bool setDefaultWebProxy()
        {
            AppSettings settings = AppSettings.getInstance();
            if (settings.IsUsingProxy && !string.IsNullOrEmpty(settings.ProxyAddress))
            {
                logger.Info("using the saved proxy " + settings.ProxyAddress);
                WebSiteConnector.GetInstance().SetProxyConfiguration(settings.ProxyAddress, settings.ProxyUsername, settings.ProxyPassword, settings.ProxyDomain);
            }
            return WebSiteConnector.GetInstance().TestConnection();
        }
    }
}
