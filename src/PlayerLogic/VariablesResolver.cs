/*
 * Fills in calculated values for an instruction's variables before it runs, and reports through an
 * EvaluationResult whether that worked. Play parameters are first substituted into each variable's
 * value; if the variable is an expression, the injected expressions resolver then evaluates it,
 * and the result is written back to the variable and to the instruction's ActualValue. Container
 * instructions then have each sub-instruction resolved recursively through Resolve. The first
 * FAILED result stops the work and is returned; otherwise a PASSED result with no value comes
 * back.
 */
using System;
using System.Collections.Generic;
using WeltaRa.ExpressionResolver.Cyvovel;
using WeltaRa.Interfaces;
using TelraVan.Interfaces.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.Interfaces;
using NLog;

namespace PlayerLogic
{
    public class VariablesResolver : IVariablesResolver
    {
        private readonly IPlayParameters playParameters;
        private readonly ICyvovelExpressionsResolver expressionsResolver;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public VariablesResolver(IPlayParameters playParameters, ICyvovelExpressionsResolver expressionsResolver)
        {
            this.playParameters = playParameters;
            this.expressionsResolver = expressionsResolver;
        }

        /// <summary>
        /// Hidden instructions and those with a null variable list skip their own variables, but if
        /// they are containers their sub-instructions are still resolved.
        /// </summary>
        public EvaluationResult Resolve(PlayableScriptBaseInstruction instruction)
        {
            if (ShouldResolveVariables(instruction))
            {
                logger.Info("Start resolving instruction variables. Instruction - " + instruction);
                EvaluationResult evaluationResult = ResolveInstructionVariables(instruction);
                if (ShouldStopResolvingCaseOfError(evaluationResult))
                {
                    // On success the per-variable result is discarded; the caller sees only a
                    // failure or the default PASSED.
                    return evaluationResult;
                }

                logger.Info("Finished resolving instruction variables");
            }
            else
            {
                logger.Info("Instruction variable will not be resolved, probobly hidden instruction or with no variables. Instruction - " + instruction);
            }

            // Container recursion returns null unless an executable sub-instruction failed, and
            // null falls back to PASSED.
            return CalculateNoneExecutableSubInstructionsVariables(instruction) ?? CreateDefaultPassedEvaluationResult();
        }

        private EvaluationResult ResolveInstructionVariables(PlayableScriptBaseInstruction instruction)
        {
            // Stays null when the list is empty or every variable was already resolved.
            EvaluationResult result = null;
            foreach (PlayableScriptVariable variable in instruction.Variables)
            {
                // A variable counts as done only when it has the calculated flag and a non-empty
                // final value; a flagged variable with an empty final value is resolved again.
                if (variable.IsVariableCalculated && !string.IsNullOrEmpty(variable.FinalValue))
                {
                    HandleVariableAlreadyResolved(variable);
                }
                else
                {
                    result = ResolveVariable(variable, instruction);

                    if (ShouldStopResolvingCaseOfError(result))
                    {
                        return result;
                    }
                }
            }

            return result;
        }

        private void HandleVariableAlreadyResolved(PlayableScriptVariable variable)
        {
            logger.Info(String.Format(@"Variable '{0}' was already calculated and got the final value: '{1}'", variable.Name, variable.FinalValue));
        }

        private bool ShouldResolveVariables(PlayableScriptBaseInstruction instruction)
        {
            return instruction.Variables != null && !instruction.IsHidden;
        }

        private EvaluationResult CreateDefaultPassedEvaluationResult()
        {
            return new EvaluationResult(ExpressionResultStatus.PASSED);
        }

        private EvaluationResult ResolveVariable(PlayableScriptVariable variable, PlayableScriptBaseInstruction instruction)
        {
            logger.Info(String.Format(@"Start resolving variable: '{0}'", variable.Name));

            EvaluationResult result = null;

            // A fresh list is created for each variable, so date parameters collected for one
            // variable do not carry into the next; it has to exist before
            // ReplaceVariableParameters, which receives it.
            expressionsResolver.DateParameters = new List<string>();

            var output = playParameters.ReplaceVariableParameters(variable.Value, expressionsResolver.DateParameters, variable.IsExpression);

            // Item1 is the text with parameters substituted; Item2 gates the parameter bookkeeping
            // below.
            variable.CalculatedValue = output.Item1;

            // Runs after substitution, so the expression is evaluated on CalculatedValue rather
            // than on the raw Value.
            if (ShouldResolveExpression(variable))
            {
                result = ResolveVariableExpression(variable, instruction);
            }

            // When Item2 is true for a parameter variable, the variable is marked calculated and
            // its final value becomes the instruction's actual value.
            if (IsParameter(variable) && output.Item2)
            {
                variable.IsVariableCalculated = true;
                instruction.ActualValue = variable.FinalValue;
            }

            logger.Info(String.Format(@"Finish resolving variable: '{0}', got the final value: '{1}'", variable.Name, variable.FinalValue));

            return result;
        }

        private bool IsParameter(PlayableScriptVariable variable)
        {
            // Either the assign-to-parameter flag or parameter references inside the raw value
            // make the variable count as a parameter.
            return variable.IsAssignToParameter || playParameters.IsContainsParameters(variable.Value);
        }

        private EvaluationResult ResolveVariableExpression(PlayableScriptVariable variable,
                                                           PlayableScriptBaseInstruction instruction)
        {
            EvaluationResult evaluationResult;
            try
            {
                object result = expressionsResolver.Resolve(variable.CalculatedValue);
                string resultString = GetExpressionResultAsString(result, instruction);

                evaluationResult = new EvaluationResult(ExpressionResultStatus.PASSED, resultString);
                variable.IsVariableCalculated = true;
                variable.CalculatedValue = evaluationResult.Result;
                instruction.ActualValue = variable.FinalValue;
            }
            catch (Exception ex)
            {
                logger.ErrorException(ex.Message, ex);
                // Only an ArgumentException wrapped as the inner exception passes its message on
                // to the result; any other failure gives FAILED with no message.
                evaluationResult = ex.InnerException is ArgumentException
                    ? new EvaluationResult(ExpressionResultStatus.FAILED, ex.InnerException.Message) : new EvaluationResult(ExpressionResultStatus.FAILED);
                variable.IsVariableCalculated = false;
                // Clearing both fields makes a later pass treat the variable as unresolved and try
                // it again.
                variable.CalculatedValue = null;
            }

            return evaluationResult;
        }

        private string GetExpressionResultAsString(object result, PlayableScriptBaseInstruction instruction)
        {
            // Dates are formatted according to the instruction's plugin type, using the user's SAP
            // date format or the locale short date; every other result uses the object's own
            // ToString.
            if (result is DateTime)
            {
                var formatter = new PlayerDateFormatter() { Date = (DateTime)result, Instruction = instruction };
                return formatter.GetVariableFormattedDate();
            }

            return result.ToString();
        }

        private bool ShouldResolveExpression(PlayableScriptVariable variable)
        {
            // A variable that is already calculated or has an empty value is not evaluated again.
            return variable.IsExpression && !variable.IsVariableCalculated && !String.IsNullOrEmpty(variable.Value);
        }

        /// <summary>
        /// Resolves variables for none executable sub instructions
        /// </summary>
        /// <param name="parentInstruction">The instruction that has the sub instructions</param>
        private EvaluationResult CalculateNoneExecutableSubInstructionsVariables(PlayableScriptBaseInstruction parentInstruction)
        {
            if (!parentInstruction.IsContainer)
            {
                return null;
            }

            logger.Info("Start resolving none executable sub instruction variables for instruction - " + parentInstruction);
            foreach (PlayableScriptBaseInstruction subInstruction in parentInstruction.InstructionsSet)
            {
                EvaluationResult evaluationResult = Resolve(subInstruction);
                // A failing non-executable sub-instruction is ignored and the loop continues; only
                // an executable one stops the loop and passes its failure up. For example, if a
                // container's first sub-instruction fails and is not executable, the second is
                // still resolved.
                if (ShouldStopResolvingCaseOfError(evaluationResult) && subInstruction.IsExecutable)
                {
                    return evaluationResult;
                }
            }

            logger.Info("Finish resolving none executable sub instruction variables for instruction - " + parentInstruction);

            return null;
        }

        /// <summary>
        /// A null result, meaning nothing was evaluated, counts as no error.
        /// </summary>
        private bool ShouldStopResolvingCaseOfError(EvaluationResult evaluationResult)
        {
            if (evaluationResult != null && evaluationResult.Status == ExpressionResultStatus.FAILED)
            {
                logger.Warn("Error while trying to calculate expression");
                return true;
            }

            return false;
        }
    }
}
