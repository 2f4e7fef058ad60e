/*
 * SAP toggle button instruction recording whether it is open.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapToggleButtonInstruction : PlayableScriptSapInstruction
    {
        public bool IsOpen { get; set; }
    }
}
