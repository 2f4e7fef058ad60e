namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum BrowserType
    {
        /// <summary>
        /// Zero is the default, so an unset field reads as UNKNOWN.
        /// </summary>
        UNKNOWN = 0, //Should be the Default
        IE = 1,
        CHROME = 2,
        FIREFOX = 3,
        SAFARI = 4,
        MOZILLA = 5,
        CHROMIUMEDGE = 6,
        /// <summary>
        /// Number order does not follow release order: EDGE was appended as 7 after CHROMIUMEDGE as
        /// 6.
        /// </summary>
        EDGE = 7,
    }
}
