/*
 * Groups a section's StepRunResult list with its index, title and description, sitting one level
 * between ScriptRunResult and StepRunResult.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelraVan.Player.ScriptRunResult
{
    public class SectionRunResult
    {
        [JsonProperty(PropertyName = "uid")]
        public string Uid { get; set; }

        [JsonProperty(PropertyName = "sectionIndex")]
        public int SectionIndex { get; set; }

        [JsonProperty(PropertyName = "sectionTitle")]
        public string SectionTitle { get; set; }

        [JsonProperty(PropertyName = "sectionDescription")]
        public string SectionDescription { get; set; }

        [JsonProperty(PropertyName = "steps")]
        public List<StepRunResult> Steps { get; set; }

        public SectionRunResult(string uid,
                                int SectionIndex,
                                List<StepRunResult> Steps, 
                                string SectionTitle,
                                string SectionDescription)
        {
            this.Uid = uid;
            // The parameters share the property names, so "this." is what makes each line target
            // the property. Without it, each line would assign the parameter to itself and leave
            // the property unset.
            this.SectionIndex = SectionIndex;
            this.Steps = Steps; 
            this.SectionTitle = SectionTitle;
            this.SectionDescription = SectionDescription;
        }
    }
} 
