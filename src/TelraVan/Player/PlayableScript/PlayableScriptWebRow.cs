/*
 * Web row instruction holding a line number, with no zero-based helper.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebRow : PlayableScriptWebInstruction
    {

        public int LineNumber { get; set; }
    }
}
