/*
 * Records one step's result: two lists of InstructionRunResult, Activity and Expected, plus a
 * step-level RunStatus and reason and a ShouldHighlightStep flag, all under camelCase JSON names.
 */
using Newtonsoft.Json;
using WeltaRa.Data.Enums;
using System.Collections.Generic;

namespace TelraVan.Player.ScriptRunResult
{
    public class StepRunResult
    {
        [JsonProperty(PropertyName = "uid")]
        public string Uid { get; set; }

        [JsonProperty(PropertyName = "stepIndex")]
        public int StepIndex { get; set; }

        [JsonProperty(PropertyName = "shouldHighlightStep")]
        public bool ShouldHighlightStep { get; set; }

        [JsonProperty(PropertyName = "activity")]
        public List<InstructionRunResult> Activity { get; set; }

        [JsonProperty(PropertyName = "expected")]
        public List<InstructionRunResult> Expected { get; set; }

        /// <summary>
        /// A step uses RunStatus, the same enum as ScriptRunResult's TestRunStatus, while
        /// instructions use InstructionRunStatus. The step's value comes from the caller and is not
        /// derived here from its instructions.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public RunStatus Status { get; set; }

        [JsonProperty(PropertyName = "statusReason")]
        public RunStatusReason StatusReason { get; set; }

        public StepRunResult(string uid,
                             int stepIndex,
                             bool shouldHighlightStep,
                             List<InstructionRunResult> activity,
                             List<InstructionRunResult> expected,
                             RunStatus status, 
                             RunStatusReason statusReason)
        {
            this.Uid = uid;
            this.StepIndex = stepIndex;
            this.ShouldHighlightStep = shouldHighlightStep;
            // Both lists are stored by reference and stay null if the caller passes null.
            this.Activity = activity;
            this.Expected = expected;
            this.Status = status;
            this.StatusReason = statusReason;
        }
    }
}
