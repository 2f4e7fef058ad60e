/*
 * Carries one variable of an instruction result, holding both the raw Value and a CalculatedValue,
 * under camelCase JSON names; InstructionRunResult keeps a list of these.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.ScriptRunResult
{
    public class InstructionVariableRunResult
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "editable")]
        public bool Editable { get; set; }

        [JsonProperty(PropertyName = "calculatedValue")]
        public string CalculatedValue { get; set; }

        [JsonProperty(PropertyName = "isVariableCalculated")]
        public bool IsVariableCalculated { get; set; }

        /// <summary>
        /// Copies each argument straight into the matching property with no checks, so null strings
        /// stay null.
        /// </summary>
        public InstructionVariableRunResult(string name, string type, string value, bool editable, string calculatedValue, bool isVariableCalculated)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value;
            this.Editable = editable;
            this.CalculatedValue = calculatedValue;
            this.IsVariableCalculated = isVariableCalculated;
        }
    }
}
