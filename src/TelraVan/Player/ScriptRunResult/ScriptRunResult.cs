/*
 * Holds the top-level result of a script run as serialized to JSON: the overall status, name and
 * comment, its sections, and the uid of a paused instruction.
 */
using Newtonsoft.Json;
using WeltaRa.Data.Enums;
using System;
using System.Collections.Generic;

namespace TelraVan.Player.ScriptRunResult
{
    public class ScriptRunResult
    {
        [JsonProperty(PropertyName = "testRunStatus")]
        public RunStatus TestRunStatus { get; set; }

        [JsonProperty(PropertyName = "testName")]
        public string TestName { get; set; }

        [JsonProperty(PropertyName = "testRunComment")]
        public string TestRunComment { get; set; }

        [JsonProperty(PropertyName = "sections")]
        public List<SectionRunResult> Sections { get; set; }

        [JsonProperty(PropertyName = "pausedInstructionUid")]
        public string PausedInstructionUid { get; set; }

        /// <summary>
        /// Parameters travel here as one string, not as a structured list.
        /// </summary>
        [JsonProperty(PropertyName = "parameters")]
        public string Parameters { get; set; }

        /// <summary>
        /// Null when no signature date has been set.
        /// </summary>
        [JsonProperty(PropertyName = "signatureDate")]
        public DateTime? SignatureDate { get; set; }
    }
}
