/*
 * SAP instruction that lists the table cells holding focus.
 */
using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapFocusCellInstruction : PlayableScriptSapInstruction
    {
        public List<PlayableScriptSapCell> FocusedCells { get; set; }
    }
}
