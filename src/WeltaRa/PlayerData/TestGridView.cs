using System;
using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// An ALV grid view of a screen: its cells, its selection and the focused row and cell.
    /// </summary>
    public class TestGridView : TestComponent
    {
        private List<TestGridViewCell> cells = new List<TestGridViewCell>();
        private Dictionary<long, TestGridViewRow> selectedRowsMap = new Dictionary<long, TestGridViewRow>();
        private List<string> selectedColumns = new List<string>();
        private TestGridViewFocusRow focusRow = new TestGridViewFocusRow();

        /// <summary>
        /// The selected rows as SAP writes them, e.g. "1,3-5".
        /// </summary>
        public string SelectedRowsIndex { get; set; }

        public bool IsSelectAllRows { get; set; }

        public bool IsUnSelectAllRows { get; set; }

        public List<string> SelectedColumns
        {
            get { return selectedColumns; }
        }

        public List<TestGridViewCell> Cells
        {
            get { return cells; }
        }

        /// <summary>
        /// The selected cells grouped in rows, by row index.
        /// </summary>
        public Dictionary<long, TestGridViewRow> SelectedRowsMap
        {
            get { return selectedRowsMap; }
        }

        public ICollection<TestGridViewRow> SelectedRows
        {
            get { return selectedRowsMap.Values; }
        }

        public TestGridViewFocusRow FocusRow
        {
            get { return focusRow; }
        }

        /// <summary>
        /// Adds the cell to the selected row of its row index, making the row if needed.
        /// </summary>
        public void addSelectedCell(TestGridViewCell cell)
        {
            TestGridViewRow row;
            if (!selectedRowsMap.TryGetValue(cell.RowIndex, out row))
            {
                row = new TestGridViewRow() { GridView = this, RowIndex = cell.RowIndex };
                selectedRowsMap.Add(cell.RowIndex, row);
            }
            row.addCell(cell);
        }

        /// <summary>
        /// Adds a cell of the focused row; the row itself is made with the first cell.
        /// </summary>
        public void addFocusRowCell(TestGridViewCell cell)
        {
            focusRow.FocusRowCells.Add(cell);
            if (focusRow.FocusRow == null)
            {
                focusRow.FocusRow = new TestGridViewRow() { GridView = this, RowIndex = cell.RowIndex };
            }
            focusRow.FocusRow.addCell(cell);
        }
    }

    /// <summary>
    /// The focused row of a grid view and the cell with the cursor in it.
    /// </summary>
    public class TestGridViewFocusRow
    {
        private List<TestGridViewCell> focusRowCells = new List<TestGridViewCell>();

        public List<TestGridViewCell> FocusRowCells
        {
            get { return focusRowCells; }
        }

        /// <summary>
        /// Null until a cell of the focused row is added.
        /// </summary>
        public TestGridViewRow FocusRow { get; set; }

        public TestGridViewCell FocusCell { get; set; }
    }

    /// <summary>
    /// A row of a grid view (by its row index) and its cells.
    /// </summary>
    public class TestGridViewRow
    {
        private List<TestGridViewCell> cells = new List<TestGridViewCell>();

        public TestGridView GridView { get; set; }

        public long RowIndex { get; set; }

        public void addCell(TestGridViewCell cell)
        {
            cells.Add(cell);
        }

        /// <summary>
        /// The first cell of the column, or null.
        /// </summary>
        public TestGridViewCell findCell(string columnName)
        {
            return cells.Find(cell => String.Equals(cell.ColumnName, columnName));
        }

        public List<TestGridViewCell> getAllCells()
        {
            return cells;
        }
    }

    /// <summary>
    /// A cell of a grid view, by row index (-1 when not recorded) and column.
    /// </summary>
    public class TestGridViewCell : TestComponent
    {
        public TestGridView GridView { get; set; }

        public long RowIndex { get; set; }

        public string ColumnName { get; set; }

        public string ColumnTitle { get; set; }
    }
}
