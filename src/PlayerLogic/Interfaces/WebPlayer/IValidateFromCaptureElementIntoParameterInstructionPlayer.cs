/*
 * Plays a validate-and-capture-parameter-from-element instruction on an element the caller
 * supplies, returning a WebInstructionPlayerResult.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IValidateFromCaptureElementIntoParameterInstructionPlayer
    {
        WebInstructionPlayerResult Play(PlayableScriptWebValidateAndCaptureParameterFromElementInstruction webInstruction, IElementWrapper elementWrapper);
    }
}
