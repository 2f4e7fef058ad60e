namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum RecordingStage
    {
        /// <summary>
        /// Only the first member is explicit; the rest follow as 1, 2 and 3.
        /// </summary>
        BEFORE_RECORDING=0,
        RECORDING,
        AFTER_RECORDING,
        RECORDING_ABORTED,
        GOT_INIT_DATA,
        SAP_SESSION_DESTROYED,
        STOP
    }
}
