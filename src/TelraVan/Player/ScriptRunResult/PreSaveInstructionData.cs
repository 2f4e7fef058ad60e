/*
 * Pairs an instruction's InstructionRunStatus with its RunStatusReason; PreSaveData keeps one of
 * these for each PlayLocation.
 */
using WeltaRa.Data.Enums;

namespace TelraVan.Player.ScriptRunResult
{
    public class PreSaveInstructionData
    {
        public PreSaveInstructionData(InstructionRunStatus status, RunStatusReason statusReason)
        {
            this.Status = status;
            this.StatusReason = statusReason;
        }

        public InstructionRunStatus Status { get; set; }

        public RunStatusReason StatusReason { get; set; }
    }
}
