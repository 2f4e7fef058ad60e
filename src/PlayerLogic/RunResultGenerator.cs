/*
 * Builds a ScriptRunResult tree of sections, steps, instructions and variables from the loaded
 * playable script and the statuses captured in PreSaveData. Generate stores the pre-save data in a
 * field that every helper reads, then walks the sections from the script accessor, each step's
 * activity and expected instruction lists, and each instruction's variables. Instruction lists are
 * flattened and sorted by the injected builder, and only instructions whose play location has
 * pre-save data appear in the result. Adjacent results are compared by container depth to set
 * container flags. Because this state lives in fields, interleaved Generate calls on one instance
 * would mix their data.
 */
using System.Collections.Generic;
using System.Linq;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.Player.ScriptRunResult;
using PlayerLogic.Interfaces;
using TelraVan.Player.PlayParameter;
using TelraVan.Interfaces.Player;
using TelraVan.Interfaces;

namespace PlayerLogic
{
    public class RunResultGenerator : IRunResultGenerator
    {
        private readonly IScriptAccessor scriptAccessor;
        private readonly IScriptNavigator scriptNavigator;
        private readonly IPlayParameters playParameters;
        private readonly IPlayerAppContext playerAppContext;
        private readonly IFlatSortedInstructionsListBuilder flatSortedInstructionsListBuilder;

        /// <summary>
        /// Set by Generate before any helper runs; every step and instruction lookup reads from it.
        /// </summary>
        private PreSaveData preSaveData;
        private ScriptRunResult scriptRunResult;

        public RunResultGenerator(IScriptAccessor scriptAccessor, IScriptNavigator scriptNavigator, IPlayParameters playParameters,
            IPlayerAppContext playerAppContext, IFlatSortedInstructionsListBuilder flatSortedInstructionsListBuilder)
        {
            this.scriptAccessor = scriptAccessor;
            this.scriptNavigator = scriptNavigator;
            this.playParameters = playParameters;
            this.playerAppContext = playerAppContext;
            this.flatSortedInstructionsListBuilder = flatSortedInstructionsListBuilder;
        }

        public ScriptRunResult Generate(PreSaveData scriptPreSaveData)
        {
            // A null input produces no result at all rather than an empty one.
            if (scriptPreSaveData == null)
                return null;

            preSaveData = scriptPreSaveData;

            // Sections are generated inside this initializer, after preSaveData has been assigned
            // above. Parameters are serialized only in pause mode; otherwise an empty string is
            // stored.
            scriptRunResult = new ScriptRunResult()
            {
                TestRunStatus = preSaveData.TestRunStatus,
                TestRunComment = preSaveData.TestRunComment,
                TestName = preSaveData.ScenarioName,
                PausedInstructionUid = GetPausedInstructionUid(preSaveData.LastExecutionPlayLocation),
                Sections = GenerateSections(scriptAccessor.GetSections()),
                SignatureDate = scriptPreSaveData.SignatureDate,
                Parameters = playerAppContext.GetInstance().IsPauseMode ? playParameters.GetSerializedParameters() : string.Empty
            };

            return scriptRunResult;
        }

        private string GetPausedInstructionUid(PlayLocation stoppedAtPlayLocation)
        {
            // An empty location yields an empty string, while an instruction with no predecessor
            // yields null, so callers may see either.
            if (stoppedAtPlayLocation == PlayLocation.Empty)
                return string.Empty;

            PlayableScriptBaseInstruction lastInstruction = scriptAccessor.GetInstruction(stoppedAtPlayLocation);
            if (lastInstruction.PreviousInstruction == null)
                return null;

            // The uid returned belongs to the instruction before the stop location, not the one at
            // it.
            return lastInstruction.PreviousInstruction.Uid;
        }

        private List<SectionRunResult> GenerateSections(List<PlayableScriptSection> sections)
        {
            List<SectionRunResult> sectionsRunResult = new List<SectionRunResult>();

            foreach (PlayableScriptSection section in sections)
            {
                // Section order and count follow the script accessor's list one to one.
                sectionsRunResult.Add(new SectionRunResult(section.Uid, section.SectionIndex, GenerateSteps(section.Steps), section.SectionTitle, section.SectionDescription));
            }

            return sectionsRunResult;
        }

        private List<StepRunResult> GenerateSteps(List<PlayableScriptStep> steps)
        {
            var stepsRunResult = new List<StepRunResult>();

            foreach (PlayableScriptStep step in steps)
            {
                // Step.Index is treated as 1-based: Index 1 reads element 0 of
                // PreSaveStepDataList, so that list needs one entry per step in index order.
                var preSaveStepData = GetStepPreSaveData(step.Index);
                // Activity and expected lists are built by separate calls, so container tracking
                // restarts for each list.
                stepsRunResult.Add(new StepRunResult(step.Uid, step.StepIndex, step.ShouldHighlightStep, GenerateInstructions(step.Activity), GenerateInstructions(step.Expected), preSaveStepData.Status, preSaveStepData.StatusReason));
            }

            return stepsRunResult;
        }

        private PreSaveStepData GetStepPreSaveData(int stepIndex)
        {
            return preSaveData.PreSaveStepDataList[stepIndex - 1];
        }

        private List<InstructionRunResult> GenerateInstructions(List<PlayableScriptBaseInstruction> instructions)
        {
            // In the flattened list, nested instructions appear as their own entries, and their
            // nesting comes from the DepthInContainer values in the pre-save data.
            List<PlayableScriptBaseInstruction> resultInstructions = this.flatSortedInstructionsListBuilder.Build(instructions);
            List<InstructionRunResult> instructionsRunResult = new List<InstructionRunResult>();
            // Holds the last included result so its container flags can be set once the next
            // result's depth is known; it is local, so it resets for each list.
            InstructionRunResult previewInstructionRunResult = null;

            foreach (PlayableScriptBaseInstruction instruction in resultInstructions)
            {
                PlayLocation instructionPlayLocation = scriptNavigator.GetPlayLocation(instruction);

                // Instructions with no pre-save entry at their play location are left out, and
                // they do not become the previous result either.
                if (preSaveData.PreSaveInstructionDataDictionary.ContainsKey(instructionPlayLocation))
                {
                    PreSaveInstructionData instructionPreSaveData = GetInstructionPreSaveData(instructionPlayLocation);

                    InstructionRunResult instructionRunResult = new InstructionRunResult
                        (
                            instruction.Uid,
                            instruction.InstructionIndex,
                            instructionPreSaveData.Status,
                            instructionPreSaveData.StatusReason,
                            instruction.DisplayText,
                            CreateInstructionVariables(instruction.Variables),
                            GetInstructionErrorMessage(instructionPlayLocation),
                            instruction.Enabled,
                            instruction.IsHidden,
                            instruction.IsContainer,
                            instruction.Type.ToString(),
                            instruction.SubType.ToString(),
                            instruction.IsExecutable,
                            GetInstructionDepthInContainer(instructionPlayLocation)
                        )
                    {
                        ActualValue = instruction.ActualValue,
                        RecordedValue = instruction.RecordedValue,
                    };
                    
                    this.TryUpdateInstructionRunResultWithMessageType(instruction, instructionRunResult);
                    // The previous result is already in the list, so updating it here through its
                    // reference changes the stored entry.
                    this.TryUpdateInstructionPartOfContainerAndLast(instructionRunResult, previewInstructionRunResult);

                    instructionsRunResult.Add(instructionRunResult);
                    previewInstructionRunResult = instructionRunResult;
                }
            }

            return instructionsRunResult;
        }

        /// <summary>
        /// Example with depths 0,1,1,0: the first entry gets false; the second marks the first
        /// entry and itself as part of the container; the third marks itself; the fourth marks the
        /// third as last and as part of the container and leaves its own flags untouched. The final
        /// entry of a list is never marked last, since no later entry follows it within the same
        /// call.
        /// </summary>
        private void TryUpdateInstructionPartOfContainerAndLast(InstructionRunResult currentInstruction, InstructionRunResult prevInstruction)
        {
            if (prevInstruction != null &&  prevInstruction.DepthInContainer > 0 && currentInstruction.DepthInContainer == 0)
            {
                prevInstruction.IsLastOnContainer = true;
                prevInstruction.IsPartOfContainer = true;
                return;
            }

            if (prevInstruction != null && prevInstruction.DepthInContainer == 0 && currentInstruction.DepthInContainer > 0)
            {
                prevInstruction.IsPartOfContainer = true;
                currentInstruction.IsPartOfContainer = true;
                return;
            }

            if (currentInstruction.DepthInContainer > 0)
            {
                currentInstruction.IsPartOfContainer = true;
                return;
            }

            // Only reached for a depth-0 entry whose predecessor is also at depth 0, or for the
            // first entry of a list at depth 0.
            currentInstruction.IsPartOfContainer = false;
        }

        private void TryUpdateInstructionRunResultWithMessageType(PlayableScriptBaseInstruction instruction, InstructionRunResult instructionRunResult)
        {
            // Only these two system message instruction types carry a MessageType; every other
            // type leaves it unset.
            if (instruction is PlayableScriptSapSystemMessageInstruction)
            {
                instructionRunResult.MessageType = (instruction as PlayableScriptSapSystemMessageInstruction).MessageType;
            }
            else if (instruction is PlayableScriptWebSystemMessageInstruction)
            {
                instructionRunResult.MessageType = (instruction as PlayableScriptWebSystemMessageInstruction).MessageType;
            }
        }

        private List<InstructionVariableRunResult> CreateInstructionVariables(List<PlayableScriptVariable> instructionVariables)
        {
            List<InstructionVariableRunResult> instructionVariablesRunResult = new List<InstructionVariableRunResult>();

            // A null variable list gives an empty list, never null.
            if (instructionVariables == null)
                return instructionVariablesRunResult;

            foreach (var variable in instructionVariables)
            {
                instructionVariablesRunResult.Add(new InstructionVariableRunResult(variable.Name,
                                                                                   variable.Type,
                                                                                   variable.FinalValue,
                                                                                   variable.Editable,
                                                                                   variable.CalculatedValue,
                                                                                   variable.IsVariableCalculated));
            }

            return instructionVariablesRunResult;
        }

        private int GetInstructionDepthInContainer(PlayLocation instructionPlayLocation)
        {
            return preSaveData.InstructionDepthInContainerDictionary[instructionPlayLocation];
        }

        private string GetInstructionErrorMessage(PlayLocation instructionPlayLocation)
        {
            // Null when no error was recorded for the location.
            string errorMessage = null;
            if (preSaveData.InstructionErrorMessageDictionary.ContainsKey(instructionPlayLocation))
            {
                errorMessage = preSaveData.InstructionErrorMessageDictionary[instructionPlayLocation];
            }

            return errorMessage;
        }

        private PreSaveInstructionData GetInstructionPreSaveData(PlayLocation instructionPlayLocation)
        {
            return preSaveData.PreSaveInstructionDataDictionary[instructionPlayLocation];
        }
    }
}
