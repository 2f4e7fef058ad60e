/*
 * SAP tree instruction with a tree type number plus focused and top nodes.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapTree : PlayableScriptSapInstruction
    {
        public int TreeType { get; set; }

        public PlayableScriptSapTreeNode FocusedNode { get; set; }
        public PlayableScriptSapTreeNode TopNode { get; set; }
    }
}
