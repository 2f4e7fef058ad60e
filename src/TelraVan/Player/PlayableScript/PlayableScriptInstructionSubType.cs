namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Represents the playable script instruction sub type.
    /// <remark>All instruction sub types are place here so if we would like to identify type of the instruction we can do it
    /// using this single Enum.</remark>
    /// </summary>
    public enum PlayableScriptInstructionSubType
    {
        /// <summary>
        /// Adding a member here gives it a new number, so any code that stores these values as
        /// numbers must stay in step.
        /// </summary>
        VALIDATION,

        OPERATION,

        INPUT,

        GET_VALUE,

        SYSTEM_MESSAGE,

        /// <summary>
        /// GRID_VIEW and TABLE_VIEW have separate column, row and cell subtypes.
        /// </summary>
        GRID_VIEW,

        TABLE_VIEW,

        TABLE_ROW,

        TABLE_CELL,

        TABLE_VALIDATION_CELL,

        TABLE_VALIDATION_ROW,

        TAB,

        EXPECTED_SCREEN,

        TREE,

        TREE_SELECTED_ITEM,

        TREE_NODE,

        TREE_COLUMN,

        /// <summary>
        /// Node actions for tree instructions; the column members after them apply to trees as
        /// well.
        /// </summary>
        SELECT_NODES,

        DESELECT_NODES,

        EXPAND_NODES,

        COLLAPSE_NODES,

        SELECT_COLUMNS,

        DESELECT_COLUMNS,

        SELECT_ROWS,

        DESELECT_ROWS,

        CONTEXT,

        OPERATION_CONTAINER,

        TOGGLE_BUTTON,

        SCREEN,

        /// <summary>
        /// Column selection for grid views, kept apart from SELECT_COLUMNS.
        /// </summary>
        GRID_SELECT_COLUMNS,

        GRID_DESELECT_COLUMNS,

        GRID_COLUMN,

        FRAME,

        /// <summary>
        /// The subtype to use when none applies.
        /// </summary>
        NONE,

        PROCESSING_ROW,

        PROCESSING_ROW_FIELD,

        FOCUS_CELL,

        /// <summary>
        /// Fills a parameter from an element's value.
        /// </summary>
        INIT_PARAM_FROM_ELEMENT,

        /// <summary>
        /// Validates against data taken from a capture.
        /// </summary>
        VALIDATE_FROM_CAPTURE
    }
}
