namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum OutOfSynchType
    {
        NONE,
        ADDITIONAL_SCREEN,
        AUTOMATIC_SKIP,
        MANUAL_SKIP,
        RESUME_MANUAL
    }
}
