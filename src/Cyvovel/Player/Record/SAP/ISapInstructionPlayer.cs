using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Interface that exposes SAP instructon plawing methods. 
    /// </summary>
    public interface ISapInstructionPlayer
    {
        /// <summary>
        /// Plays one SAP instruction within the given step context and reports the outcome.
        /// </summary>
        InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext);

    }
}
