/*
 * Runs one playable script instruction and packages its outcome. Play takes the instruction's play
 * location from the script navigator, calls Execute, then builds a tree of actual values that
 * mirrors the instruction and any nested sub-instructions. Execute resolves the instruction's
 * variables first, except for the capture-from-element instruction, and returns an error result
 * without running anything if resolution fails. Otherwise it runs the instruction through the play
 * runner and writes the runner's actual value and any assigned parameter back onto the instruction
 * and the shared play parameters.
 */
namespace PlayerLogic
{
    #region using

    using System.Collections.Generic;
    using System.Linq;
    using DataTypes;
    using Interfaces;
    using EvleVio.Localization;
    using NLog;
    using TelraVan.Player;
    using TelraVan.Player.PlayableScript;
    using TelraVan.Interfaces.Player;
    using WeltaRa.ExpressionResolver.Cyvovel;
    using WeltaRa.Data.Enums;

    #endregion using

    public class InstructionPlayer : IInstructionPlayer
    {

        #region Logger                                                              

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion


        private readonly IPlayRunner playRunner;
        private readonly IScriptNavigator scriptNavigator;
        private readonly IVariablesResolver variablesResolver;
        private readonly IPlayParameters playParameters;

        public InstructionPlayer(IPlayRunner playRunner, IScriptNavigator scriptNavigator, IVariablesResolver variablesResolver, IPlayParameters playParameters)
        {
            this.playRunner = playRunner;
            this.scriptNavigator = scriptNavigator;
            this.variablesResolver = variablesResolver;
            this.playParameters = playParameters;
        }

        public InstructionRunCompletedResult Play(PlayableScriptBaseInstruction instruction)
        {
            var instructionPlayLocation = this.scriptNavigator.GetPlayLocation(instruction);
            logger.Info($"Started executing instruction: {instruction}, play location: {instructionPlayLocation}");
            // C# evaluates arguments left to right, so Execute runs before CreateActualValuesMap;
            // the map therefore records the ActualValue as updated during execution, not the value
            // from before the run.
            var instructionRunCompletedResult = new InstructionRunCompletedResult(Execute(instruction), instructionPlayLocation, CreateActualValuesMap(instruction));
            logger.Info($"Finished executing instruction: {instruction}, play location: {instructionPlayLocation}, got result: {instructionRunCompletedResult}");
            return instructionRunCompletedResult;
        }

        private InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            ////skip variables resolve for PlayableScriptWebValidateAndCaptureParameterFromElement
            //for this instruction the variable is not a variable to resolve it's an element attribute name.
            bool isNotPlayableScriptWebValidateAndCaptureParameterFromElement = !(instruction is PlayableScriptWebValidateAndCaptureParameterFromElementInstruction);
            if (isNotPlayableScriptWebValidateAndCaptureParameterFromElement)
            {
                var resolveResult = variablesResolver.Resolve(instruction);
                var hasErrorInResolve = resolveResult.Status == ExpressionResultStatus.FAILED;
                // On a failed resolve the play runner is never called, so no actual value or
                // parameter is written; the caller only gets an Error status with the localized
                // resolver message.
                if (hasErrorInResolve)
                {
                    logger.Warn($"Error occurred while trying to resolve instruction variables. instruction - {instruction}");
                    return new InstructionExecutePluginResult(InstructionRunStatus.Error,
                        CyvovelStrings.ExpressionResolverErrorMessage);
                }
            }


            var executionResult = this.playRunner.Execute(instruction);
            // Both write-backs use the runner's result; the actual value is stored on the
            // instruction before any parameter is added to the shared parameter store.
            AddActualValueFromExecution(instruction, executionResult.ActualValue);
            AddParameterFromExecution(instruction, executionResult);

            return executionResult;
        }

        private bool IsExpressionResolved(PlayableScriptBaseInstruction instruction)
        {
            // True once the instruction already holds a non-empty ActualValue.
            return !string.IsNullOrEmpty(instruction.ActualValue);
        }

        private void AddActualValueFromExecution(PlayableScriptBaseInstruction instruction, string executionActualValue)
        {
            if (ShouldAddActualValueFromExecution(instruction, executionActualValue))
            {
                instruction.ActualValue = executionActualValue;
            }
        }

        private bool ShouldAddActualValueFromExecution(PlayableScriptBaseInstruction instruction, string executionActualValue)
        {
            // The runner's value is copied only if it is non-empty and the instruction either
            // already has an actual value or is a system message; for example, an instruction with
            // an empty ActualValue that is not a system message keeps it empty whatever the runner
            // returned.
            return (!string.IsNullOrEmpty(executionActualValue)) && (IsExpressionResolved(instruction) || instruction.IsSystemMessage);
        }

        private void AddParameterFromExecution(PlayableScriptBaseInstruction instruction, InstructionExecutePluginResult executionResult)
        {
            // Requires at least one variable flagged IsAssignToParameter when the instruction is
            // flagged, since First throws InvalidOperationException on no match; that variable's
            // Value is used as the parameter name.
            if (instruction.IsAssignToParameter && !string.IsNullOrEmpty(executionResult.AssignParameterValue))
            {
                var variable = instruction.Variables.First(x => x.IsAssignToParameter);
                playParameters.AddParameter(variable.Value, executionResult.AssignParameterValue, GetParameterFormat(instruction));
            }
        }

        private string GetParameterFormat(PlayableScriptBaseInstruction instruction)
        {
            // The stored format comes from the date formatter for this instruction, so later
            // substitutions of the parameter can format it as a date.
            var formatter = new PlayerDateFormatter { Instruction = instruction };
            return formatter.GetDateFormatForInstruction();
        }

        private InstructionLocationToActualValueMap CreateActualValuesMap(PlayableScriptBaseInstruction instruction)
        {
            // The navigator is queried again for each node, so every entry in the tree carries its
            // own play location.
            var actualValueMap = new InstructionLocationToActualValueMap
            {
                InstructionPlayLocation = this.scriptNavigator.GetPlayLocation(instruction),
                ActualValue = instruction.ActualValue
            };

            // Only containers get a sub-list, filled recursively in InstructionsSet order; for
            // other instructions SubInstructionsActualValuesMap is left unset.
            if (instruction.IsContainer)
            {
                actualValueMap.SubInstructionsActualValuesMap = new List<InstructionLocationToActualValueMap>();
                foreach (var subInstruction in instruction.InstructionsSet)
                {
                    actualValueMap.SubInstructionsActualValuesMap.Add(CreateActualValuesMap(subInstruction));
                }
            }

            return actualValueMap;
        }
    }
}
