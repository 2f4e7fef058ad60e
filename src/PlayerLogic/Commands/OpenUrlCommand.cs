/*
 * Opens a URL taken from the command's parameters by handing it to Process.Start, then reports
 * Passed without waiting; other parameter types yield RunFailed.
 */
using System.Diagnostics;
using WeltaRa.Data.Enums;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Commands
{
    public class OpenUrlCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            if (commandParams is OpenUrlCommandParams)
            {
                OpenUrlCommandParams ouc = (OpenUrlCommandParams)commandParams;

                // Exceptions thrown by Process.Start are not caught here and propagate to the
                // caller.
                Process.Start(ouc.URL);
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }

            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }
    }

    public class OpenUrlCommandParams : CommandParams
    {
        /// <summary>
        /// Filled by the base constructor from a STRING variable named URL.
        /// </summary>
        public string URL { get; set; }

        public OpenUrlCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters, 
            System.Collections.Generic.List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
        }
    }
}
