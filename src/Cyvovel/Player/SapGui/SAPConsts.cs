/*
 * Holds the fixed values the SAP GUI player shares: command templates for the ZP_RECORD and other
 * custom transactions, mode values filled into them, key prefixes, window operation names,
 * decimal-format regular expressions and a file extension. The templates are composite format
 * strings, so the number and order of their placeholders must match what each caller passes to
 * string.Format.
 */
namespace Cyvovel.Player.SapGui
{
    public class SapConsts
    {
        public const string RECORDER_XML_FILE_NAME = "SAPGui_Recorder.xml";

        public const int ENTER_FKEY = 0;
        public const string ENTER_OK_CODE = "/0";
        public const string F4_OK_CODE = "/4";

        public const string MESSAGE_PROGNAME = "SAPMSDYP";
        public const int MESSAGE_SCREEN_NUMBER = 10;
        public const string MESSAGE_TXT_FIELD_NAME = "MESSTXT1";

        public const string SCREENSHOT_VERSION = "1";

        public const string ZP_RECORD_TXN = "ZP_RECORD";
        public const string ZP_RECORD_EXIST = "ZP_RECORD does not exist";
        public const string ZP_RECORD_AUTH = "authorized to use transaction ZP_RECORD";
        public const string S_GUI_NO_AUTH = "format file to client.Error code:5";
        
        // Tcodes
        public const string START_RECORD_TCODE = "$CYVOVEL_START_REC$";
        /// <summary>
        /// The same marker texts are written out again inside the command templates below, so
        /// changing a constant here does not change any command; keep the two in step.
        /// </summary>
        public const string GET_USER_PARAMS_TCODE = "$CYVOVEL_PARAMS$";
        public const string END_RECORD_TCODE = "$CYVOVEL_END$";
        public const string RESTORE_PARAM_TCODE = "$CYVOVEL_RESTORE$";

        // Commands
        public const string START_RECORD_COMMAND = "/*ZP_RECORD P_TCODE=$CYVOVEL_START_REC$;P_MODE={0};P_SCENAR={1};P_PGRPID={2}";
        /// <summary>
        /// Takes three placeholders, in order P_MODE, P_SCENAR, P_PGRPID.
        /// ExtractSapCurrentUserParameters passes PLAYBACK_MODE, the trace file's short path and an
        /// empty group id. string.Format throws FormatException if it gets fewer arguments than
        /// placeholders.
        /// </summary>
        public const string GET_USER_PARAMS = "/*ZP_RECORD P_TCODE=$CYVOVEL_PARAMS$;P_MODE={0};P_SCENAR={1};P_PGRPID={2}";
        /// <summary>
        /// Has only one placeholder, P_MODE, because P_SCENAR is fixed at 1 in the text itself.
        /// </summary>
        public const string END_RECORD_COMMAND = "/*ZP_RECORD P_TCODE=$CYVOVEL_END$;P_SCENAR=1;P_MODE={0}";
        /// <summary>
        /// RunRestoreSapUserParameters fills this with the params file's short path as P_SCENAR and
        /// the new 17-digit timestamp group id as P_PGRPID.
        /// </summary>
        public const string RESTORE_PARAM_COMMAND = "/*ZP_RECORD P_TCODE=$CYVOVEL_RESTORE$;P_SCENAR={0};P_PGRPID={1}";
        public const string EXIT_TRANSACTION = "/n";

        public const string PLAYBACK_MODE = "";
        public const string RECORDING_MODE = "R";
        public const string PAUSE_MODE = "P";
        public const string RESUME_MODE = "P";

        // Export Transports Commands
        public const string EXPORT_TRANSPORTS_COMMAND = "/*ZPANAYA_EXPORT_CRS P_RELDAT={0}; P_FILE={1}";

        // Export Blue-Prints Command
        public const string EXPORT_BLUEPRINTS_COMMAND = "/*ZPANAYA_SOLMAN_SYNCH R_EXP_BP=X; FILENAME={0}";

        // Import Blue-Prints Command
        public const string IMPORT_BLUEPRINTS_COMMAND = "/*ZPANAYA_SOLMAN_SYNCH R_IMP_BP=X; FILENAME={0}";

        //Export CRM Orders
        public const string EXPORT_CRM_ORDERS = "/*ZPANAYA_SOLMAN_SYNCH R_EXP_CR=X; FILENAME={0}; EXP_TIME={1}";

        // Import Requirement Urls to CRM Orders
        public const string IMPORT_REQUIREMENT_URLS_TO_CRM_ORDERS = "/*ZPANAYA_SOLMAN_SYNCH R_IMP_CR=X; FILENAME={0}";

        // Sync Accessibility Code
        public const string SYNC_ACC_CODE_COMMAND = "/*ZPANAYA_ACC_SYNC P_FL_IN={0}; P_FL_OUT={1}";

        public const string RESIZE_WORKING_PANE = "resizeWorkingPane";
        public const string MAXIMIZE = "maximize";
        public const string RESTORE = "restore";
        public const string MINIMIZE = "iconify";

        /// <summary>
        /// Each key text includes its trailing '=', so appending a value directly gives key=value
        /// text with no extra separator.
        /// </summary>
        public const string SAP_DATE_FORMAT = "UserDateFormat=";
        public const string SAP_DECIMAL_FORMAT = "UserDecimalFormat=";
        public const string SCENARIO_RECORDER_VERSION = "ScenarioRecorderVersion=";
        public const string CODE_SAP_VERSION = "CodeSAPVersion=";
        public const string SERVER_SAP_VERSION = "SAPVersion=";
        public const string SAP_GUI_USER_SCRIPT = "sapgui/user_scripting=";
        public const string SAP_GUI_DISABLE_RECORD = "sapgui/user_scripting_disable_recording=";
        public const string SAP_GUI_SET_READONLY = "sapgui/user_scripting_set_readonly=";
        public const string TRACE_LOGGING = "rdisp/TRACE_LOGGING=";

        public const string REPORT_TRANSACTION = "ReportTransaction=";
        public const string AUTH_FAILED1 = "AuthorizationFailed1=";
        public const string AUTH_FAILED2 = "AuthorizationFailed2=";
        public const string AUTH_FAILED3 = "AuthorizationFailed3=";
        public const string AUTH_FAILED7 = "AuthorizationFailed7=";
        public const string AUTH_FAILED8 = "AuthorizationFailed8=";
        public const string AUTH_FAILED9 = "AuthorizationFailed9=";
        public const string AUTH_FAILED10 = "AuthorizationFailed10=";
        public const string AUTH_FAILED11 = "AuthorizationFailed11=";
        public const string SERVER_FILE_FAILED1 = "ServerFileFailed1=";
        public const string SERVER_FILE_FAILED2 = "ServerFileFailed2=";
        public const string SERVER_FILE_FAILED3 = "ServerFileFailed3=";
        public const string SERVER_FILE_FAILED4 = "ServerFileFailed4=";
        public const string SERVER_FILE_FAILED5 = "ServerFileFailed5=";
        public const string SAP_APPL = "SAP_APPL=";
        /// <summary>
        /// These are anchored patterns built in the same way: an optional leading minus, then
        /// digits, then any number of three-digit groups that may each start with the thousands
        /// separator, then an optional decimal part and an optional trailing minus. With the first
        /// pattern, '1.234,5' matches as '1', '.234', ',5'. The text '1.23,5' fails because the
        /// group after the dot has only two digits.
        /// </summary>
        public const string DECIMAL_EXPRESSION_DOT_COMMA = "^(-?[0-9]+(\\.?[0-9]{3})*)?(\\,[0-9]*)?-?$";
        public const string DECIMAL_EXPRESSION_COMMA_DOT = "^(-?[0-9]+(\\,?[0-9]{3})*)?(\\.[0-9]*)?-?$";
        public const string DECIMAL_EXPRESSION_SPACE_COMMA = "^(-?[0-9]+(\\ ?[0-9]{3})*)?(\\,[0-9]*)?-?$";
        /// <summary>
        /// These patterns are unanchored, so each one matches if the character appears anywhere in
        /// the input. CONTAINS_SEPARATOR accepts a comma, a dot or a space.
        /// </summary>
        public const string CONTAINS_DIGIT = "[0-9]";
        public const string CONTAINS_SEPARATOR = "[\\,\\.\\ ]";
        public const string DOT_COMMA = "";
        public const string COMMA_DOT = "X";
        public const string SPACE_COMMA = "Y";
        /// <summary>
        /// Added after the group id from GenerateUserParametersGroupId to name the file written for
        /// a restore.
        /// </summary>
        public const string RESTORE_PARAM_FILE_EXTENTION = ".params";

    }
}
