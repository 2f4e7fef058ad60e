/*
 * SAP tree node with key, text, index path, and the keys and texts of its parents.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptSapTreeNode : PlayableScriptSapInstruction
    {
        public string Key { get; set; }
        public string Text { get; set; }

        public List<int> Path { get; set; }

        public List<string> ParentKeys { get; set; }
        public List<string> ParentTexts { get; set; }
    }
}
