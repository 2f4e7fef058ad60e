namespace TelraVan.WebRecorder.Context
{
    using WeltaRa.Utils;
    using WebRecorderCommon;

    /// <summary>
    /// Process-wide browser and extension state, detected once when the class is first used.
    /// </summary>
    public class WebContext
    {
        public const string EdgeExtensionId = @"YOUR_EDGE_EXTENSION_ID";
        public const string ChromeExtensionId = @"YOUR_CHROME_EXTENSION_ID";
        
        private static readonly WebContext context;
        
        /// <summary>
        /// The static constructor runs all detection and settings-file access on first use of the
        /// class. An exception here surfaces as a type initialization failure.
        /// </summary>
        static WebContext()
        {
            context = new WebContext();
        }

        private WebContext()
        {
            WebRecorderSettingsHolder = new WebRecorderSettingsHolder();

            IsChromeExtensionInstalled = ChromeWebRecorderExtensionUtils.IsExtensionInstalled(WebRecorderSettingsHolder);
            IsChromeExtensionUnpacked = ChromeWebRecorderExtensionUtils.IsExtensionUnpacked(WebRecorderSettingsHolder);
            // The path is looked up only for an installed extension, so it stays null otherwise.
            if (IsChromeExtensionInstalled)
            {
                ChromeExtensionPath = ChromeWebRecorderExtensionUtils.GetExtensionPath(WebRecorderSettingsHolder);
            }

            IsChromeExtensionInstalledOnEdge = EdgeWebRecorderExtensionUtils.IsChromeExtensionInstalled(WebRecorderSettingsHolder);
            IsEdgeExtensionInstalled = EdgeWebRecorderExtensionUtils.IsExtensionInstalled(WebRecorderSettingsHolder);
            IsEdgeExtensionUnpacked = EdgeWebRecorderExtensionUtils.IsExtensionUnpacked(WebRecorderSettingsHolder);
            // The host-file change and the path lookup run only when the Edge extension is
            // installed.
            if (IsEdgeExtensionInstalled)
            {
                EdgeWebRecorderExtensionUtils.ChangeChromeHostFileSupportEdge(WebRecorderSettingsHolder);
                EdgeExtensionPath = EdgeWebRecorderExtensionUtils.GetExtensionPath(WebRecorderSettingsHolder);
            }

            IEVersion = BrowserUtils.GetIEVersion();
            ChromeVersion = BrowserUtils.GetChromeVersion();
            EdgeVersion = BrowserUtils.GetEdgeVersion();
        }

        public static WebContext CurrentContext => context;

        public WebRecorderSettingsHolder WebRecorderSettingsHolder { get; private set; }

        public bool IsChromeExtensionInstalled { get; private set; }
        public bool IsChromeExtensionInstalledOnEdge { get; private set; }

        public bool IsEdgeExtensionInstalled { get; private set; }

        public bool IsChromeExtensionUnpacked { get; private set; }
        public bool IsEdgeExtensionUnpacked { get; private set; }

        public string ChromeExtensionPath { get; private set; }

        public string EdgeExtensionPath { get; private set; }

        public string ChromeVersion { get; private set; }

        public string EdgeVersion { get; private set; }

        public string IEVersion { get; private set; }

        public float WindowsScalingFactor { get; set; }

        public string ChromeDriverDirectoryPath { get; set; }

        public string IEDriverDirectoryPath { get; set; }

        public string EdgeDriverDirectoryPath { get; set; }

        /// <summary>
        /// Asks only when the extension is missing and the user has not opted out.
        /// </summary>
        public bool ShouldAskToInstallChromeExtension()
        {
            return !IsChromeExtensionInstalled && !WebRecorderSettingsHolder.Configuration.ChromeExtensionDontAskAgain;
        }
        public bool ShouldAskToInstallEdgeExtension()
        {
            return !IsEdgeExtensionInstalled && !WebRecorderSettingsHolder.Configuration.EdgeExtensionDontAskAgain;
        }
        
        /// <summary>
        /// Returns a string containing the name of the browser and the version
        /// </summary>
        public string GetBrowserVersion(WebRecorderBrowserType browserType)
        {
            switch (browserType)
            {
                case WebRecorderBrowserType.Chrome:
                    return $@"{WebRecorderBrowserType.Chrome}{ChromeVersion}";
                case WebRecorderBrowserType.IE:
                    return $@"{WebRecorderBrowserType.IE}{IEVersion}";
                case WebRecorderBrowserType.Edge:
                    return $@"{WebRecorderBrowserType.Edge}{EdgeVersion}";
                // Any other value, including None, gives just "None".
                default:
                    return $@"{WebRecorderBrowserType.None}";
            }
        }
    }
}
