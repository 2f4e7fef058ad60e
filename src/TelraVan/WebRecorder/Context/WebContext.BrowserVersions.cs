/*
 * Part of the web context holding browser-related values: extension id constants, the IE version
 * and driver path, and a method that builds a browser label. The IE version has a private setter,
 * so only the context itself changes it. The label combines a browser type name with one of the
 * stored version values.
 */
namespace TelraVan.WebRecorder.Context
{
    public partial class WebContext
    {
        public const string EdgeExtensionId = @"YOUR_EDGE_EXTENSION_ID";
        public const string ChromeExtensionId = @"YOUR_CHROME_EXTENSION_ID";
        
        public bool IsChromeExtensionInstalledOnEdge { get; private set; }

        public string IEVersion { get; private set; }

        public string IEDriverDirectoryPath { get; set; }

        /// <summary>
        /// Returns a string containing the name of the browser and the version
        /// </summary>
        public string GetBrowserVersion(WebRecorderBrowserType browserType)
        {
            // The enum name is joined to the version with no separator, so Chrome with version
            // 120.0 gives Chrome120.0, and a null version leaves just the name.
            switch (browserType)
            {
                case WebRecorderBrowserType.Chrome:
                    return $@"{WebRecorderBrowserType.Chrome}{ChromeVersion}";
                case WebRecorderBrowserType.IE:
                    return $@"{WebRecorderBrowserType.IE}{IEVersion}";
                case WebRecorderBrowserType.Edge:
                    return $@"{WebRecorderBrowserType.Edge}{EdgeVersion}";
                default:
                    // Every other type, including None, returns the None name with no version.
                    return $@"{WebRecorderBrowserType.None}";
            }
        }
    }
}
