using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A table control of a screen with its selected and unselected rows and selected cells.
    /// </summary>
    public class TestStepTable : TestComponent
    {
        private List<int> selectedRowsIndex = new List<int>();
        private List<int> unSelectedRowsIndex = new List<int>();
        private List<TestTableCell> selectedCells = new List<TestTableCell>();

        public List<int> SelectedRowsIndex
        {
            get { return selectedRowsIndex; }
        }

        public List<int> UnSelectedRowsIndex
        {
            get { return unSelectedRowsIndex; }
        }

        public bool IsLoopTable { get; set; }

        public List<TestTableCell> SelectedCells
        {
            get { return selectedCells; }
        }

        public void addSelectedCell(TestTableCell cell)
        {
            selectedCells.Add(cell);
        }
    }

    /// <summary>
    /// A cell of a table control, by row index (-1 when not recorded) and column.
    /// </summary>
    public class TestTableCell : TestComponent
    {
        public TestStepTable Table { get; set; }

        public long RowIndex { get; set; }

        public string ColumnName { get; set; }

        public string ColumnTitle { get; set; }
    }
}
