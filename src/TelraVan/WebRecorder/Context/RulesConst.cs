namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Names shared by the rules files and the code that reads them: the message parameter names
    /// used in display strings ("Press {input}"), the rules file names and the rules folders.
    /// </summary>
    public static class RulesConst
    {
        public const string INPUT_PARAMETER = "input";
        public const string URL_PARAMETER = "url";
        public const string URL_FOR_DISPALY_PARAMETER = "urlForDisplay";
        public const string SLEEP_COMMAND_PARAMETER = "Seconds";
        public const string SYSTEM_MESSAGE_TYPE_PARAMETER = "systemMessageType";
        public const string XPATH_PARAM_PARAMETER = "xpathParam";

        /// <summary>
        /// A label whose value is this marker counts as missing.
        /// </summary>
        public const string BLANK_PARAMETER = "{blank}";

        public const string RULE_ID_FOR_ACTION_WITHOUT_RULE = "ACTION_WITHOUT_RULE";
        public const string RULE_ID_FOR_SYSTEM_MESSAGE_ACTION = "SYSTEM_MESSAGE_ACTION";

        /// <summary>
        /// Rules file names, as keys of WebRecorderContext.RuleFiles: the file name without
        /// ".json". The customer's own file is kept when downloaded rules are cleaned.
        /// </summary>
        public const string CUSTOMER_RULES_FILE_NAME = "CUSTOMER_RULES";
        public const string FIORI_RULES_FILE_NAME = "FIORI_RULES";
        public const string UI5_WEB_RULES_FILE_NAME = "UI5_WEB_RULES";
        public const string UI5_RULES_FILE_NAME = "UI5_RULES";
        public const string GENERAL_RULES_FILE_NAME = "GENERAL_RULES";

        public const string RULES_ARCHIVE_FOLDER = "Archive";
        public const string RULES_INFO_FILE_NAME = "RulesFilesInfo.xml";
    }
}
