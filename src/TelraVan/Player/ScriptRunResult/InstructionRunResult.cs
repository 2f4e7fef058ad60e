/*
 * Describes the outcome of one played instruction, with every property given a camelCase JSON name
 * for Json.NET. An instance can hold child instances in InstructionsSet, so results can nest into
 * a tree. DepthInContainer, IsPartOfContainer and IsLastOnContainer record where an instruction
 * sits inside a container. Variables are kept as InstructionVariableRunResult entries, and
 * StepRunResult collects these results into its Activity and Expected lists.
 */
using Newtonsoft.Json;
using WeltaRa.Data.Enums;
using System;
using System.Collections.Generic;

namespace TelraVan.Player.ScriptRunResult
{
    public class InstructionRunResult
    {
        /// <summary>
        /// The JSON names are what readers of the serialized result see. Renaming a C# property
        /// keeps its wire name, but changing a PropertyName string changes the output.
        /// </summary>
        [JsonProperty(PropertyName = "uid")]
        public string Uid { get; set; }

        [JsonProperty(PropertyName = "instructionIndex")]
        public int InstructionIndex { get; set; }
        
        [JsonProperty(PropertyName = "status")]
        public InstructionRunStatus Status { get; set; }

        [JsonProperty(PropertyName = "statusReason")]
        public RunStatusReason StatusReason { get; set; }

        [JsonProperty(PropertyName = "displayText")]
        public string DisplayText { get; set; }

        [JsonProperty(PropertyName = "subType")]
        public string SubType { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "variables")]
        public List<InstructionVariableRunResult> Variables { get; set; }

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "isHidden")]
        public bool IsHidden { get; set; }

        [JsonProperty(PropertyName = "isContainer")]
        public bool IsContainer { get; set; }

        [JsonProperty(PropertyName = "messageType")]
        public SystemMessageType MessageType { get; set; }

        /// <summary>
        /// Holds the child results of a container instruction; each entry is itself an
        /// InstructionRunResult, so nesting has no fixed depth here.
        /// </summary>
        [JsonProperty(PropertyName = "instructionsSet")]
        public List<InstructionRunResult> InstructionsSet { get; set; }

        [JsonProperty(PropertyName = "isExecutable")]
        public bool IsExecutable { get; set; }

        [JsonProperty(PropertyName = "depthInContainer")]
        public int DepthInContainer { get; set; }

        [JsonProperty(PropertyName = "isLastOnContainer")]
        public bool IsLastOnContainer { get; set; }

        [JsonProperty(PropertyName = "isPartOfContainer")]
        public bool IsPartOfContainer { get; set; }

        [JsonProperty(PropertyName = "actualValue")]
        public string ActualValue { get; set; }

        [JsonProperty(PropertyName = "recordedValue")]
        public string RecordedValue { get; set; }

        /// <summary>
        /// Sets fourteen of the twenty properties. MessageType, InstructionsSet, IsLastOnContainer,
        /// IsPartOfContainer, ActualValue and RecordedValue keep their defaults (null, false or the
        /// enum's zero value) until a caller assigns them.
        /// </summary>
        public InstructionRunResult(string uid,
                                    int instructionIndex, 
                                    InstructionRunStatus status, 
                                    RunStatusReason statusReason, 
                                    string displayText, 
                                    List<InstructionVariableRunResult> variables, 
                                    string errorMessage, 
                                    bool enabled,
                                    bool isHidden,
                                    bool isContainer,
                                    string type,
                                    string subType,
                                    bool isExecutable,
                                    int depthInContainer)
        {
            this.Uid = uid;
            this.InstructionIndex = instructionIndex;
            this.Status = status;
            this.StatusReason = statusReason;
            this.DisplayText = displayText;
            // Keeps the caller's list reference, so later changes to that list show up in this
            // result.
            this.Variables = variables;
            this.ErrorMessage = errorMessage;
            this.Enabled = enabled;
            this.IsHidden = isHidden;
            this.IsContainer = isContainer;
            this.IsExecutable = isExecutable;
            this.Type = type;
            this.SubType = subType;
            this.DepthInContainer = depthInContainer;
        }
    }
}
