/*
 * Defines the player's settings as a Json.NET object in which each property is paired with a
 * public default and a private constant holding its JSON key. The parameterless constructor,
 * marked as the one Json.NET must use, copies every default in first. As a result, deserializing a
 * settings file overwrites only the keys present in it. PlayerSettingsFileHandler reads and writes
 * this object, and PlayerSettingsProvider adjusts its driver versions after loading.
 */
using Newtonsoft.Json;
namespace TelraVan.Player.Settings
{
    public class PlayerConfigurationData
    {
        /// <summary>
        /// These two defaults are const, so their values are copied into any compiled code that
        /// reads them. The other defaults are static readonly and are read at run time.
        /// </summary>
        public const bool DefaultReadScriptFromLocalJsonFile = false;
        public const bool DefaultWriteScriptToLocalJsonFile = false;

        /// <summary>
        /// Each private constant is the exact key in the settings file. Changing one makes the
        /// value stored under the old key in existing files be ignored, and the property falls back
        /// to its default.
        /// </summary>
        private const string ReadScriptFromLocalJsonFileParameterName = "READ_SCRIPT_FROM_LOCAL_JSON_FILE";

        [JsonProperty(PropertyName = ReadScriptFromLocalJsonFileParameterName)]
        public bool ReadScriptFromLocalJsonFile { get; set; }

        public static readonly string DefaultJsonFileToReadFrom = "";

        private const string JsonFileToReadFromParameterName = "JSON_FILE_TO_READ_FROM_PARAMETER_NAME";

        [JsonProperty(PropertyName = JsonFileToReadFromParameterName)]
        public string JsonFileToReadFrom { get; set; }

        private const string WriteScriptToLocalJsonFileParameterName = "WRITE_SCRIPT_TO_LOCAL_JSON_FILE";

        [JsonProperty(PropertyName = WriteScriptToLocalJsonFileParameterName)]
        public bool WriteScriptToLocalJsonFile { get; set; }

        /// <summary>
        /// Defaults to 0.9; whatever number the file holds is kept as it is, since this class does
        /// no clamping.
        /// </summary>
        public static readonly double DefaultRandomSuccessPercent = 0.9;

        private const string RandomSuccessPercentParameterName = "RANDOM_SUCCESS_PERCENT";

        [JsonProperty(PropertyName = RandomSuccessPercentParameterName)]
        public double RandomSuccessPercent { get; set; }

        /// <summary>
        /// Together with the maximum below, the defaults span 500 to 1000 milliseconds. The two are
        /// separate settings and this class does not compare them.
        /// </summary>
        public static readonly int DefaultRandomSleepMinMiliseconds = 500;

        private const string RandomSleepMinMilisecondsParameterName = "RANDOM_SLEEP_MIN_MILISECONDS";

        [JsonProperty(PropertyName = RandomSleepMinMilisecondsParameterName)]
        public int RandomSleepMinMiliseconds { get; set; }

        public static readonly int DefaultRandomSleepMaxMiliseconds = 1000;

        private const string RandomSleepMaxMilisecondsParameterName = "RANDOM_SLEEP_MAX_MILISECONDS";

        [JsonProperty(PropertyName = RandomSleepMaxMilisecondsParameterName)]
        public int RandomSleepMaxMiliseconds { get; set; }

        /// <summary>
        /// Both the per-instruction delay and the per-step delay default to zero.
        /// </summary>
        public static readonly int DefaultInstructionDelayMilliseconds = 0;

        private const string InstructionDelayMillisecondsParameterName = "INSTRUCTION_DELAY_MILLISECONDS";

        [JsonProperty(PropertyName = InstructionDelayMillisecondsParameterName)]
        public int InstructionDelayMilliseconds { get; set; }

        public static readonly int DefaultStepDelayMilliseconds = 0;

        private const string StepDelayMillisecondsParameterName = "STEP_DELAY_MILLISECONDS";

        [JsonProperty(PropertyName = StepDelayMillisecondsParameterName)]
        public int StepDelayMilliseconds { get; set; }

        /// <summary>
        /// PlayerSettingsProvider also falls back to this value when chrome.exe isn't found or its
        /// major version is 72 or lower.
        /// </summary>
        public static readonly string DefaultSeleniumChromeDriverVersion = "2.46";
        private const string SeleniumChromeDriverVersionParameterName = "SELENIUM_CHROME_DRIVER_VERSION";

        [JsonProperty(PropertyName = SeleniumChromeDriverVersionParameterName)]
        public string SeleniumChromeDriverVersion { get; set; }

        /// <summary>
        /// When true, PlayerSettingsProvider keeps the Chrome and Edge driver versions from the
        /// file instead of detecting them.
        /// </summary>
        public static readonly bool DefaultOverrideSeleniumChromeDriverVersion = false;
        private const string OverrideSeleniumChromeDriverVersionParameterName = "OVERRIDE_SELENIUM_CHROME_DRIVER_VERSION";

        [JsonProperty(PropertyName = OverrideSeleniumChromeDriverVersionParameterName)]
        public bool OverrideSeleniumChromeDriverVersion { get; set; }

        /// <summary>
        /// Acts as a floor for the IE driver version: PlayerSettingsProvider replaces any
        /// configured version it reads as lower, or cannot parse, with this value.
        /// </summary>
        public static readonly string DefaultSeleniumIEDriverVersion = "3.0";
        private const string SeleniumIEDriverVersionParameterName = "SELENIUM_IE_DRIVER_VERSION";

        [JsonProperty(PropertyName = SeleniumIEDriverVersionParameterName)]
        public string SeleniumIEDriverVersion { get; set; }

        /// <summary>
        /// Used as the Edge fallback when msedge.exe isn't found or its major version is 104 or
        /// lower.
        /// </summary>
        public static readonly string DefaultSeleniumEdgeDriverVersion = "105.0";
        private const string SeleniumEdgeDriverVersionParameterName = "SELENIUM_EDGE_DRIVER_VERSION";

        [JsonProperty(PropertyName = SeleniumEdgeDriverVersionParameterName)]
        public string SeleniumEdgeDriverVersion { get; set; }

        public static readonly string DefaultWebPlayerBrowser = string.Empty;
        private const string WebPlayerBrowserParameterName = "WEB_PLAYER_BROWSER";

        [JsonProperty(PropertyName = WebPlayerBrowserParameterName)]
        public string WebPlayerBrowser { get; set; }

        public static readonly bool DefaultWebPlayerLeaveBrowserRunning = false;
        private const string WebPlayerLeaveBrowserRunningParameterName = "WEB_PLAYER_LEAVE_BROWSER_RUNNING";

        [JsonProperty(PropertyName = WebPlayerLeaveBrowserRunningParameterName)]
        public bool WebPlayerLeaveBrowserRunning { get; set; }

        /// <summary>
        /// The registry path is written as a verbatim string so its backslashes stay literal; this
        /// class only stores it.
        /// </summary>
        public static readonly string DefaultIEBrowserSecuritySettingKeyRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Zones";
        /// <summary>
        /// This key mixes upper and lower case. Json.NET matches keys case-insensitively when
        /// reading, but writes them exactly as given here.
        /// </summary>
        private const string IEBrowserSecuritySettingKeyRegistryName = "IE_BROWSER_SECURITY_SETTING_KEY_Registry";

        [JsonProperty(PropertyName = IEBrowserSecuritySettingKeyRegistryName)]
        public string IEBrowserSecuritySettingKeyRegistry { get; set; }

        /// <summary>
        /// Kept as a string, not a number, and only stored by this class.
        /// </summary>
        public static readonly string DefaultIEBrowserProtectionModeRegistryAttribute = "2500";
        private const string IEBrowserProtectionModeRegistryAttributeName = "IE_BROWSER_PROTECTION_MODE_Registry_ATTRIBUTE";

        [JsonProperty(PropertyName = IEBrowserProtectionModeRegistryAttributeName)]
        public string IEBrowserProtectionModeRegistryAttribute { get; set; }

        /// <summary>
        /// One of just two defaults that are true; the other is IsRecordDuringPlay.
        /// </summary>
        public static readonly bool DefaultShouldChangeIEBrowserProtectionModeRegistry = true;
        private const string ShouldChangeIEBrowserProtectionModeRegistryName = "SHOULD_CHANGE_IE_BROWSER_PROTECTION_MODE_Registry";

        [JsonProperty(PropertyName = ShouldChangeIEBrowserProtectionModeRegistryName)]
        public bool ShouldChangeIEBrowserProtectionModeRegistry { get; set; }

        public static readonly bool DefaultIsPlayerAlwaysOnTop = false;
        private const string IsPlayerAlwaysOnTopName = "IS_PLAYER_ALLWAYS_ON_TOP";

        [JsonProperty(PropertyName = IsPlayerAlwaysOnTopName)]
        public bool IsPlayerAlwaysOnTop { get; set; }

        public static readonly bool DefaultIsRunJsScriptOnClick = false;
        private const string IsRunJsScriptOnClickName = "RUN_JS_SCRIPT_ON_CLICK";

        [JsonProperty(PropertyName = IsRunJsScriptOnClickName)]
        public bool IsRunJsScriptOnClick { get; set; }

        public static readonly bool DefaultIsRunPlayerHtmlElementValidation = false;

        private const string IsRunPlayerHtmlElementValidationName = "RUN_PLAYER_HTML_ELEMENT_VALIDATION";

        [JsonProperty(PropertyName = IsRunPlayerHtmlElementValidationName)]
        public bool IsRunPlayerHtmlElementValidation { get; set; }

        public static readonly bool DefaultIsRecordDuringPlay = true;

        private const string IsRecordDuringPlayName = "RECORD_DURING_PLAY";

        [JsonProperty(PropertyName = IsRecordDuringPlayName)]
        public bool IsRecordDuringPlay { get; set; }

        /// <summary>
        /// The default is a readable phrase rather than a code, and any string from the file is
        /// accepted as it is.
        /// </summary>
        public static readonly string DefaultSkipCaptureGridScreenshotsStrategy = "Use account default";

        private const string SkipCaptureGridScreenshotsStrategyName = "SKIP_CAPTURE_GRID_SCREENSHOTS_STRATEGY";

        /// <summary>
        /// The property name differs from its key: files use the
        /// SKIP_CAPTURE_GRID_SCREENSHOTS_STRATEGY key, while code uses SkipGridScreenshotsStrategy.
        /// </summary>
        [JsonProperty(PropertyName = SkipCaptureGridScreenshotsStrategyName)]
        public string SkipGridScreenshotsStrategy { get; set; }

        public static readonly bool DefaultUseSeleniumElementFinderNew = false;
        private const string UseSeleniumElementFinderNewName = "USE_SELENIUM_ELEMENT_FINDER_NEW";

        [JsonProperty(PropertyName = UseSeleniumElementFinderNewName)]
        public bool UseSeleniumElementFinderNew { get; set; }

        /// <summary>
        /// Changed at run time through PlayerSettingsProvider.UpdateUsePlaywright, which writes the
        /// whole object back to the file.
        /// </summary>
        public static readonly bool DefaultUsePlaywright = false;
        private const string UsePlaywrightName = "USE_PLAYWRIGHT";

        [JsonProperty(PropertyName = UsePlaywrightName)]
        public bool UsePlaywright { get; set; }

        /// <summary>
        /// Json.NET calls this constructor first and then sets only the properties whose keys
        /// appear in the file, so missing keys keep the defaults below. An explicit null in the
        /// file still replaces a string default with null.
        /// </summary>
        [JsonConstructor]
        public PlayerConfigurationData()
        {
            // Each line pairs a property with its Default member. A new setting needs a line here,
            // or it starts at its type's zero value instead of its default.
            this.ReadScriptFromLocalJsonFile = DefaultReadScriptFromLocalJsonFile;
            this.JsonFileToReadFrom = DefaultJsonFileToReadFrom;
            this.WriteScriptToLocalJsonFile = DefaultWriteScriptToLocalJsonFile;
            this.RandomSuccessPercent = DefaultRandomSuccessPercent;
            this.RandomSleepMinMiliseconds = DefaultRandomSleepMinMiliseconds;
            this.RandomSleepMaxMiliseconds = DefaultRandomSleepMaxMiliseconds;
            this.InstructionDelayMilliseconds = DefaultInstructionDelayMilliseconds;
            this.StepDelayMilliseconds = DefaultStepDelayMilliseconds;
            this.SeleniumChromeDriverVersion = DefaultSeleniumChromeDriverVersion;
            this.OverrideSeleniumChromeDriverVersion = DefaultOverrideSeleniumChromeDriverVersion;
            this.SeleniumIEDriverVersion = DefaultSeleniumIEDriverVersion;
            this.SeleniumEdgeDriverVersion = DefaultSeleniumEdgeDriverVersion;
            this.WebPlayerBrowser = DefaultWebPlayerBrowser;
            this.WebPlayerLeaveBrowserRunning = DefaultWebPlayerLeaveBrowserRunning;
            this.IEBrowserSecuritySettingKeyRegistry = DefaultIEBrowserSecuritySettingKeyRegistry;
            this.IEBrowserProtectionModeRegistryAttribute = DefaultIEBrowserProtectionModeRegistryAttribute;
            this.ShouldChangeIEBrowserProtectionModeRegistry = DefaultShouldChangeIEBrowserProtectionModeRegistry;
            this.IsPlayerAlwaysOnTop = DefaultIsPlayerAlwaysOnTop;
            this.IsRunJsScriptOnClick = DefaultIsRunJsScriptOnClick;
            this.IsRunPlayerHtmlElementValidation = DefaultIsRunPlayerHtmlElementValidation;
            this.IsRecordDuringPlay = DefaultIsRecordDuringPlay;
            this.SkipGridScreenshotsStrategy = DefaultSkipCaptureGridScreenshotsStrategy;
            this.UseSeleniumElementFinderNew = DefaultUseSeleniumElementFinderNew;
            this.UsePlaywright = DefaultUsePlaywright;
        }
    }
}
