/*
 * Launches the program or document named by the Url parameter as a new process and reports Passed
 * once it has started, without waiting for it to exit or checking its outcome.
 */
using System.Diagnostics;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// Advanced command to with parameters that may comprise of other commands and run them
    /// </summary>
    public class RunScriptCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            if (commandParams is RunScriptCommandParams)
            {
                RunScriptCommandParams runScriptCommandParams = commandParams as RunScriptCommandParams;

                // CreateNoWindow false lets the launched program show a console window; exceptions
                // from Start are not caught and propagate to the caller.
                new Process
                {
                    StartInfo = { FileName = runScriptCommandParams.Url, CreateNoWindow = false }
                }.Start();

                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }

            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }
    }

    public class RunScriptCommandParams : CommandParams
    {
        public RunScriptCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters, 
            System.Collections.Generic.List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
        }

        /// <summary>
        /// Set by the base constructor from a STRING variable named Url.
        /// </summary>
        public string Url { get; set; }
    }
}
