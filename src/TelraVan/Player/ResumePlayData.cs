/*
 * Holds the step index and instruction uid where an earlier run paused, together with that run's
 * result.
 */
using System;
using TelraVan.Player.ScriptRunResult;

namespace TelraVan.Player
{
    public class ResumePlayData
    {
        public int PrevExecutionPausedStepIndex { get; set; }
        public String PrevPausedInstructionUid { get; set; }
        public ScriptRunResult.ScriptRunResult PrevExecutionRunResult { get; set; }
    }
}
