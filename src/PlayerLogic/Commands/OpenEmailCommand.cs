/*
 * Email command and its parameters. Execute returns Passed whenever it receives
 * OpenEmailCommandParams and RunFailed for any other parameter type; it reads neither property.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    public class OpenEmailCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            OpenEmailCommandParams email = commandParams as OpenEmailCommandParams;
            if (email != null)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }
            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }
    }

    public class OpenEmailCommandParams : CommandParams
    {
        public OpenEmailCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters, 
            System.Collections.Generic.List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
        }

        /// <summary>
        /// MailTo and Subject are set by the base constructor from STRING variables with these
        /// exact names, and stay null when absent.
        /// </summary>
        public string MailTo { get; set; }
        public string Subject { get; set; }
    }
}
