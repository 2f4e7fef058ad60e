/*
 * As a capture subclass, it makes base IsAssignToParameter return true.
 */
using WeltaRa.Model;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebValidateAndCaptureParameterFromElementInstruction : PlayableScriptWebCaptureParameterFromElementInstruction
    {

    }
}
