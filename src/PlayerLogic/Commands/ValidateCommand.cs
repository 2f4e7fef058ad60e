/*
 * Assertion command: it passes when its Expression parameter is true, and returns RunFailed
 * without a message when it is false or the parameters are of another type.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    public class ValidateCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            if (commandParams is ValidateCommandParams)
            {
                ValidateCommandParams vcp = (ValidateCommandParams) commandParams;

                if (!vcp.Expression)
                {
                    return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
                }
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }

            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }
    }

    public class ValidateCommandParams : CommandParams
    {
        public ValidateCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters, 
            System.Collections.Generic.List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
        }

        /// <summary>
        /// Filled from a BOOLEAN variable named Expression; a final value such as "false" fails the
        /// step, while text that is not a boolean throws in the base constructor instead.
        /// </summary>
        public bool Expression { get; set; }
    }
}
