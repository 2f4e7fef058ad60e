/*
 * Collects the enums that classify playable script instructions. These are comparison and match
 * operators, and strategies for finding inputs, rows and tabs. They also include the instruction
 * type, subtype, operation and plugin kinds, variable value types, and the target program and
 * tool. SAP GUI table kinds, smart-cut text extraction options and step context complete the set.
 */
namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Operators that compare two values, ranging from equality and ordering to substring tests
    /// such as CONTAINS and STARTS_WITH.
    /// </summary>
    public enum ComparisonType
    {
        EQUAL,
        NOT_EQUAL,
        GREATER_THAN,
        LESS_THAN,
        GREATER_OR_EQUAL_THAN,
        LESS_OR_EQUAL_THAN,
        CONTAINS,
        STARTS_WITH,
        ENDS_WITH,
        NOT_CONTAINS,
    }
    public enum KeyColumnMode
    {
        ColumnNumber,
        ColumnTitle
    }
    /// <summary>
    /// Numbering starts at 1, so a field left at its default value of 0 matches no named member.
    /// </summary>
    public enum FindInputStrategy
    {
        Default = 1,
        CyvovelInputValue = 2
    }
    public enum FindRowStrategy
    {
        RowValues,
        IdColumn,
        RowNumber
    }

    /// <summary>
    /// Equals is 1 and the rest follow in order, so NotContains is 6 and zero names no member.
    /// </summary>
    public enum MatchOperator
    {
        Equals = 1,
        NotEquals,
        StartsWith,
        EndsWith,
        Contains,
        NotContains,
    }
    /// <summary>
    /// The explicit values 0 to 2 keep the numbers fixed, and 0, the default, is CyvovelLogic.
    /// </summary>
    public enum FindTabStrategyType
    {
        CyvovelLogic = 0,
        ByTitle = 1,
        ByIndex = 2
    }

    /// <summary>
    /// Values start at 0 and count up by position, so inserting a member mid-list shifts the number
    /// of every later member. This matters wherever these numbers are stored.
    /// </summary>
    public enum PlayableScriptInstructionSubType
    {
        SAPGUI_VALIDATION_SYSTEM_MESSAGE = 0,
        OPERATION,
        INPUT,
        GET_VALUE,
        SYSTEM_MESSAGE,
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
        GRID_SELECT_COLUMNS,
        GRID_DESELECT_COLUMNS,
        GRID_COLUMN,
        FRAME,
        NONE,
        PROCESSING_ROW,
        PROCESSING_ROW_FIELD,
        FOCUS_CELL,
        CAPTURE_ELEMENT,
        COOKIE,
        CAPTURE_TAB_TITLE,
        SAPGUI_CONNECTION,
        VALIDATE_SCREENSHOT,
        VALIDATE_DOM,
        EXTRACT_VALUE_SCREENSHOT,
        EXTRACT_VALUE_DOM,
        EXECUTE_SCREENSHOT,
        EXECUTE_DOM,
        COMPONENT,
        CLOSE_BROWSER,
        TAKE_SCREENSHOT,
        SEND_SPECIAL_KEYS,
        SEND_COMMAND_TO_SAP_GUI,
        CLOSE_TAB,
        VALIDATE_ELEMENT_ATTRIBUTE,
        EXECUTE_SELENIUM_CODE,
        EXECUTE_PLAYWRIGHT_CODE,
        SAPGUI_SWITCH_SESSION,
        SCROLL_TO_VALUE,
        VALIDATION,
        INIT_PARAM_FROM_ELEMENT,
        VALIDATE_FROM_CAPTURE,
    }

    /// <summary>
    /// MANUAL is 0 and each later member counts up by one, so COMMAND is 3 and COMPONENT is 13.
    /// </summary>
    public enum PlayableScriptInstructionType
    {
        MANUAL = 0,
        REMARK,
        DISPLAY_ONLY,
        COMMAND,
        WEB_INSTRUCTION,
        SAP_INSTRUCTION,
        UNIVERSAL_DOCUMENTER,
        PIC_STEP,
        SAP_CONTAINER,
        WEB_CONTAINER,
        RANDOM,
        NONE,
        PARAMETER,
        COMPONENT
    }

    public enum PlayableScriptOperationType
    {
        OTHER = 0,
        GUI,
        GRID_VIEW,
        TREE,
        TOOLBAR,
        MENU,
        TAB,
        INPUT,
    }

    /// <summary>
    /// NONE is 0, the default value, and DUMMY is the last member at 7.
    /// </summary>
    public enum PlayableScriptPluginType
    {
        NONE = 0,
        SAP,
        WEB,
        MANUAL,
        COMMAND,
        RANDOM,
        PARAMETER,
        DUMMY
    }

    /// <summary>
    /// STRING is 0, so an uninitialized value reads as STRING rather than UNKNOWN.
    /// </summary>
    public enum PlayableScriptVariableType
    {
        STRING = 0,
        ICON,
        INT,
        BOOLEAN,
        DATE,
        UNKNOWN,
    }

    public enum ProgramType
    {
        SAPGUI,
        WEB,
    }

    /// <summary>
    /// Table is 0 and so is the default; None sits in the middle at 3.
    /// </summary>
    public enum SapGuiTableType
    {
        Table,
        Grid,
        SimpleContainerOfLabel, // AL11
        None,
        SimpleContainer,    // field bound
        TableWithoutContainer,
        ApoGrid
    }

    /// <summary>
    /// Ways to cut a value out of text: AI snipping, the first number, the word at a position, the
    /// word before or after something, or a regular expression.
    /// </summary>
    public enum SmartCutOptionType
    {
        SNIPPING_WITH_AI,
        GET_FIRST_NUMBER,
        GET_WORD_AT_INDEX,
        GET_WORD_BEFORE_AFTER,
        REGEX
    }

    public enum StepContextType
    {
        SAP,
        NONE
    }

    public enum ToolType
    {
        Browser,
        SAPGUI
    }
}
