/*
 * Adds two boolean settings to the web recorder configuration, serialized under fixed JSON
 * property names. Each setter stores the value and then raises UpdateFile, so a subscriber can
 * persist the change. This happens on every assignment, even when the value is unchanged.
 */
using NLog;
using Newtonsoft.Json;

namespace TelraVan.WebRecorder.Context
{
    public partial class WebRecorderConfigurationData
    {
        private const string UseNavigationFlagParameterName = "USE_NAVIGATION_FLAG";
        private const string DebugModeEnabledParameterName = "DEBUG_MODE_ENABLED";
        public const bool DefaultUseNavigationFlag = true;
        public const bool DefaultDebugModeEnabled = false;

        private bool useNavigationFlag;
        private bool debugModeEnabled;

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
                // Raised after the field is stored, so a handler that serializes the configuration
                // sees the new value.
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
                // As with UseNavigationFlag, each assignment triggers a write of the whole
                // configuration once a handler is attached.
                UpdateFile();
            }
        }
    }
}
