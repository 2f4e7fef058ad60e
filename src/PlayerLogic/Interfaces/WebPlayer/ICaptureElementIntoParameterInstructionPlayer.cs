/*
 * Plays a capture-parameter-from-element instruction on an element the caller has already wrapped,
 * returning a WebInstructionPlayerResult.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface ICaptureElementIntoParameterInstructionPlayer
    {
        WebInstructionPlayerResult Play(PlayableScriptWebCaptureParameterFromElementInstruction webInstruction, IElementWrapper elementWrapper);
    }
}
