/*
 * Reasons a step failed, numbered implicitly: INPUT_FIELD_NOT_FOUND is 0 and StepPassedManually is
 * 16. Moving any member shifts every number after it, which is why new members may only be
 * appended.
 */
namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum StepFailureReason
    {
        INPUT_FIELD_NOT_FOUND,
        INPUT_DATA_TO_FIELD_FAILED,
        OPERATION_FAILED,
        MANUALY_CHANGED,
        OUT_OF_SYNCH,
        ACTUAL_FIELD_DIFF_EXPECTED,
        EXPECTED_FIELD_NOT_FOUND,
        UNEXPECTED_MESSAGE,
        OUT_OF_SYNCH_AUTO_SKIP,
        OUT_OF_SYNCH_MANUAL_SKIP,
        OUT_OF_SYNCH_ADDITIONAL_STEP,
        RecordedOutOfSynch,
        RunOutOfSynch,
        ScreenMatchOutOfSynch,
        AtLeastOnFieldNotSet,
        AtLeastOnFieldReadOnly,
        StepPassedManually
    }
}
