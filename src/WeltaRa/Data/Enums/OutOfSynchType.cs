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
        RESUME_MANUAL,
        RecordedOutOfSynch,
        RunOutOfSynch,
        ScreenMatchOutOfSynch,
        Recovery_Forward,
        Step_Move_Forward_Gap,
        In_Step,
        Can_Not_Match_Step
    }
}
