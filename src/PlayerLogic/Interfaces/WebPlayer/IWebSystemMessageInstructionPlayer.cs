/*
 * Plays a web system-message instruction through a supplied automation integrator, returning a
 * WebInstructionPlayerResult.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IWebSystemMessageInstructionPlayer
    {
        WebInstructionPlayerResult Play(PlayableScriptWebSystemMessageInstruction webInstruction, IWebAutomationIntegrator webAutomationIntegrator);
    }
}
