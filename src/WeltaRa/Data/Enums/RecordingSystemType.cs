namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum RecordingSystemType
    {
        /// <summary>
        /// sap gui authorization is familiar system type 
        /// we recognize it as SAP 
        /// </summary>
        SAP = 0,
        /// <summary>
        /// Explicit codes; SAP is 0 and so the default.
        /// </summary>
        ORACLE = 1,
        ORACLE_WEB = 2,
        ORACLE_UNIVERSAL = 3,
        SAP_PORTAL_WEB = 4,
        UNIVERSAL_DOCUMENTER = 5,
        MANUAL = 6,
        WEB_RECORDER = 7,
        /// <summary>
        /// New systems are appended after 8.
        /// </summary>
        OMEGA = 8,
        JSE,
        UNKNOWN,
        UNREGISTERED_APPLICATION
    }
}
