/*
 * Deselect-rows container holding the rows it covers as instruction objects.
 */
using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapDeselectRowsContainer : PlayableScriptSapSelectDeselectRowsContainer
    {
        public List<PlayableScriptBaseInstruction> SelectedRows { get; set; }

        public PlayableScriptSapDeselectRowsContainer()
        {
            // Starts SelectedRows empty, so callers can add without a null check.
            this.SelectedRows = new List<PlayableScriptBaseInstruction>();
        }
    }
}
