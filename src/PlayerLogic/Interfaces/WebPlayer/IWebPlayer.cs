/*
 * Runs a web instruction together with its hidden instructions, returning one
 * WebInstructionPlayerResult; playback can also be stopped.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IWebPlayer
    {
        WebInstructionPlayerResult ExecuteInstructionAndHiddenInstructions(PlayableScriptWebInstruction webInstruction);
        void Stop();
    }
}
