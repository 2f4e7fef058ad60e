using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// What ended a step: a screen operation (ok code, field, menu, tab) or a GUI control
    /// operation.
    /// </summary>
    public abstract class TestStepAbstractOperation
    {
        public TestStep TestStep { get; set; }

        /// <summary>
        /// True when the operation starts a new transaction.
        /// </summary>
        public bool IsNewTransaction { get; set; }
    }

    /// <summary>
    /// A screen operation, sent with an ok code (function code).
    /// </summary>
    public class TestStepOperation : TestStepAbstractOperation
    {
        public string OkCode { get; set; }

        public bool ButtonIsTableFieldWithCursor { get; set; }
    }

    /// <summary>
    /// An operation on a field, e.g. a double click or F4 on it.
    /// </summary>
    public class TestStepFieldOperation : TestStepOperation
    {
        public TestStepField Field { get; set; }
    }

    /// <summary>
    /// A menu selection: the position, description and id of each item on the path.
    /// </summary>
    public class TestStepMenuOperation : TestStepOperation
    {
        private List<int> itemPositions = new List<int>();
        private List<string> itemDescriptions = new List<string>();
        private List<string> itemIds = new List<string>();

        public List<int> ItemPositions
        {
            get { return itemPositions; }
        }

        public List<string> ItemDescriptions
        {
            get { return itemDescriptions; }
        }

        public List<string> ItemIds
        {
            get { return itemIds; }
        }
    }

    /// <summary>
    /// Selecting a tab of a tab strip.
    /// </summary>
    public class SelectTabOperation : TestStepOperation
    {
        public string SelectedTabeName { get; set; }
    }

    /// <summary>
    /// Methods called on a GUI control (by its component id).
    /// </summary>
    public class TestStepGuiOperation : TestStepAbstractOperation
    {
        private List<TestStepGuiCommand> commands = new List<TestStepGuiCommand>();

        public string ComponentId { get; set; }

        public List<TestStepGuiCommand> Commands
        {
            get { return commands; }
        }
    }

    /// <summary>
    /// A GUI operation on a grid view cell (row index -1 when not recorded).
    /// </summary>
    public class TestStepGuiGridOperation : TestStepGuiOperation
    {
        public string ColName { get; set; }

        public long RowIndex { get; set; }
    }

    /// <summary>
    /// A GUI operation on a tree node.
    /// </summary>
    public class TestStepGuiTreeOperation : TestStepGuiOperation
    {
        public TestTreeNode Node { get; set; }

        public string TreeNodeItemKey { get; set; }
    }

    /// <summary>
    /// A GUI operation on a toolbar, possibly through its context menu.
    /// </summary>
    public class TestStepGuiToolbarOperation : TestStepGuiOperation
    {
        public string MenuItemPath { get; set; }
    }

    /// <summary>
    /// One method call of a GUI operation with its parameters as text.
    /// </summary>
    public class TestStepGuiCommand
    {
        private List<string> parameters = new List<string>();

        public string Method { get; set; }

        public List<string> Parameters
        {
            get { return parameters; }
        }
    }
}
