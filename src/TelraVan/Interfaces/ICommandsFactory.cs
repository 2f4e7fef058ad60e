/*
 * Declares the contract that runs one command instruction of a playable script, given play
 * parameters, its configuration and a cancellation token, and returns a plugin result
 * asynchronously.
 */
using TelraVan.Interfaces.Player;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using System.Threading;
using System.Threading.Tasks;

namespace TelraVan.Interfaces
{
    public interface ICommandsFactory
    {
        Task<InstructionExecutePluginResult> ExecuteCommand(IPlayParameters playParameters, PlayableScriptCommandInstruction instruction, InstructionConfiguration instructionCfg, CancellationToken token);
    }
}
