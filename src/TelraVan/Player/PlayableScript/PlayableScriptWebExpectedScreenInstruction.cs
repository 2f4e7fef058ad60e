/*
 * Web expected-screen instruction type with no extra members.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebExpectedScreenInstruction : PlayableScriptWebInstruction
    {

    }
}
