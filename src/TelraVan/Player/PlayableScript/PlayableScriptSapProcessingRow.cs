/*
 * SAP row being processed, with its horizontal and vertical scroll positions.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapProcessingRow : PlayableScriptSapInstruction
    {
        public int HorizontalScrollPosition { get; set; }
        public int VerticalScrollPosition { get; set; }
    }
}
