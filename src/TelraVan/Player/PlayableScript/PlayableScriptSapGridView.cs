/*
 * Extends the SAP table with selected column names, focused cells, the cursor cell and select-all
 * flags.
 */
using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// GridView to ALV Grid, G/L items
    /// </summary>
    [Serializable]
    public class PlayableScriptSapGridView : PlayableScriptSapTable
    {
        public List<string> SelectedColumns { get; set; }
        public List<PlayableScriptSapCell> FocusedCells { get; set; }
        public PlayableScriptSapCell CellWithCursor { get; set; }
        public bool SelectAll { get; set; }
        public bool UnselectAll { get; set; }

        /// <summary>
        /// The base table constructor runs first and fills its row and cell lists; this one adds
        /// empty SelectedColumns and FocusedCells, while CellWithCursor stays null until set.
        /// </summary>
        public PlayableScriptSapGridView()
        {
            this.SelectedColumns = new List<string>();
            this.FocusedCells = new List<PlayableScriptSapCell>();
        }
    }
}
