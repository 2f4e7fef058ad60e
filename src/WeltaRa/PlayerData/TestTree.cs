using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A tree control: its focused, top, selected, expanded and collapsed nodes and selected
    /// columns.
    /// </summary>
    public class TestTree : TestComponent
    {
        private List<TestTreeNode> selectedNodes = new List<TestTreeNode>();
        private List<TestTreeNode> unselectedNodes = new List<TestTreeNode>();
        private List<TestTreeNode> expandedNodes = new List<TestTreeNode>();
        private List<TestTreeNode> collapsedNodes = new List<TestTreeNode>();
        private List<string> selectedColumns = new List<string>();
        private List<string> unselectedColumns = new List<string>();

        /// <summary>
        /// SAP's tree type (simple, list, column); -1 when not recorded.
        /// </summary>
        public int TreeType { get; set; }

        public TestTreeNode FocusedNode { get; set; }

        public TestTreeNode TopNode { get; set; }

        public TestTreeNode SelectedItemNode { get; set; }

        public string SelectedItemKey { get; set; }

        public List<TestTreeNode> SelectedNodes
        {
            get { return selectedNodes; }
        }

        public List<TestTreeNode> UnselectedNodes
        {
            get { return unselectedNodes; }
        }

        public List<TestTreeNode> ExpandedNodes
        {
            get { return expandedNodes; }
        }

        public List<TestTreeNode> CollapsedNodes
        {
            get { return collapsedNodes; }
        }

        public List<string> SelectedColumns
        {
            get { return selectedColumns; }
        }

        public List<string> UnselectedColumns
        {
            get { return unselectedColumns; }
        }
    }

    /// <summary>
    /// A node of a tree: its key, text, and its path (child positions) and parents from the
    /// root.
    /// </summary>
    public class TestTreeNode : TestComponent
    {
        private List<int> path = new List<int>();
        private List<string> parentKeys = new List<string>();
        private List<string> parentTexts = new List<string>();

        public string Key { get; set; }

        public string Text { get; set; }

        public List<int> Path
        {
            get { return path; }
        }

        public List<string> ParentKeys
        {
            get { return parentKeys; }
        }

        public List<string> ParentTexts
        {
            get { return parentTexts; }
        }
    }
}
