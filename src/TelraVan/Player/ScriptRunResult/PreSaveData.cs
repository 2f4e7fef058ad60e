/*
 * Gathers run state ahead of saving. It holds the overall status and comment, a list of per-step
 * statuses, and per-instruction status, depth and error message, each keyed by PlayLocation.
 */
using WeltaRa.Data.Enums;
using System;
using System.Collections.Generic;

namespace TelraVan.Player.ScriptRunResult
{
    public class PreSaveData
    {
        public RunStatus TestRunStatus { get; set; }

        public string TestRunComment { get; set; }

        public string ScenarioName { get; set; }

        public List<PreSaveStepData> PreSaveStepDataList { get; set; }

        public Dictionary<PlayLocation, PreSaveInstructionData> PreSaveInstructionDataDictionary { get; set; }

        public Dictionary<PlayLocation, int> InstructionDepthInContainerDictionary { get; set; }

        public Dictionary<PlayLocation, string> InstructionErrorMessageDictionary { get; set; }

        public PlayLocation LastExecutionPlayLocation { get; set; }

        public DateTime? SignatureDate { get; set; }

        /// <summary>
        /// Creates the list and all three dictionaries so callers can add entries right away.
        /// LastExecutionPlayLocation, SignatureDate and the scalar properties stay at their
        /// defaults.
        /// </summary>
        public PreSaveData()
        {
            this.PreSaveStepDataList = new List<PreSaveStepData>();
            this.PreSaveInstructionDataDictionary = new Dictionary<PlayLocation, PreSaveInstructionData>();
            this.InstructionDepthInContainerDictionary = new Dictionary<PlayLocation, int>();
            this.InstructionErrorMessageDictionary = new Dictionary<PlayLocation, string>();
        }
    }
}
