/*
 * SAP operation instruction describing an action such as a key, button, context menu, tree node or
 * grid cell. It records the OK code, the field holding the cursor, the GUI component and its
 * commands, the item lists and table data. All members are plain properties with no logic.
 */
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptSapOperationInstruction : PlayableScriptSapInstruction
    {
        /// <summary>
        /// The whole operation
        /// </summary>
        public PlayableScriptOperationType OperationType { get; set; }
        /// <summary>
        /// Keyboard button
        /// </summary>
        public string SapOkCode { get; set; }
        public bool ButtonIsTableFieldWithCursor { get; set; }

        /// <summary>
        /// These three lists are set separately; the class does not tie their entries together by
        /// position.
        /// </summary>
        public List<string> ItemIds { get; set; }
        public List<string> ItemDescriptions { get; set; }
        public List<int> ItemPositions { get; set; }

        //new transaction data
        public string TabName { get; set; }
        public bool IsNewTransaction { get; set; }

        public PlayableScriptFieldDescriptor FieldWithCursor { get; set; }
        public string GuiComponentId { get; set; }

        public string GuiComponentType { get; set; }

        public string GuiComponentSubType { get; set; }

        public List<PlayableScriptGuiCommand> GuiCommands { get; set; }

        public string ContextMenuItemPath { get; set; }

        public string TreeNodeItemKey { get; set; }
        /// <summary>
        /// An int, so it reads 0 when never set.
        /// </summary>
        public int GridViewRowIndex { get; set; }
        public string GridViewColumnName { get; set; }

        /// <summary>
        /// Grid details such as GUI id, tech name, focused cells and SAP types, kept as a separate
        /// object.
        /// </summary>
        public PlayableScriptSapTableData TableData { get; set; }
    }
}
