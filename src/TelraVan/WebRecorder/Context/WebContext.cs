/*
 * Keeps one process-wide instance of browser recording state, created eagerly by the static
 * constructor and reached through CurrentContext. Construction loads the settings holder, resolves
 * the Chrome and Edge extension paths from it, and reads the installed browser versions. With the
 * extension flags as the constructor sets them, both ShouldAskToInstall checks yield false.
 */
using WeltaRa.Utils;
using System;

namespace TelraVan.WebRecorder.Context
{
    public partial class WebContext
    {
        /// <summary>
        /// Assigned once by the static constructor, so every CurrentContext read returns the same
        /// object.
        /// </summary>
        private static readonly WebContext context;

        static WebContext()
        {
            context = new WebContext();
        }

        public static WebContext CurrentContext
        {
            get
            {
                return context;
            }
        }

        public WebRecorderSettingsHolder WebRecorderSettingsHolder { get; private set; }
        public bool IsChromeExtensionInstalled { get; private set; }
        public bool IsEdgeExtensionInstalled { get; private set; }
        public bool IsChromeExtensionUnpacked { get; private set; }
        public bool IsEdgeExtensionUnpacked { get; private set; }
        public string ChromeExtensionPath { get; private set; }
        public string EdgeExtensionPath { get; private set; }
        public string ChromeVersion { get; private set; }
        public string EdgeVersion { get; private set; }
        /// <summary>
        /// These four have public setters, unlike the members above, so callers outside this class
        /// assign them after construction.
        /// </summary>
        public float WindowsScalingFactor { get; set; }
        public string ChromeDriverDirectoryPath { get; set; }
        public string EdgeDriverDirectoryPath { get; set; }
        public bool EnableDriverLogs { get; set; }

        private WebContext()
        {
            // Must be created before the path lookups, since both extension path calls read from
            // this holder.
            WebRecorderSettingsHolder = new WebRecorderSettingsHolder();

            IsChromeExtensionInstalled = true;
            IsChromeExtensionUnpacked = false;
            ChromeExtensionPath = ChromeWebRecorderExtensionUtils.GetExtensionPath(WebRecorderSettingsHolder);

            IsEdgeExtensionInstalled = true;
            IsEdgeExtensionUnpacked = false;
            EdgeExtensionPath = EdgeWebRecorderExtensionUtils.GetExtensionPath(WebRecorderSettingsHolder);

            IEVersion = BrowserUtils.GetIEVersion();
            ChromeVersion = BrowserUtils.GetChromeVersion();
            EdgeVersion = BrowserUtils.GetEdgeVersion();
        }

        public bool ShouldAskToInstallChromeExtension()
        {
            // Asks only when the extension is missing and the saved configuration has no opt-out;
            // either condition alone suppresses the prompt.
            return !IsChromeExtensionInstalled && !WebRecorderSettingsHolder.Configuration.ChromeExtensionDontAskAgain;
        }

        public static bool IsSeleniumDriverInstalled()
        {
            // Static, so it reads the singleton's paths; a non-empty path for either browser is
            // enough to return true.
            return 
                !String.IsNullOrEmpty(CurrentContext.ChromeDriverDirectoryPath) ||
                !String.IsNullOrEmpty(CurrentContext.EdgeDriverDirectoryPath);
        }

        public bool ShouldAskToInstallEdgeExtension()
        {
            return !IsEdgeExtensionInstalled && !WebRecorderSettingsHolder.Configuration.EdgeExtensionDontAskAgain;
        }
    }
}
