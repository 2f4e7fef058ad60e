/*
 * Pairs a step's RunStatus with its RunStatusReason for PreSaveData's step list; both are set by
 * the constructor and can be changed later.
 */
using WeltaRa.Data.Enums;

namespace TelraVan.Player.ScriptRunResult
{
    public class PreSaveStepData
    {
        public PreSaveStepData(RunStatus status, RunStatusReason statusReason)
        {
            this.Status = status;
            this.StatusReason = statusReason;
        }

        public RunStatus Status { get; set; }

        public RunStatusReason StatusReason { get; set; }
    }
}
