using NLog;
using Newtonsoft.Json;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Recorder settings persisted as JSON. Every property setter raises UpdateFile, so each single
    /// change rewrites the whole file once a listener is attached.
    /// </summary>
    public class WebRecorderConfigurationData
    {
        private const string UseNavigationFlagParameterName = "USE_NAVIGATION_FLAG";
        private const string UseExpectedScreenParameterName = "USE_EXPECTED_SCREEN";
        private const string ReadAllRuleFilesParameterName = "READ_ALL_RULE_FILES";
        private const string DebugModeEnabledParameterName = "DEBUG_MODE_ENABLED";
        private const string MissingPreviousElementHeuristicsParameterName = "MISSING_ELEMENT_TYPE";
        private const string ScreenshotBehaviorParameterName = "SCREENSHOT_BEHAVIOR";
        private const string RulesEncryptionParameterName = "RULES_ENCRYPTION";
        private const string ForceRulesDownloadParameterName = "FORCE_RULES_DOWNLOAD";
        private const string SkipRulesDownloadParameterName = "SKIP_RULES_DOWNLOAD";
        private const string ChromeExtensionDontAskAgainParameterName = "CHROME_EXTENSION_DONT_ASK_AGAIN";
        private const string ChromeUnpackedExtensionPathParameterName = "CHROME_UNPACKED_EXTENSION_PATH";
        private const string EdgeExtensionDontAskAgainParameterName = "EDGE_EXTENSION_DONT_ASK_AGAIN";
        private const string EdgeUnpackedExtensionPathParameterName = "EDGE_UNPACKED_EXTENSION_PATH";
        public const bool DefaultRuleEncryption = true;
        public const bool DefaultForceRulesDownload = true;
        public const bool DefaultSkipRulesDownload = false;
        public const bool DefaultUseNavigationFlag = true;
        public const bool DefaultUseExpectedScreen = true;
        public readonly static string DefaultChromeUnpackedExtensionPath = string.Empty;
        public readonly static string DefaultEdgeUnpackedExtensionPath = string.Empty;
        public const bool DefaultReadAllRuleFiles = false;
        public const bool DefaultDebugModeEnabled = false;
        public const bool DefaultChromeExtensionDontAskAgain = false;
        public const bool DefaultEdgeExtensionDontAskAgain = false;
        public const string DefaultScreenshotBehavior = "Cut";
        public const string DefaultMissingPreviousElementHeuristics = "MissingPreviousImage";

        private string missingPreviousElementHeuristics;
        private string chromeUnpackedExtensionPath;
        private string edgeUnpackedExtensionPath;
        private string screenshotBehavior;
        private bool useNavigationFlag;
        private bool useExpectedScreen;
        private bool readAllRuleFiles;
        private bool debugModeEnabled;
        private bool chromeExtensionDontAskAgain;
        private bool edgeExtensionDontAskAgain;
        private bool rulesEncryption;
        private bool forceRulesDownload;
        private bool skipRulesDownload;

        /// <summary>
        /// The JSON key comes from the constant above. Renaming a key orphans the value already
        /// stored in existing files, and that setting falls back to its default.
        /// </summary>
        [JsonProperty(PropertyName = MissingPreviousElementHeuristicsParameterName)]
        public string MissingPreviousElementHeuristics
        {
            get
            {
                return missingPreviousElementHeuristics;
            }
            set
            {
                missingPreviousElementHeuristics = value;
                // Raised on every assignment, even when the value is unchanged. This includes
                // assignments made by the constructor and by Json.NET while the file is being
                // read.
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = ChromeUnpackedExtensionPathParameterName)]
        public string ChromeUnpackedExtensionPath
        {
            get
            {
                return chromeUnpackedExtensionPath;
            }
            set
            {
                chromeUnpackedExtensionPath = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = EdgeUnpackedExtensionPathParameterName)]
        public string EdgeUnpackedExtensionPath
        {
            get
            {
                return edgeUnpackedExtensionPath;
            }
            set
            {
                edgeUnpackedExtensionPath = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = ScreenshotBehaviorParameterName)]
        public string ScreenshotBehavior
        {
            get
            {
                return screenshotBehavior;
            }
            set
            {
                screenshotBehavior = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = UseNavigationFlagParameterName)]
        public bool UseNavigationFlag
        {
            get
            {
                return useNavigationFlag;
            }
            set
            { 
                useNavigationFlag = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = UseExpectedScreenParameterName)]
        public bool UseExpectedScreen
        {
            get
            {
                return useExpectedScreen;
            }
            set
            { 
                useExpectedScreen = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = ReadAllRuleFilesParameterName)]
        public bool ReadAllRuleFiles
        {
            get
            {
                return readAllRuleFiles;
            }
            set
            { 
                readAllRuleFiles = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = DebugModeEnabledParameterName)]
        public bool DebugModeEnabled
        {
            get
            {
                return debugModeEnabled;
            }
            set
            { 
                debugModeEnabled = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = ChromeExtensionDontAskAgainParameterName)]
        public bool ChromeExtensionDontAskAgain
        {
            get
            {
                return chromeExtensionDontAskAgain;
            }
            set
            {
                chromeExtensionDontAskAgain = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = EdgeExtensionDontAskAgainParameterName)]
        public bool EdgeExtensionDontAskAgain
        {
            get
            {
                return edgeExtensionDontAskAgain;
            }
            set
            {
                edgeExtensionDontAskAgain = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = RulesEncryptionParameterName)]
        public bool RulesEncryption
        {
            get
            {
                return rulesEncryption;
            }
            set
            {
                rulesEncryption = value;
                UpdateFile();
            }
        }
        
        [JsonProperty(PropertyName = ForceRulesDownloadParameterName)]
        public bool ForceRulesDownload
        {
            get
            {
                return forceRulesDownload;
            }
            set
            { 
                forceRulesDownload = value;
                UpdateFile();
            }
        }

        [JsonProperty(PropertyName = SkipRulesDownloadParameterName)]
        public bool SkipRulesDownload
        {
            get
            {
                return skipRulesDownload;
            }
            set
            { 
                skipRulesDownload = value;
                UpdateFile();
            }
        }
        /// <summary>
        /// Starts with an empty handler so setters can raise it before anyone subscribes. Without
        /// it, the default assignments in the constructor would throw a null reference.
        /// </summary>
        public event PropUpdateEvent UpdateFile = delegate { };

        /// <summary>
        /// Json.NET runs this first and then overwrites only the keys present in the file. A key
        /// missing from an older file therefore keeps the default set here.
        /// </summary>
        [JsonConstructor]
        public WebRecorderConfigurationData()
        {
            // These assignments raise UpdateFile. They cause no writes only because the settings
            // holder subscribes after construction and deserialization are done.
            RulesEncryption = DefaultRuleEncryption;
            ForceRulesDownload = DefaultForceRulesDownload;
            SkipRulesDownload = DefaultSkipRulesDownload;
            ScreenshotBehavior = DefaultScreenshotBehavior;
            UseNavigationFlag = DefaultUseNavigationFlag;
            UseExpectedScreen = DefaultUseExpectedScreen;
            ReadAllRuleFiles = DefaultReadAllRuleFiles;
            DebugModeEnabled = DefaultDebugModeEnabled;
            ChromeExtensionDontAskAgain = DefaultChromeExtensionDontAskAgain;
            ScreenshotBehavior = DefaultScreenshotBehavior;
            MissingPreviousElementHeuristics = DefaultMissingPreviousElementHeuristics;
            ChromeUnpackedExtensionPath = DefaultChromeUnpackedExtensionPath;
            EdgeExtensionDontAskAgain = DefaultEdgeExtensionDontAskAgain;
            EdgeUnpackedExtensionPath = DefaultEdgeUnpackedExtensionPath;
        }
    }
}
