/*
 * Command that hands a skip decision to its result. With the right parameter type it reports
 * Passed regardless of Condition and carries the parsed Condition in a dedicated result type,
 * leaving the skipping itself to whoever reads that result.
 */
using WeltaRa.Data.Enums;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// skip the following instruction in the script
    /// </summary>
    class SkipNextInstructionCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            SkipNextInstructionParams skipNextInstructionParams = commandParams as SkipNextInstructionParams;
            if (skipNextInstructionParams != null)
            {
                return new InstructionExecuteSkipNextInstructionCommandPluginResult(InstructionRunStatus.Passed, skipNextInstructionParams.Condition);
            }
            
            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }
    }

    class SkipNextInstructionParams : CommandParams
    {
        public SkipNextInstructionParams(TelraVan.Interfaces.Player.IPlayParameters playParameters, System.Collections.Generic.IEnumerable<PlayableScriptVariable> variables) : base(playParameters, variables)
        {
        }

        /// <summary>
        /// Filled from a BOOLEAN variable named Condition; bool.TryParse accepts true or false in
        /// any letter case, and anything else throws in the base constructor.
        /// </summary>
        public bool Condition { get; set; }
    }
}
