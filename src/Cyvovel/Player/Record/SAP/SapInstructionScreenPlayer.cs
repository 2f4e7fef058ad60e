/*
 * Checks that the SAP screen currently shown matches the screen recorded for a step.
 * PlayInstruction uses the step's expected-phase flag to decide whether to check at all. The same
 * flag selects which recorded data to compare: the activity screen or the expected screen from the
 * step context. ValidateScreen then compares the recorded program name and screen number with what
 * the connector reports.
 */
using NLog;
using EvleVio.Localization;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using System;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionScreenPlayer : ISapInstructionScreenPlayer
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private ISapGuiComConnectorService sapGuiComConnectorService;

        public SapInstructionScreenPlayer(ISapGuiComConnectorService sapGuiComConnectorService)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
        }

        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext)
        {
            var screenInstruction = sapInstruction as PlayableScriptSapScreenInstruction;

            // The step index is logged one-based and the instruction index as stored.
            logger.Info(string.Format("Starting to verify scrren for step {0} instruction {1}",
                         screenInstruction.ParentStep.Index + 1, screenInstruction.Index));

            bool isExpected = screenInstruction.ParentStep.IsStartedExecutingExpected;
            // A skipped check counts as Passed. In the expected phase it is skipped when the
            // step's expected result is a message screen; otherwise it is skipped when
            // ActivityValidateFirstInstructionIsNotGuiOperation returns false.
            if (!ToValidateScreen(isExpected, screenInstruction))
            {
                return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Passed);
            }

            var currentScreenData = !isExpected ? stepContext.ActivityScreenData : stepContext.ExpectedScreenData;

            return ValidateScreen(currentScreenData);
        }

        private bool ToValidateScreen(bool isExpected, PlayableScriptSapScreenInstruction screenInstruction)
        {
            return isExpected ? !SapInstructionValidationManager.ExpectedValidateIsMessageScreen(screenInstruction.ParentStep)
                              : SapInstructionValidationManager.ActivityValidateFirstInstructionIsNotGuiOperation(screenInstruction);
        }

        private InstructionExecutePluginResult ValidateScreen(PlayableScriptScreenData screenData)
        {
            string failureReason = null;
           
            // Missing screen data or an empty program name fails without querying the connector.
            if ((screenData == null) || (string.IsNullOrEmpty(screenData.ProgramName)))
            {
                failureReason = CyvovelStrings.CannotValidateScreenProgramNameIsEmpty;
                return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Failed, failureReason);
            }

            var actualProgramName = sapGuiComConnectorService.GetProgramName();
            var actualScreenNumber = sapGuiComConnectorService.GetScreenNumber();

            // Program names match case-insensitively under the current culture.
            if (string.Equals(screenData.ProgramName, actualProgramName, StringComparison.CurrentCultureIgnoreCase) == false)
            {
                failureReason = string.Format(CyvovelStrings.TheActualSAPScreenDoesntMatchTheExpected, screenData.ProgramName);
                return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Failed, failureReason);
            }

            // A recorded screen number of 0 skips the number check, so only the program name must
            // match; a number mismatch reports the screen description rather than the program
            // name.
            if ((screenData.ScreenNumber != 0) && screenData.ScreenNumber != actualScreenNumber)
            {
                failureReason = string.Format(CyvovelStrings.TheActualSAPScreenDoesntMatchTheExpected, screenData.ScreenDescription);
                return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Failed, failureReason);
            }

            return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Passed, null);
        }
    }
}
