using System;
using System.IO;
using WeltaRa.WebSite;

namespace Cyvovel.Player.Html
{
    /// <summary>
    /// Where the style sheet and icons of the step pages come from: the resources folder of the
    /// installed Player when it runs offline, else the web site.
    /// </summary>
    public class ResourceHandler
    {
        private static readonly ResourceHandler instance = new ResourceHandler();

        /// <summary>
        /// Ends with a separator. Until initResourceUrl runs it is the local resources folder.
        /// </summary>
        public string RootResourceUrl { get; private set; }

        private ResourceHandler()
        {
            RootResourceUrl = LocalResourceDirectory();
        }

        public static ResourceHandler getInstance()
        {
            return instance;
        }

        public void initResourceUrl(bool isOfflineMode)
        {
            RootResourceUrl = isOfflineMode ? LocalResourceDirectory() : WebSiteConnector.GetInstance().GetSiteUrl() + "resources/";
        }

        private static string LocalResourceDirectory()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources") + Path.DirectorySeparatorChar;
        }
    }
}
