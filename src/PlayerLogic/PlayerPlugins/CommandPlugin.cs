/*
 * Runs command instructions. Execute casts the instruction to a command instruction and passes it
 * to CommandsFactory, together with the play parameters given to the constructor. It returns the
 * factory's result unchanged. Every lifecycle hook is empty, and the plugin keeps no state between
 * calls.
 */
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using NLog;
using WeltaRa.Utils;
using PlayerLogic.Commands;
using TelraVan.Player.PlayableScript;
using TelraVan.Interfaces.Player;
using TelraVan.WebRecorder;

namespace PlayerLogic.PlayerPlugins
{
    public class CommandPlugin : ICommandPlugin
    {
        /// <summary>
        /// Only passed on to the command being executed; this class never reads it.
        /// </summary>
        private readonly IPlayParameters playParameters;

        public CommandPlugin(IPlayParameters playParameters)
        {
            this.playParameters = playParameters;
        }

        public void PreScript()
        {
        }

        public void PreResumeScript()
        {
        }

        public void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
        }

        public void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            // Not needed
        }

        public InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            // A direct cast, so any instruction that is not a PlayableScriptCommandInstruction
            // throws InvalidCastException here. In the document's PluginTypeCalculator table, only
            // that type is mapped to COMMAND.
            PlayableScriptCommandInstruction playableScriptCommandInstruction = (PlayableScriptCommandInstruction)instruction;

            return CommandsFactory.ExecuteCommand(playParameters, playableScriptCommandInstruction);
            
        }

        public void PostScript()
        {
            // Not needed
        }
        public void BringToFront()
        {
        }
        public void PreActivity(PlayableScriptStep step)
        {
        }

        public void PreExpected(PlayableScriptStep step)
        {
        }

        public void PostStep(PlayableScriptStep step)
        {
        }
    }
}
