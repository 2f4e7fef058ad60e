/*
 * Turns web-instruction failures into messages for the user and logs a warning for each one. An
 * element that could not be found always gets the localized not-found text. An uncaught exception
 * gets the general error text, or an empty string when the instruction is hidden.
 */
using System;
using NLog;
using TelraVan.Player.PlayableScript;
using EvleVio.Localization;

namespace PlayerLogic.WebPlayer
{
    public class WebInstructionErrorHandler
    {
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public string GetElementNotFoundMessage(PlayableScriptWebInstruction instruction)
        {
            logger.Warn(string.Format("Element could not be found, Evidence: {0}, action order in step: {1}",
                                      instruction.DisplayText, instruction.InstructionIndex));
            return CyvovelStrings.WebPlayerElementNotFoundErrorMessage;
        }

        public string GetUncaughtExceptionMessage(PlayableScriptWebInstruction instruction, Exception e)
        {
            logger.WarnException(string.Format("Uncaught Web Player exception occured in instruction {0} on step {1}",
                                                instruction.Index, instruction.ParentStep.Index), e);
            return GetGeneralErrorMessage(instruction);
        }

        private string GetGeneralErrorMessage(PlayableScriptWebInstruction instruction)
        {
            // Hidden instructions get an empty message, so a failure they cause shows no general
            // error text to the user.
            return instruction.IsHidden ? string.Empty : CyvovelStrings.WebPlayerGeneralErrorMessage;
        }
    }
}
