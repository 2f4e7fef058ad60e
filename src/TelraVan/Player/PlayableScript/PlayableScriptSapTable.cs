using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapTable : PlayableScriptSapInstruction
    {
        /// <summary>
        /// correlation column - if exists
        /// </summary>
        public string CorrelationColumn { get; set; }

        /// <summary>
        /// Row numbers. The base uses 0 or 1 here, as set by the recorder.
        /// </summary>
        public List<int> SelectedRows { get; set; }
        public List<int> UnSelectedRows { get; set; }

        /// <summary>
        /// A loop table set an edited value to all rows in a specific column
        /// </summary>
        public bool IsLoopTable { get; set; }

        public List<PlayableScriptSapCell> SelectedCells { get; set; }

        /// <summary>
        /// All lists start empty, so adding to them needs no null check.
        /// </summary>
        public PlayableScriptSapTable()
        {
            this.SelectedRows = new List<int>();
            this.UnSelectedRows = new List<int>();

            this.SelectedCells = new List<PlayableScriptSapCell>();
        }
    }
}
