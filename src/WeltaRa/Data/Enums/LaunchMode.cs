/*
 * Integer codes for how a run is launched, set in numbered blocks: 0 to 7, 10 to 15, 100 to 107,
 * and 200 upward.
 */
namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum LaunchMode
    {
        PLAYER             = 0,
        RECORDER           = 1,
        APPENDER           = 2,
        UNIT_TEST          = 3,
        AD_HOC_TEST        = 4,
        RECORDER_FROM_REQUIREMENT = 5,
        RECORDER_FROM_TEMPLATE = 6,
        RECORDER_INSTANT_TEST = 7,
        

        IMPORT_TRANSPORTS        = 10,
        IMPORT_BLUEPRINTS        = 11,
        EXPORT_BLUEPRINTS        = 12,
        IMPORT_CHANGE_REQUESTS   = 13,
        PLAYER_OUTLINE = 14,
        SYNC_ACC = 15,

        /// <summary>
        /// Each Oracle value is its plain counterpart plus 100. For example, RECORDER is 1 and
        /// ORACLE_RECORDER is 101.
        /// </summary>
        ORACLE_PLAYER             = 100,
        ORACLE_RECORDER           = 101,
        ORACLE_APPENDER           = 102,
        ORACLE_RECORDER_FROM_REQUIREMENT = 105,
        ORACLE_RECORDER_FROM_TEMPLATE = 106,
        ORACLE_RECORDER_INSTANT_TEST = 107,

        /// <summary>
        /// The generic block does not follow that offset: its instant-test member is 203, not 207.
        /// </summary>
        GENERIC_PLAYER             = 200,
        GENERIC_RECORDER           = 201,
        GENERIC_APPENDER           = 202,
        GENERIC_RECORDER_INSTANT_TEST = 203,
        /// <summary>
        /// From here on, members have no explicit value, so they continue from 203: Recording is
        /// 204, NONE 205 and PLAY 219. Inserting any member above this line renumbers all of them.
        /// </summary>
        Recording,
        NONE,
        Unknown,
        JUST_PLAYER,
        RECORDER_INSTANT_TEST_SEAMLESS,
        ORACLE_RECORDER_INSTANT_TEST_SEAMLESS,
        RECORDER_UNIVERSAL_CAPTURE_SAP_WEBGUI_SIDEPANEL,
        RECORDER_UNIVERSAL_CAPTURE_WEBGUI_SIDEPANEL_IPC_HYBRID,
        RECORDER_UNIVERSAL_CAPTURE_RECORDER_TOOL_SIDEPANEL,
        AutonomousAdHoc,
        RecordToInsertTestSteps,
        REQUIREMENT_CENTRIC,
        LMT_IntelligentWithCredentials,
        LMT_IntelligentPause,
        RECORD,
        PLAY
    }
}
