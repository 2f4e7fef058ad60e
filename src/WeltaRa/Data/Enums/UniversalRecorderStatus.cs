namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum UniversalRecorderStatus
    {
        /// <summary>
        /// Same numbers as WebDocumenterStatus, but the two enums are distinct types.
        /// </summary>
        RECORD_ALL                = 0,
        RECORD_ORACLE_FORM_ONLY   = 1,
        RECORD_ALL_EXCEPT_ORACLE  = 2,
        BLACK,
        OFF,
        On,
        SuggestPossibleFlow
    }
}
