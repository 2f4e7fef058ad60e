/*
 * Extension method treating ERROR and both SKIP statuses as errors; every other
 * InstructionRunStatus value returns false.
 */
namespace WeltaRa.Data.Enums
{
    public static class InstructionRunStatusMethods
    {
        public static bool IsAnyKindOfError(this InstructionRunStatus status)
        {
            return status == InstructionRunStatus.ERROR || status == InstructionRunStatus.SKIP_AND_IGNORE || status == InstructionRunStatus.SKIP_AND_MARK_AS_ERROR;
        }
    }
}
