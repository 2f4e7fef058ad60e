namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum WebDocumenterStatus
    {
        RECORD_ALL                = 0,
        RECORD_ORACLE_WEB_ONLY    = 1,
        RECORD_ALL_EXCEPT_ORACLE  = 2,
        Black_List,
        White_List,
        NEW,
        NEW_BUT_NO_NAVIGATION,
        NEW_COMP,
        OFFLINE,
        Off,
        Undefined
    }
}
