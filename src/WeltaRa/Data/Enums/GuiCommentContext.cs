/*
 * Five implicitly numbered contexts; NEXT_STEP is 0 and the default.
 */
namespace WeltaRa.Data.Enums
{
    public enum GuiCommentContext
    {
        NEXT_STEP,
        NEXT_ACTIVITY,
        PREVIOUS_RESULT,
        RUNNER_ACTION,
        STANDALONE_RECORDER
    }
}
