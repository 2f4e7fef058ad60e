namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum InstructionRunStatus
    {
        /// <summary>
        /// Values are implicit, so any insertion would renumber every later member.
        /// </summary>
        NOT_RUN,
        DONE,
        DISABLED,
        ERROR,
        SKIP_AND_IGNORE,
        SKIP_AND_MARK_AS_ERROR,
        PAUSED,
        Passed,
        Failed,
        RunFailed,
        Error,
        WinError,
        SoftError,
        Canceled,
        PopUp,
        Manual,
        SkippedByUser
    }
}
