/*
 * Shows nothing itself. It returns a PopUp-status result carrying the popup type, message and
 * parameter name for the result's reader to act on, or RunFailed with a localized message when the
 * parameters are the wrong type.
 */
using EvleVio.Localization;
using TelraVan.Player;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// Executes popup
    /// </summary>
    public class PopupCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            if (commandParams is PopupCommandParams)
            {
                PopupCommandParams popupCommandParams = commandParams as PopupCommandParams;
                return new InstructionExecutePopupCommandPluginResult(InstructionRunStatus.PopUp, popupCommandParams.Type, popupCommandParams.Message, popupCommandParams.ParameterName);
            }
            
            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed, CyvovelStrings.InvalidPopupCommandsParams);
        }
    }
}
