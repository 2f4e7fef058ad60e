/*
 * Grid data holder: correlation column, uid, loop flag, focused cells, grid GUI id and tech name,
 * and SAP type keys.
 */
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptSapTableData
    {
        public string CorrelationColumn { get; set; }
        public string Uid { get; set; }
        public bool IsLoopTable { get; set; }
        public List<PlayableScriptSapCell> FocusedCells { get; set; }
        public string GridGuiId { get; set; }
        public string GridTechName { get; set; }
        public List<int> SapTypes { get; set; }
    }
}
