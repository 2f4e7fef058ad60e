using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Interface that exposes SAP instruction set playing methods. 
    /// </summary>
    public interface ISapInstructionSetPlayer
    {

        /// <summary>
        /// The instruction passed here acts as a container, and its set is played within the step
        /// context.
        /// </summary>
        InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext);

    }
}
