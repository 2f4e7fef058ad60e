/*
 * Holds web recorder configuration serialized with Json.NET, each setting stored under a fixed
 * uppercase JSON key taken from a private name constant. Every property setter assigns its backing
 * field and then raises UpdateFile, so any change, including each assignment in the constructor,
 * notifies subscribers. The JsonConstructor-marked parameterless constructor sets defaults;
 * Json.NET then overwrites through the setters only the keys present in the JSON, firing
 * UpdateFile again for each one.
 */
using Newtonsoft.Json;

namespace TelraVan.WebRecorder.Context
{
    public partial class WebRecorderConfigurationData
    {
        /// <summary>
        /// These are the JSON keys; renaming one makes saved values under the old key go unread,
        /// since Json.NET ignores unknown members by default, leaving the constructor default in
        /// place.
        /// </summary>
        private const string UseExpectedScreenParameterName = "USE_EXPECTED_SCREEN";
        private const string ReadAllRuleFilesParameterName = "READ_ALL_RULE_FILES";
        private const string MissingPreviousElementHeuristicsParameterName = "MISSING_ELEMENT_TYPE";
        private const string ScreenshotBehaviorParameterName = "SCREENSHOT_BEHAVIOR";
        private const string RulesEncryptionParameterName = "RULES_ENCRYPTION";
        private const string ForceRulesDownloadParameterName = "FORCE_RULES_DOWNLOAD";
        private const string SkipRulesDownloadParameterName = "SKIP_RULES_DOWNLOAD";
        private const string ChromeExtensionIdParameterName = "CHROME_EXTENSION_ID";
        private const string ChromeExtensionDontAskAgainParameterName = "CHROME_EXTENSION_DONT_ASK_AGAIN";
        private const string ChromeUnpackedExtensionPathParameterName = "CHROME_UNPACKED_EXTENSION_PATH";
        private const string EdgeExtensionIdParameterName = "EDGE_EXTENSION_ID";
        private const string EdgeExtensionDontAskAgainParameterName = "EDGE_EXTENSION_DONT_ASK_AGAIN";
        private const string EdgeUnpackedExtensionPathParameterName = "EDGE_UNPACKED_EXTENSION_PATH";

        public static readonly string DefaultChromeUnpackedExtensionPath = string.Empty;
        public static readonly string DefaultEdgeUnpackedExtensionPath = string.Empty;
        /// <summary>
        /// The constructor writes literal true or false for rules encryption, both download flags,
        /// expected screen, read-all and the don't-ask flags instead of these constants, so
        /// changing one of these constants alone does not change the constructed default.
        /// </summary>
        public const bool DefaultRuleEncryption = true;
        public const bool DefaultForceRulesDownload = true;
        public const bool DefaultSkipRulesDownload = false;
        public const bool DefaultUseExpectedScreen = true;
        public const bool DefaultReadAllRuleFiles = false;
        public const bool DefaultChromeExtensionDontAskAgain = false;
        public const bool DefaultEdgeExtensionDontAskAgain = false;

        public const string DefaultScreenshotBehavior = "Cut";
        public const string DefaultMissingPreviousElementHeuristics = "MissingPreviousImage";
        /// <summary>
        /// The Chrome and Edge defaults hold the same string.
        /// </summary>
        public const string DefaultChromeExtensionId = "kbgcmngfhjmmpkepmbcacbkmaeilfmno";
        public const string DefaultEdgeExtensionId = "kbgcmngfhjmmpkepmbcacbkmaeilfmno";

        /// <summary>
        /// Starts with a no-op handler so setters can invoke it directly without checking for null;
        /// subscribers added after construction do not see the constructor's calls.
        /// </summary>
        public event PropUpdateEvent UpdateFile = () => { };

        private string missingPreviousElementHeuristics;

        private string chromeExtensionId;
        private string chromeUnpackedExtensionPath;
        private string edgeExtensionId;
        private string edgeUnpackedExtensionPath;

        private string screenshotBehavior;
        private bool useExpectedScreen;
        private bool readAllRuleFiles;

        private bool chromeExtensionDontAskAgain;

        private bool edgeExtensionDontAskAgain;

        private bool rulesEncryption;
        private bool forceRulesDownload;
        private bool skipRulesDownload;

        /// <summary>
        /// Json.NET runs this before reading the file, so any key absent from the JSON keeps the
        /// value set here.
        /// </summary>
        [JsonConstructor]
        public WebRecorderConfigurationData()
        {
            RulesEncryption = true;
            ForceRulesDownload = true;
            SkipRulesDownload = false;

            ScreenshotBehavior = DefaultScreenshotBehavior;
            UseNavigationFlag = DefaultUseNavigationFlag;
            UseExpectedScreen = true;
            ReadAllRuleFiles = false;
            DebugModeEnabled = DefaultDebugModeEnabled;

            ChromeExtensionDontAskAgain = false;

            ScreenshotBehavior = DefaultScreenshotBehavior;
            MissingPreviousElementHeuristics = DefaultMissingPreviousElementHeuristics;
            ChromeExtensionId = DefaultChromeExtensionId;
            ChromeUnpackedExtensionPath = DefaultChromeUnpackedExtensionPath;

            EdgeExtensionDontAskAgain = false;
            EdgeExtensionId = DefaultEdgeExtensionId;
            EdgeUnpackedExtensionPath = DefaultEdgeUnpackedExtensionPath;
        }

        [JsonProperty(PropertyName = MissingPreviousElementHeuristicsParameterName)]
        public string MissingPreviousElementHeuristics
        {
            get { return missingPreviousElementHeuristics; }
            // Same pattern in every setter below: store, then raise UpdateFile even when the value
            // is unchanged; setting UseExpectedScreen to true while it is already true still fires
            // the event once.
            set { missingPreviousElementHeuristics = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = ChromeUnpackedExtensionPathParameterName)]
        public string ChromeUnpackedExtensionPath
        {
            get { return chromeUnpackedExtensionPath; }
            // No validation happens here; null or any string is stored and announced as-is.
            set { chromeUnpackedExtensionPath = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = EdgeUnpackedExtensionPathParameterName)]
        public string EdgeUnpackedExtensionPath
        {
            get { return edgeUnpackedExtensionPath; }
            set { edgeUnpackedExtensionPath = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = ChromeExtensionIdParameterName)]
        public string ChromeExtensionId
        {
            get { return chromeExtensionId; }
            set { chromeExtensionId = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = EdgeExtensionIdParameterName)]
        public string EdgeExtensionId
        {
            get { return edgeExtensionId; }
            set { edgeExtensionId = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = ScreenshotBehaviorParameterName)]
        public string ScreenshotBehavior
        {
            get { return screenshotBehavior; }
            set { screenshotBehavior = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = UseExpectedScreenParameterName)]
        public bool UseExpectedScreen
        {
            get { return useExpectedScreen; }
            set { useExpectedScreen = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = ReadAllRuleFilesParameterName)]
        public bool ReadAllRuleFiles
        {
            get { return readAllRuleFiles; }
            set {readAllRuleFiles = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = ChromeExtensionDontAskAgainParameterName)]
        public bool ChromeExtensionDontAskAgain
        {
            get { return chromeExtensionDontAskAgain; }
            set { chromeExtensionDontAskAgain = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = EdgeExtensionDontAskAgainParameterName)]
        public bool EdgeExtensionDontAskAgain
        {
            get { return edgeExtensionDontAskAgain; }
            set { edgeExtensionDontAskAgain = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = RulesEncryptionParameterName)]
        public bool RulesEncryption
        {
            get { return rulesEncryption; }
            set { rulesEncryption = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = ForceRulesDownloadParameterName)]
        public bool ForceRulesDownload
        {
            // ForceRulesDownload and SkipRulesDownload are independent fields, and nothing in this
            // class stops both from being true at once.
            get { return forceRulesDownload; }
            set { forceRulesDownload = value; UpdateFile(); }
        }

        [JsonProperty(PropertyName = SkipRulesDownloadParameterName)]
        public bool SkipRulesDownload
        {
            get { return skipRulesDownload; }
            set { skipRulesDownload = value; UpdateFile(); }
        }
    }
}
