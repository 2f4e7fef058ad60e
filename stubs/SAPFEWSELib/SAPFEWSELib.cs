// Stand-in for SAPFEWSELib, the SAP GUI Scripting API of SAP GUI for Windows (the COM interop of
// sapfewse.ocx; a host program, not served by any registry). Plain classes with the types and
// members that the SapGuiConnector calls: they hold the values a caller sets, so that a session tree
// (application, connections, sessions, windows, controls) can be built in memory, and they record
// the actions called on them. They have no SAP behaviour of their own. Lookups (FindById,
// FindAllByName...) only search the children the caller added; events fire only when the caller
// raises them (Raise... methods). The ISapControlTarget/ISapSessionTarget interfaces and the session
// event delegates are also in src/SapGuiConnector/SapGuiConnector.cs as embedded interop copies, out of this build
// (#if SAPFEWSELIB_INTEROP); they are declared here so the stand-in's classes can implement them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SAPFEWSELib
{
    /// <summary>
    /// The members of a visual control that the connector reaches through this interface
    /// (highlighting through Visualize).
    /// </summary>
    public interface ISapControlTarget
    {
        string Name { get; }
        string Type { get; }
        int TypeAsNumber { get; }
        string Id { get; }
        GuiComponent Parent { get; }
        string Text { get; set; }
        int Left { get; }
        int Top { get; }
        int Width { get; }
        int Height { get; }
        int ScreenLeft { get; }
        int ScreenTop { get; }
        bool Changeable { get; }
        GuiComponent ParentFrame { get; }
        void SetFocus();
        bool Visualize(bool On, object InnerObject);
    }

    public interface ISapSessionTarget
    {
        string Id { get; }
        GuiComponent Parent { get; }
        GuiFrameWindow ActiveWindow { get; }
        GuiSessionInfo Info { get; }
        bool Record { get; set; }
        int TestToolMode { get; set; }
        GuiComponent FindById(string Id, object Raise);
        void SendCommand(string Command);
        void CreateSession();
        void StartTransaction(string Transaction);
        void EndTransaction();
        string GetVKeyDescription(int VKey);
        GuiCollection FindByPosition(int x, int y, object Raise);
    }

    public interface ISapWindowTarget
    {
        GuiComponent FindById(string Id, object Raise);
        string HardCopy(string Filename, object ImageType, object XPos, object YPos, object Width, object Height);
        object HardCopyToMemory(object ImageType);
    }

    public delegate void ISapSessionEvents_ChangeEventHandler(GuiSession Session, GuiComponent Component, object CommandArray);
    public delegate void ISapSessionEvents_ContextMenuEventHandler(GuiSession Session, GuiVComponent Component);
    public delegate void ISapSessionEvents_EndRequestEventHandler(GuiSession Session);
    public delegate void ISapSessionEvents_FocusChangedEventHandler(GuiSession Session, GuiVComponent NewFocusedControl);
    public delegate void ISapSessionEvents_StartRequestEventHandler(GuiSession Session);
    public delegate void GuiApplicationEvents_CreateSessionEventHandler(GuiSession Session);
    public delegate void GuiApplicationEvents_DestroySessionEventHandler(GuiSession Session);

    /// <summary>
    /// A collection of plain values (strings, keys, column names); Item returns the value.
    /// </summary>
    public class GuiCollection : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public GuiCollection(params object[] values) { items.AddRange(values); }
        public void Add(object value) { items.Add(value); }
        public int Count { get { return items.Count; } }
        public int Length { get { return items.Count; } }
        public object Item(object index) { return items[Convert.ToInt32(index)]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class GuiComponentCollection : IEnumerable
    {
        private readonly List<GuiComponent> items = new List<GuiComponent>();

        public void Add(GuiComponent component) { items.Add(component); }
        public void Remove(GuiComponent component) { items.Remove(component); }
        public int Count { get { return items.Count; } }
        public int Length { get { return items.Count; } }
        public GuiComponent Item(object index) { return items[Convert.ToInt32(index)]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class GuiComponent
    {
        private string type;

        public string Id { get; set; }
        public string Name { get; set; } = "";
        public int TypeAsNumber { get; set; }
        public GuiComponent Parent { get; set; }
        /// <summary>The class name unless the caller sets another.</summary>
        public string Type { get { return type ?? GetType().Name; } set { type = value; } }
        /// <summary>Children added with Add; FindById and FindAllByName search only these.</summary>
        public GuiComponentCollection Children { get; } = new GuiComponentCollection();
        /// <summary>The actions called on this component, e.g. "Press" or "ExpandNode(key)".</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>Adds a child and makes this component its parent.</summary>
        public T Add<T>(T child) where T : GuiComponent
        {
            child.Parent = this;
            Children.Add(child);
            return child;
        }

        /// <summary>
        /// An id starting with "/" is absolute, any other is relative to this component's id. When
        /// nothing has the id, Raise false gives null and anything else throws, like SAP GUI.
        /// </summary>
        public GuiComponent FindById(string Id, object Raise = null)
        {
            string fullId = Id.StartsWith("/") ? Id : this.Id + "/" + Id;
            GuiComponent found = Descendants().FirstOrDefault(c => c.Id == fullId);
            if (found == null && !(Raise is bool && !(bool)Raise))
            {
                throw new COMException("The control could not be found by id: " + fullId);
            }
            return found;
        }

        /// <summary>Type "GuiComponent" matches every type.</summary>
        public GuiComponentCollection FindAllByName(string Name, string Type)
        {
            return Collect(c => c.Name == Name && (Type == "GuiComponent" || c.Type == Type));
        }

        /// <summary>Type numbers up to 2 (GuiComponent, GuiVComponent, GuiVContainer) match every type.</summary>
        public GuiComponentCollection FindAllByNameEx(string Name, int Type)
        {
            return Collect(c => c.Name == Name && (Type <= 2 || c.TypeAsNumber == Type));
        }

        public GuiComponent FindByName(string Name, string Type)
        {
            GuiComponentCollection found = FindAllByName(Name, Type);
            if (found.Count == 0)
            {
                throw new COMException("The control could not be found by name: " + Name);
            }
            return found.Item(0);
        }

        private GuiComponentCollection Collect(Func<GuiComponent, bool> match)
        {
            GuiComponentCollection found = new GuiComponentCollection();
            foreach (GuiComponent c in Descendants().Where(match))
            {
                found.Add(c);
            }
            return found;
        }

        private IEnumerable<GuiComponent> Descendants()
        {
            foreach (GuiComponent child in Children)
            {
                yield return child;
                foreach (GuiComponent grandChild in child.Descendants())
                {
                    yield return grandChild;
                }
            }
        }
    }

    public class GuiContainer : GuiComponent
    {
    }

    public class GuiVComponent : GuiComponent, ISapControlTarget
    {
        public virtual string Text { get; set; }
        public string Tooltip { get; set; }
        public bool Changeable { get; set; } = true;
        public int Left { get; set; }
        public int Top { get; set; }
        public int ScreenLeft { get; set; }
        public int ScreenTop { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public GuiComponent ParentFrame { get; set; }

        public void SetFocus() { Calls.Add("SetFocus"); }

        public bool Visualize(bool On, object InnerObject = null)
        {
            Calls.Add("Visualize(" + On + ")");
            return true;
        }
    }

    public class GuiVContainer : GuiVComponent
    {
    }

    public class GuiApplication : GuiContainer
    {
        public event GuiApplicationEvents_CreateSessionEventHandler CreateSession;
        public event GuiApplicationEvents_DestroySessionEventHandler DestroySession;

        public GuiComponentCollection Connections { get { return Children; } }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int Patchlevel { get; set; }

        public void RaiseCreateSession(GuiSession session) { CreateSession?.Invoke(session); }
        public void RaiseDestroySession(GuiSession session) { DestroySession?.Invoke(session); }
    }

    public class GuiConnection : GuiContainer
    {
        public GuiComponentCollection Sessions { get { return Children; } }

        public void CloseSession(string Id)
        {
            Calls.Add("CloseSession(" + Id + ")");
            Children.Remove(Sessions.Cast<GuiComponent>().FirstOrDefault(s => s.Id == Id));
        }
    }

    public class GuiSessionInfo
    {
        public string User { get; set; }
        public string Client { get; set; }
        public string SystemName { get; set; }
        public int SystemNumber { get; set; }
        public string ApplicationServer { get; set; }
        public string Language { get; set; }
        public string Program { get; set; }
        public int ScreenNumber { get; set; }
        public string Transaction { get; set; }
        public int SessionNumber { get; set; }
        public int ResponseTime { get; set; }
        public bool IsLowSpeedConnection { get; set; }
    }

    public class GuiSession : GuiContainer, ISapSessionTarget
    {
        public event ISapSessionEvents_StartRequestEventHandler StartRequest;
        public event ISapSessionEvents_EndRequestEventHandler EndRequest;
        public event ISapSessionEvents_ChangeEventHandler Change;
        public event ISapSessionEvents_ContextMenuEventHandler ContextMenu;
        public event ISapSessionEvents_FocusChangedEventHandler FocusChanged;

        public GuiSessionInfo Info { get; set; } = new GuiSessionInfo();
        public GuiFrameWindow ActiveWindow { get; set; }
        public bool Record { get; set; }
        public int TestToolMode { get; set; }
        public Dictionary<int, string> VKeyDescriptions { get; } = new Dictionary<int, string>();

        public void SendCommand(string Command) { Calls.Add("SendCommand(" + Command + ")"); }
        public void CreateSession() { Calls.Add("CreateSession"); }
        public void StartTransaction(string Transaction) { Calls.Add("StartTransaction(" + Transaction + ")"); }
        public void EndTransaction() { Calls.Add("EndTransaction"); }

        public string GetVKeyDescription(int VKey)
        {
            string description;
            return VKeyDescriptions.TryGetValue(VKey, out description) ? description : "";
        }

        /// <summary>The stand-in keeps no screen layout: nothing is found by position.</summary>
        public GuiCollection FindByPosition(int x, int y, object Raise = null) { return null; }

        public void RaiseStartRequest() { StartRequest?.Invoke(this); }
        public void RaiseEndRequest() { EndRequest?.Invoke(this); }
        public void RaiseChange(GuiComponent component, object commandArray) { Change?.Invoke(this, component, commandArray); }
        public void RaiseContextMenu(GuiVComponent component) { ContextMenu?.Invoke(this, component); }
        public void RaiseFocusChanged(GuiVComponent component) { FocusChanged?.Invoke(this, component); }
    }

    public class GuiFrameWindow : GuiVContainer, ISapWindowTarget
    {
        public int Handle { get; set; }
        public bool Iconic { get; set; }
        /// <summary>What HardCopyToMemory returns.</summary>
        public byte[] HardCopyImage { get; set; }

        public void SendVKey(int VKey) { Calls.Add("SendVKey(" + VKey + ")"); }
        public void Restore() { Calls.Add("Restore"); }

        public string HardCopy(string Filename, object ImageType = null, object XPos = null, object YPos = null, object Width = null, object Height = null)
        {
            Calls.Add("HardCopy(" + Filename + ")");
            return Filename;
        }

        public object HardCopyToMemory(object ImageType = null) { return HardCopyImage; }
    }

    public class GuiMainWindow : GuiFrameWindow
    {
    }

    public class GuiModalWindow : GuiFrameWindow
    {
    }

    public class GuiScrollbar
    {
        public int Position { get; set; }
        public int Minimum { get; set; }
    }

    public class GuiUserArea : GuiVContainer
    {
        public GuiScrollbar HorizontalScrollbar { get; set; } = new GuiScrollbar();
        public GuiScrollbar VerticalScrollbar { get; set; } = new GuiScrollbar();
    }

    public class GuiStatusbar : GuiVComponent
    {
        public string MessageType { get; set; }
        public string MessageId { get; set; }
        public string MessageNumber { get; set; }
        public bool MessageAsPopup { get; set; }
        /// <summary>The message parameters; indexes past the end read as "".</summary>
        public List<string> MessageParameters { get; } = new List<string>();

        public string this[int index] { get { return index < MessageParameters.Count ? MessageParameters[index] : ""; } }

        public void DoubleClick() { Calls.Add("DoubleClick"); }
    }

    public class GuiTextField : GuiVComponent
    {
    }

    public class GuiCTextField : GuiTextField
    {
    }

    public class GuiOkCodeField : GuiVComponent
    {
    }

    public class GuiLabel : GuiVComponent
    {
    }

    public class GuiButton : GuiVComponent
    {
        public void Press() { Calls.Add("Press"); }
    }

    public class GuiCheckBox : GuiVComponent
    {
        public bool Selected { get; set; }
    }

    public class GuiRadioButton : GuiVComponent
    {
        public bool Selected { get; set; }
    }

    public class GuiComboBox : GuiVComponent
    {
        public string Key { get; set; }
    }

    public class GuiTabStrip : GuiVContainer
    {
        public GuiTab SelectedTab { get; set; }
    }

    public class GuiTab : GuiVContainer
    {
        /// <summary>Records the call and becomes the selected tab of its tab strip.</summary>
        public void Select()
        {
            Calls.Add("Select");
            if (Parent is GuiTabStrip)
            {
                ((GuiTabStrip)Parent).SelectedTab = this;
            }
        }
    }

    public class GuiMenubar : GuiVContainer
    {
    }

    public class GuiMenu : GuiVContainer
    {
        public void Select() { Calls.Add("Select"); }
    }

    public class GuiContextMenu : GuiVContainer
    {
    }

    public class GuiDialogShell : GuiVContainer
    {
        public void Close() { Calls.Add("Close"); }
    }

    public class GuiTableRow : GuiComponent
    {
        public bool Selectable { get; set; } = true;
        public bool Selected { get; set; }
        public int Count { get { return Children.Count; } }
        public int Length { get { return Children.Count; } }
        public GuiComponent Item(object index) { return Children.Item(index); }
    }

    public class GuiTableControl : GuiVContainer
    {
        public int CurrentCol { get; set; } = -1;
        public int CurrentRow { get; set; } = -1;
        public int RowCount { get; set; }
        public int VisibleRowCount { get; set; }
        public GuiScrollbar VerticalScrollbar { get; set; } = new GuiScrollbar();
        /// <summary>The rows by absolute index.</summary>
        public List<GuiTableRow> Rows { get; } = new List<GuiTableRow>();

        /// <summary>
        /// Adds a row holding the given cells; the cells also become children of the table, as
        /// the visible cells of a table control are.
        /// </summary>
        public GuiTableRow AddRow(params GuiComponent[] cells)
        {
            GuiTableRow row = new GuiTableRow { Parent = this };
            foreach (GuiComponent cell in cells)
            {
                row.Children.Add(cell);
                Add(cell);
            }
            Rows.Add(row);
            RowCount = Math.Max(RowCount, Rows.Count);
            return row;
        }

        public GuiTableRow GetAbsoluteRow(int Row) { return Row < Rows.Count ? Rows[Row] : null; }
    }

    public class GuiShell : GuiVContainer
    {
        public int Handle { get; set; }
        public string SubType { get; set; }
    }

    public class GuiTextedit : GuiShell
    {
        public void DoubleClick() { Calls.Add("DoubleClick"); }
    }

    /// <summary>A toolbar button of a toolbar control or of a grid's toolbar.</summary>
    public class GuiToolbarButton
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Icon { get; set; }
        public string Type { get; set; }
        public string Tooltip { get; set; }
        public bool Checked { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class GuiToolbarControl : GuiShell
    {
        public List<GuiToolbarButton> Buttons { get; } = new List<GuiToolbarButton>();
        public GuiContextMenu CurrentContextMenu { get; set; }

        public int ButtonCount { get { return Buttons.Count; } }
        public string GetButtonId(int Pos) { return Buttons[Pos].Id; }
        public string GetButtonText(int Pos) { return Buttons[Pos].Text; }
        public string GetButtonIcon(int Pos) { return Buttons[Pos].Icon; }
        public string GetButtonType(int Pos) { return Buttons[Pos].Type; }
        public string GetButtonTooltip(int Pos) { return Buttons[Pos].Tooltip; }
        public bool GetButtonChecked(int Pos) { return Buttons[Pos].Checked; }
        public bool GetButtonEnabled(int Pos) { return Buttons[Pos].Enabled; }
        public void PressButton(string Id) { Calls.Add("PressButton(" + Id + ")"); }
        public void PressContextButton(string Id) { Calls.Add("PressContextButton(" + Id + ")"); }
        public void SelectContextMenuItem(string FunctionCode) { Calls.Add("SelectContextMenuItem(" + FunctionCode + ")"); }
        public void SelectContextMenuItemByText(string Text) { Calls.Add("SelectContextMenuItemByText(" + Text + ")"); }
    }

    public class GuiGridColumn
    {
        public string Name { get; set; } = "";
        public string Title { get; set; }
        public string DataType { get; set; } = "C";
        public string Tooltip { get; set; }
        public string SortType { get; set; } = "";
        public string TotalType { get; set; } = "";
    }

    public class GuiGridCell
    {
        public string Value { get; set; }
        public string Type { get; set; } = "Normal";
        public string State { get; set; } = "Normal";
        public bool Changeable { get; set; }
        public int Color { get; set; }
        public string Icon { get; set; } = "";
        public bool Checked { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class GuiGridView : GuiShell
    {
        private readonly Dictionary<string, GuiGridCell> cells = new Dictionary<string, GuiGridCell>();

        /// <summary>The columns in display order.</summary>
        public List<GuiGridColumn> Columns { get; } = new List<GuiGridColumn>();
        public List<GuiToolbarButton> ToolbarButtons { get; } = new List<GuiToolbarButton>();
        public string Title { get; set; }
        public int RowCount { get; set; }
        public int CurrentCellRow { get; set; } = -1;
        public string CurrentCellColumn { get; set; } = "";
        public int FirstVisibleRow { get; set; }
        public string FirstVisibleColumn { get; set; } = "";
        public int VisibleRowCount { get; set; }
        public string SelectedRows { get; set; } = "";
        public List<string> SelectedColumnNames { get; } = new List<string>();
        public List<string> SelectedCellNames { get; } = new List<string>();
        public string SelectionMode { get; set; } = "";
        public GuiContextMenu CurrentContextMenu { get; set; }

        /// <summary>The cell at row and column, created empty on first use.</summary>
        public GuiGridCell Cell(int row, string column)
        {
            string key = row + "|" + column;
            GuiGridCell cell;
            if (!cells.TryGetValue(key, out cell))
            {
                cell = new GuiGridCell();
                cells.Add(key, cell);
            }
            return cell;
        }

        private GuiGridColumn ColumnInfo(string name) { return Columns.FirstOrDefault(c => c.Name == name) ?? new GuiGridColumn { Name = name }; }

        public int ColumnCount { get { return Columns.Count; } }
        public object ColumnOrder { get { return new GuiCollection(Columns.Select(c => (object)c.Name).ToArray()); } }
        public object SelectedColumns { get { return new GuiCollection(SelectedColumnNames.Cast<object>().ToArray()); } }
        public object SelectedCells { get { return new GuiCollection(SelectedCellNames.Cast<object>().ToArray()); } }

        public string GetCellValue(int Row, string Column) { return Cell(Row, Column).Value; }
        public string GetCellType(int Row, string Column) { return Cell(Row, Column).Type; }
        public string GetCellState(int Row, string Column) { return Cell(Row, Column).State; }
        public bool GetCellChangeable(int Row, string Column) { return Cell(Row, Column).Changeable; }
        public int GetCellColor(int Row, string Column) { return Cell(Row, Column).Color; }
        public string GetCellIcon(int Row, string Column) { return Cell(Row, Column).Icon; }
        public bool GetCellCheckBoxChecked(int Row, string Column) { return Cell(Row, Column).Checked; }
        public int GetCellLeft(int Row, string Column) { return Cell(Row, Column).Left; }
        public int GetCellTop(int Row, string Column) { return Cell(Row, Column).Top; }
        public int GetCellWidth(int Row, string Column) { return Cell(Row, Column).Width; }
        public int GetCellHeight(int Row, string Column) { return Cell(Row, Column).Height; }
        public string GetColumnDataType(string Column) { return ColumnInfo(Column).DataType; }
        public int GetColumnPosition(string Column) { return Columns.FindIndex(c => c.Name == Column) + 1; }
        public string GetColumnSortType(string Column) { return ColumnInfo(Column).SortType; }
        public string GetColumnTotalType(string Column) { return ColumnInfo(Column).TotalType; }
        public string GetColumnTooltip(string Column) { return ColumnInfo(Column).Tooltip; }
        public string GetDisplayedColumnTitle(string Column) { return ColumnInfo(Column).Title; }
        public object GetColumnTitles(string Column) { return new GuiCollection(ColumnInfo(Column).Title); }

        public int ToolbarButtonCount { get { return ToolbarButtons.Count; } }
        public string GetToolbarButtonId(int Pos) { return ToolbarButtons[Pos].Id; }
        public string GetToolbarButtonText(int Pos) { return ToolbarButtons[Pos].Text; }
        public string GetToolbarButtonIcon(int Pos) { return ToolbarButtons[Pos].Icon; }
        public string GetToolbarButtonType(int Pos) { return ToolbarButtons[Pos].Type; }
        public string GetToolbarButtonTooltip(int Pos) { return ToolbarButtons[Pos].Tooltip; }
        public bool GetToolbarButtonChecked(int Pos) { return ToolbarButtons[Pos].Checked; }
        public bool GetToolbarButtonEnabled(int Pos) { return ToolbarButtons[Pos].Enabled; }

        /// <summary>Records the call and stores the value in the cell.</summary>
        public void ModifyCell(int Row, string Column, string Value)
        {
            Calls.Add("ModifyCell(" + Row + "," + Column + "," + Value + ")");
            Cell(Row, Column).Value = Value;
        }

        /// <summary>Records the call and stores the state in the cell.</summary>
        public void ModifyCheckBox(int Row, string Column, bool Checked)
        {
            Calls.Add("ModifyCheckBox(" + Row + "," + Column + "," + Checked + ")");
            Cell(Row, Column).Checked = Checked;
        }

        public void ClearSelection() { Calls.Add("ClearSelection"); SelectedRows = ""; SelectedColumnNames.Clear(); }
        public void SelectAll() { Calls.Add("SelectAll"); }
        public void SelectColumn(string Column) { Calls.Add("SelectColumn(" + Column + ")"); SelectedColumnNames.Add(Column); }
        public void DeselectColumn(string Column) { Calls.Add("DeselectColumn(" + Column + ")"); SelectedColumnNames.Remove(Column); }
        public void ClickCurrentCell() { Calls.Add("ClickCurrentCell"); }
        public void DoubleClickCurrentCell() { Calls.Add("DoubleClickCurrentCell"); }
        public void PressButtonCurrentCell() { Calls.Add("PressButtonCurrentCell"); }
        public void PressEnter() { Calls.Add("PressEnter"); }
        public void PressF1() { Calls.Add("PressF1"); }
        public void PressF4() { Calls.Add("PressF4"); }
        public void PressTotalRowCurrentCell() { Calls.Add("PressTotalRowCurrentCell"); }
        public void PressToolbarButton(string Id) { Calls.Add("PressToolbarButton(" + Id + ")"); }
        public void PressToolbarContextButton(string Id) { Calls.Add("PressToolbarContextButton(" + Id + ")"); }
        public void ContextMenu() { Calls.Add("ContextMenu"); }
        public void SelectContextMenuItem(string FunctionCode) { Calls.Add("SelectContextMenuItem(" + FunctionCode + ")"); }
    }

    /// <summary>A node of a tree: its key, its 1-based path ("2\1"), text, folder state, items by column.</summary>
    public class GuiTreeNode
    {
        public string Key { get; set; }
        public string Path { get; set; }
        public string Text { get; set; }
        public bool IsFolder { get; set; }
        public bool Expanded { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Dictionary<string, string> Items { get; } = new Dictionary<string, string>();
    }

    public class GuiTree : GuiShell
    {
        public List<GuiTreeNode> Nodes { get; } = new List<GuiTreeNode>();
        /// <summary>Column names, headers and titles, in order (column and list trees).</summary>
        public List<string> ColumnNames { get; } = new List<string>();
        public List<string> ColumnHeaders { get; } = new List<string>();
        public List<string> ColumnTitles { get; } = new List<string>();
        public List<string> SelectedNodeKeys { get; } = new List<string>();
        public int TreeType { get; set; }
        public int SelectionMode { get; set; }
        public string TopNode { get; set; } = "";
        public string SelectedNode { get; set; } = "";
        public string FocusedNodeKey { get; set; } = "";
        public string SelectedItemNodeKey { get; set; } = "";
        public GuiContextMenu CurrentContextMenu { get; set; }

        public GuiTreeNode AddNode(string key, string path, string text)
        {
            GuiTreeNode node = new GuiTreeNode { Key = key, Path = path, Text = text };
            Nodes.Add(node);
            return node;
        }

        private GuiTreeNode ByKey(string key) { return Nodes.FirstOrDefault(n => n.Key == key); }
        private string KeyOfPath(string path) { GuiTreeNode n = Nodes.FirstOrDefault(x => x.Path == path); return n == null ? "" : n.Key; }

        private static string Sibling(string path, int step)
        {
            int pos = path.LastIndexOf('\\');
            return path.Substring(0, pos + 1) + (int.Parse(path.Substring(pos + 1)) + step);
        }

        private int ChildrenOfPath(string path)
        {
            string prefix = path == "" ? "" : path + "\\";
            return Nodes.Count(n => n.Path.StartsWith(prefix) && n.Path.Length > prefix.Length && n.Path.Substring(prefix.Length).IndexOf('\\') < 0);
        }

        public int GetTreeType() { return TreeType; }
        public int GetSelectionMode() { return SelectionMode; }
        public string GetFocusedNodeKey() { return FocusedNodeKey; }
        public string SelectedItemNode() { return SelectedItemNodeKey; }
        public object GetSelectedNodes() { return new GuiCollection(SelectedNodeKeys.Cast<object>().ToArray()); }
        public object GetColumnNames() { return new GuiCollection(ColumnNames.Cast<object>().ToArray()); }
        public object GetColumnHeaders() { return new GuiCollection(ColumnHeaders.Cast<object>().ToArray()); }
        public object GetColumnTitles() { return new GuiCollection(ColumnTitles.Cast<object>().ToArray()); }
        public string GetColumnTitleFromName(string Name) { int i = ColumnNames.IndexOf(Name); return i >= 0 && i < ColumnTitles.Count ? ColumnTitles[i] : ""; }

        /// <summary>An unknown key gives "".</summary>
        public string GetNodePathByKey(string Key) { GuiTreeNode n = ByKey(Key); return n == null ? "" : n.Path; }
        public string GetNodeKeyByPath(string Path) { return KeyOfPath(Path); }
        public string GetNodeTextByKey(string Key) { GuiTreeNode n = ByKey(Key); return n == null ? "" : n.Text; }
        public string GetNextNodeKey(string Key) { return KeyOfPath(Sibling(GetNodePathByKey(Key), 1)); }
        public string GetPreviousNodeKey(string Key) { return KeyOfPath(Sibling(GetNodePathByKey(Key), -1)); }

        public string GetParent(string Key)
        {
            string path = GetNodePathByKey(Key);
            int pos = path.LastIndexOf('\\');
            return pos < 0 ? "" : KeyOfPath(path.Substring(0, pos));
        }

        public int GetNodeChildrenCount(string Key) { return ChildrenOfPath(GetNodePathByKey(Key)); }
        public int GetNodeChildrenCountByPath(string Path) { return ChildrenOfPath(Path); }
        public bool IsFolder(string Key) { GuiTreeNode n = ByKey(Key); return n != null && n.IsFolder; }
        public bool IsFolderExpanded(string Key) { GuiTreeNode n = ByKey(Key); return n != null && n.Expanded; }
        public int GetNodeLeft(string Key) { return ByKey(Key).Left; }
        public int GetNodeTop(string Key) { return ByKey(Key).Top; }
        public int GetNodeWidth(string Key) { return ByKey(Key).Width; }
        public int GetNodeHeight(string Key) { return ByKey(Key).Height; }
        public int GetListTreeNodeItemCount(string Key) { return ByKey(Key).Items.Count; }

        public string GetItemText(string Key, string Name)
        {
            string text;
            return ByKey(Key).Items.TryGetValue(Name, out text) ? text : "";
        }

        /// <summary>Records the call and marks the node expanded.</summary>
        public void ExpandNode(string Key) { Calls.Add("ExpandNode(" + Key + ")"); ByKey(Key).Expanded = true; }
        /// <summary>Records the call and marks the node collapsed.</summary>
        public void CollapseNode(string Key) { Calls.Add("CollapseNode(" + Key + ")"); ByKey(Key).Expanded = false; }
        public void SelectNode(string Key) { Calls.Add("SelectNode(" + Key + ")"); SelectedNodeKeys.Add(Key); }
        public void UnselectNode(string Key) { Calls.Add("UnselectNode(" + Key + ")"); SelectedNodeKeys.Remove(Key); }
        public void UnselectAll() { Calls.Add("UnselectAll"); SelectedNodeKeys.Clear(); }
        public void SelectItem(string Key, string Name) { Calls.Add("SelectItem(" + Key + "," + Name + ")"); }
        public void DoubleClickNode(string Key) { Calls.Add("DoubleClickNode(" + Key + ")"); }
        public void DoubleClickItem(string Key, string Name) { Calls.Add("DoubleClickItem(" + Key + "," + Name + ")"); }
        public void NodeContextMenu(string Key) { Calls.Add("NodeContextMenu(" + Key + ")"); }
        public void ItemContextMenu(string Key, string Name) { Calls.Add("ItemContextMenu(" + Key + "," + Name + ")"); }
        public void HeaderContextMenu(string Name) { Calls.Add("HeaderContextMenu(" + Name + ")"); }
        public void DefaultContextMenu() { Calls.Add("DefaultContextMenu"); }
        public void PressButton(string Key, string Name) { Calls.Add("PressButton(" + Key + "," + Name + ")"); }
        public void PressHeader(string Name) { Calls.Add("PressHeader(" + Name + ")"); }
        public void PressKey(string Key) { Calls.Add("PressKey(" + Key + ")"); }
        public void ChangeCheckbox(string Key, string Name, bool Checked) { Calls.Add("ChangeCheckbox(" + Key + "," + Name + "," + Checked + ")"); }
        public void ClickLink(string Key, string Name) { Calls.Add("ClickLink(" + Key + "," + Name + ")"); }
        public void EnsureVisibleHorizontalItem(string Key, string Name) { Calls.Add("EnsureVisibleHorizontalItem(" + Key + "," + Name + ")"); }
        public void SelectColumn(string Name) { Calls.Add("SelectColumn(" + Name + ")"); }
        public void UnselectColumn(string Name) { Calls.Add("UnselectColumn(" + Name + ")"); }
        public void SelectContextMenuItem(string FunctionCode) { Calls.Add("SelectContextMenuItem(" + FunctionCode + ")"); }
    }
}
