namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum PlayerFailureResponseReason
    {
        /// <summary>
        /// Implicit values; NULL is 0 and so the default.
        /// </summary>
        NULL,
        ERROR,
        INVALID_REQ,
        INVALID_UID,
        AUTHENTICATION_FAILURE,
        INVALID_KEY,
        INVALID_MYTEST_PARAMS,
        MISSING_INFO
    }
}
