/*
 * SAP table cell instruction giving row, column name and title, value and a correlated-row flag.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapCell : PlayableScriptSapInstruction
    {

        /// <summary>
        /// Row counts from 1, so Row 1 gives 0; an unset Row of 0 gives -1.
        /// </summary>
        public int ZeroBasedRowNum { get { return this.Row - 1; } }

        /// <summary>
        /// Starts from 1
        /// </summary>
        public int Row { get; set; }

        public string ColName { get; set; }
        public string ColTitle { get; set; }

        public string Value { get; set; }

        public bool CorrelatedRow { get; set; }
    }
}
