/*
 * SAP tab instruction identified by its tab label.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapTab : PlayableScriptSapInstruction
    {
        public string TabLabel { get; set; }
    }
}
