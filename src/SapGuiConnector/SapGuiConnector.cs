using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using WeltaRa.Statistics;
using SAPFEWSELib;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;

namespace SapGuiConnector
{
    /// <summary>
    /// This is a mutable holder describing a GUI component by id, name, type numbers and container
    /// names. The lists are stored by reference, not copied, and may be null; ToString prints them
    /// as "null".
    /// </summary>
    public class ComponentParams
    {

        public string name;
        public List<int> sapTypes;
        public List<string> containers;
        public string id;

        public ComponentParams(string name, List<int> sapTypes, List<string> containers, string id)
        {
            this.name = name;
            this.sapTypes = sapTypes;
            this.containers = containers;
            this.id = id;
        }



        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("id=").Append(this.id);
            sb.Append(", name=").Append(this.name);
            sb.Append(", sapTypes=");
            appendIntList(this.sapTypes, sb);
            sb.Append(", containers=");
            appendStringList(this.containers, sb);
            return sb.ToString();
        }

        /// <summary>
        /// This appends list items comma-separated in brackets with no spaces, so ["a","b"] gives
        /// "[a,b]" and an empty list gives "[]".
        /// </summary>
        internal static void appendStringList(List<string> list, StringBuilder sb)
        {
            if (list == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append("[");
            bool first = true;
            foreach (string item in list)
            {
                if (!first)
                {
                    sb.Append(",");
                }
                sb.Append(item);
                first = false;
            }
            sb.Append("]");
        }

        internal static void appendIntList(List<int> list, StringBuilder sb)
        {
            if (list == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append("[");
            bool first = true;
            foreach (int item in list)
            {
                if (!first)
                {
                    sb.Append(",");
                }
                sb.Append(item);
                first = false;
            }
            sb.Append("]");
        }
    }

    public class FieldParams : ComponentParams
    {
        public ComponentParams ownerTable;
        public int tableRowIndex;

        /// <summary>
        /// ownerTable is typed as TableParams here but stored as ComponentParams, so reading it
        /// back needs a cast to get table-only fields.
        /// </summary>
        public FieldParams(string name, List<int> sapTypes, List<string> containers, TableParams ownerTable, int tableRowIndex, string id)
            : base(name, sapTypes, containers, id)
        {
            this.ownerTable = ownerTable;
            this.tableRowIndex = tableRowIndex;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.Append(", ownerTable=").Append(this.ownerTable);
            sb.Append(", tableRowIndex=").Append(this.tableRowIndex);
            return sb.ToString();
        }
    }

    public class TableParams : ComponentParams
    {
        public bool IsLoopTable;
        /// <summary>
        /// TableSearchLimit is not set by the constructor and starts at 0.
        /// </summary>
        public int TableSearchLimit;

        public TableParams(string name, List<int> sapTypes, List<string> containers, bool isLoopTable, string id)
            : base(name, sapTypes, containers, id)
        {
            IsLoopTable = false;
            IsLoopTable = isLoopTable;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.Append(", isLoopTable=").Append(this.IsLoopTable);
            return sb.ToString();
        }

    }

    public class TableCellParams
    {

        public string TableName;

        public long RowIndex;
        public string ColName;

        public TableCellParams(string tableName, long rowIndex, string colName)
        {
            this.TableName = tableName;
            this.RowIndex = rowIndex;
            this.ColName = colName;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("rowIndex=").Append(this.RowIndex);
            sb.Append(", colName=").Append(this.ColName);
            sb.Append(", tableName=").Append(this.TableName);
            return sb.ToString();
        }

    }

    public class TableRowParams
    {

        public string TableName;
        public long RowIndex;

        public Dictionary<string, TableCellValueParams> Row;
        public bool IsCorrelatedRow;

        public TableRowParams(string tableName, long rowIndex, bool isCorrelatedRow)
        {
            this.Row = new Dictionary<string, TableCellValueParams>();
            this.TableName = tableName;
            this.RowIndex = rowIndex;
            this.IsCorrelatedRow = isCorrelatedRow;
        }

        /// <summary>
        /// Cells are keyed by column name; adding a second cell with the same ColName throws
        /// ArgumentException, and a null ColName throws ArgumentNullException.
        /// </summary>
        public void addCell(TableCellValueParams cell)
        {
            this.Row.Add(cell.ColName, cell);
        }

        public override string ToString()
        {
            // Row is a dictionary, so this prints its type name, not the cells.
            return string.Format("TableName: {0}, RowIndex: {1}, IsCorrelatedRow: {2}, Row: {3}", TableName, RowIndex, IsCorrelatedRow, Row);
        }
    }


    public class TableCellValueParams : TableCellParams
    {

        public string ColValue;
        /// <summary>
        /// IsDate and IsTime default to false; the constructor does not set them.
        /// </summary>
        public bool IsDate;
        public bool IsTime;

        public TableCellValueParams(string tableName, long rowIndex, string colName, string colValue) : base(tableName, rowIndex, colName)
        {
            this.ColValue = colValue;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("rowIndex=").Append(this.RowIndex);
            sb.Append(", colName=").Append(this.ColName);
            sb.Append(", tableName=").Append(this.TableName);
            sb.Append(", colValue=").Append(this.ColValue);
            return sb.ToString();
        }

    }

    public class CommandParams
    {

        public string methodName;
        public List<string> @params;

        public CommandParams(string methodName, List<string> @params)
        {
            this.methodName = methodName;
            this.@params = @params;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("method=").Append(this.methodName);
            sb.Append(", params=");
            ComponentParams.appendStringList(this.@params, sb);
            return sb.ToString();

        }
    }

    public class TreeNodeParams
    {

        public string key;
        public int index;
        public string text;

        public bool isCorrelated;

        public List<int> path;
        public List<string> parentKeys;
        public List<string> parentTexts;

        /// <summary>
        /// The lists start empty rather than null, so callers can append path entries and parent
        /// keys and texts without checking.
        /// </summary>
        public TreeNodeParams()
        {
            this.path = new List<int>();
            this.parentKeys = new List<string>();
            this.parentTexts = new List<string>();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("key=").Append(this.key);
            sb.Append(", index=").Append(this.index);
            sb.Append(", text=").Append(this.text);
            sb.Append(", isCorrelated=").Append(this.isCorrelated);
            sb.Append(", path=");
            ComponentParams.appendIntList(this.path, sb);
            sb.Append(", parentKeys=");
            ComponentParams.appendStringList(this.parentKeys, sb);
            sb.Append(", parentTexts=");
            ComponentParams.appendStringList(this.parentTexts, sb);
            return sb.ToString();
        }
    }

    public class SapScreenInfo
    {
        public SapScreenInfo()
        {
        }
    }

    public class InputNotFoundException : Exception
    {
        public InputNotFoundException()
        {
        }
    }

    /// <summary>
    /// Exception that is thrown when Tree Node not found
    /// </summary>
    public class TreeNodeNotFoundException : Exception
    {
        public TreeNodeNotFoundException()
        {
        }
    }

    public class ReadOnlyFieldException : Exception
    {

        public ReadOnlyFieldException()
        {
        }
    }

    public class ControlCoordinates
    {

        public int Width;
        public int Height;
        public int Left;
        public int Top;
        public bool IsHidden;
        public string TabName;

        /// <summary>
        /// A new instance is always visible and has no tab name; callers set those fields
        /// afterwards when they apply.
        /// </summary>
        public ControlCoordinates(int width, int height, int left, int top)
        {
            this.IsHidden = false;
            this.TabName = null;
            this.Width = width;
            this.Height = height;
            this.Left = left;
            this.Top = top;
        }
    }

    public class SapGuiConsts
    {
        /// <summary>
        /// This type number marks a tab component; the change handler compares TypeAsNumber against
        /// it.
        /// </summary>
        public const int GUI_TAB_NUMBER = 91;

        public const int TREE_TYPE_SIMPLE = 0;
        public const int TREE_TYPE_LIST = 1;
        public const int TREE_TYPE_COLUMN = 2;
        public const int TREE_SELECTION_MODE_SINGLE_NODE = 0;
        public const int TREE_SELECTION_MODE_MULTIPLE_NODE = 1;
        public const int TREE_SELECTION_MODE_SINGLE_ITEM = 2;
        public const int TREE_SELECTION_MODE_MULTIPLE_ITEM = 3;
        public const int TREE_ITEM_TYPE_BOOL = 3;
        public const string SEND_VKEY = "sendVKey";
        public const int F4_VKEY = 4;

        /// <summary>
        /// This is the id prefix used to recognise shell container components.
        /// </summary>
        public const string GUI_CONTAINER_SHELL_PREFIX = "shellcont";
    }


    public class SapGuiRecorder
    {
        private SapGuiCOMConnector comConnector;

        private int requestsCounter = 0;

        internal RecordingXmlWriter xmlWriter;

        private bool isGuiDialogShellRecorded = false;

        private readonly List<IScreenOperation> screenOperations = new List<IScreenOperation>();

        private bool isInChangeEvents = false;

        private bool originalRecordMode = false;

        internal SapGuiRecorder(SapGuiCOMConnector comConnector)
        {
            this.comConnector = comConnector;
            int sapGUIVersion = comConnector.GetSapGUIVersion();
            int sapGUIPatchLevel = comConnector.GetSapGUIPatchLevel();
            this.enableTabsImprovements = comConnector.isEnableTabImprovements();
            // GuiVComponent.Visualize method, that is used by recorder for scrolling
            // has a bug in previous versions. The bug was fixed in 7.10 patch level 16.
            this.isGuiDialogShellRecorded = sapGUIVersion > 7100 | (sapGUIVersion == 7100 & sapGUIPatchLevel >= 16);
        }


        internal void InitSession(GuiSession session)
        {
            if (session != null)
            {
                // The session's own Record setting is saved so ClearSession can put it back.
                // Calling this twice without ClearSession in between overwrites the saved value
                // with true, and the original setting is lost.
                this.originalRecordMode = session.Record;
                session.Record = true;
            }
        }

        internal void ClearSession(GuiSession session)
        {
            if (session != null)
            {
                // This restores the value saved by the most recent InitSession; if InitSession
                // never ran, Record is set to false.
                session.Record = this.originalRecordMode;
            }
        }



        /// <summary>
        /// * Initializes recorder and creates recording file
        /// * 
        /// * @param recorderFileName - full path name for recording file
        /// * @param screenshotDataVersion - version of screenshot
        /// * @param screenshotGroupId - screenshot group id
        /// * @param playerUid - unique identifier of the player
        /// * @param recorderPerformanceStatistics - statistics collector for recorder's intrusion time
        /// </summary>
        public void InitRecorderFile(string recorderFileName, string screenshotDataVersion, string screenshotGroupId, string playerUid, RecorderPerformanceStatistics recorderPerformanceStatistics)
        {
            // Re-initialising while a file is open closes the current writer and deletes the file
            // at the new path before creating it again. The old file is deleted only when its path
            // equals the new one.
            if (this.xmlWriter != null)
            {
                this.xmlWriter.Close();
                File.Delete(recorderFileName);
                this.xmlWriter = null;
            }
            // The writer keeps the session that is current at this moment; a session switched
            // later does not reach it through this call.
            this.xmlWriter = new RecordingXmlWriter(recorderFileName, screenshotDataVersion, screenshotGroupId, playerUid, this.comConnector.GetIsWriteXmlToLog(), recorderPerformanceStatistics, comConnector.GetSession());
            this.xmlWriter.SetGuiDialogShellRecorded(isGuiDialogShellRecorded);
        }

        /// <summary>
        /// * Returns a request's id without increasing it
        /// * Not to get wrong request id it is recommended to use this method in TESTOBJECT_CLICKED operation
        /// * because the operations is usually called before selecting of a row in a table
        /// * and final screen isn't received from SAP
        /// * 
        /// * @return current request id
        /// </summary>
        public int GetCurrentRequestId()
        {
            // Reading the id does not advance it; only the end-request handler increments it.
            return this.requestsCounter;
        }

        /// <summary>
        /// * Closes recording file
        /// </summary>
        public void CloseRecorderFile()
        {
            // Closing twice is harmless because the writer is cleared after it is closed.
            if (this.xmlWriter != null)
            {
                this.xmlWriter.Close();
                this.xmlWriter = null;
            }
        }


        /// <summary>
        /// The set of methods wrapping GuiSession type events
        /// </summary>
        internal ScreenMap GuiSession_EndRequest(GuiSession session)
        {
            ScreenMap screenMap = null;
            try
            {
                if (this.xmlWriter != null)
                {
                    // The final argument is false when a tab change was seen during this request,
                    // so the end-request write is told the request came from a tab switch. isTab
                    // and the pending screen operations are reset only after a successful write;
                    // when no writer is open they are left untouched.
                    screenMap = this.xmlWriter.WriteEndRequestEvent(this.requestsCounter, session, !this.isTab);
                    this.isTab = false;
                    this.screenOperations.Clear();
                }
            }
            finally
            {
                // The counter advances and the change-events flag resets in the finally block, so
                // a failed write still moves on to a new request id and the next change event
                // again records the focused component first. The checked add throws
                // OverflowException at int.MaxValue instead of wrapping to a negative id.
                this.requestsCounter = checked(this.requestsCounter + 1);
                this.isInChangeEvents = false;
            }
            return screenMap;
        }

        public interface IScreenOperation
        {
        }

        private bool isTab = false;

        private object enableTabsImprovements = false;

        internal void GuiSession_Change(GuiSession session, GuiComponent component, object commandArray)
        {
            try
            {
                if (this.xmlWriter != null)
                {
                    // The focused component is written only before the first change event of a
                    // request, and never for a scroll change. The finally block below sets
                    // isInChangeEvents even when there is no writer or a write throws, so later
                    // changes in the same request skip this step.
                    if (!this.isInChangeEvents && !this.xmlWriter.IsScrollChange(component, commandArray))
                    {
                        this.xmlWriter.WriteFocusedComponent(session);
                    }
                    // enableTabsImprovements is held as object and converted with the VisualBasic
                    // rules, so a bool or a string such as "True" both work; a value that cannot
                    // be converted throws here, before the change event is written.
                    if (component.TypeAsNumber == SapGuiConsts.GUI_TAB_NUMBER && Conversions.ToBoolean(enableTabsImprovements))
                    {
                        this.isTab = true;
                    }
                    this.xmlWriter.WriteChangeEvent(this.requestsCounter, session, component, commandArray);
                }
            }
            finally
            {
                // This runs on every change event, including ones that throw, and only the
                // end-request handler clears it again.
                this.isInChangeEvents = true;
            }
        }

        internal void GuiSession_FocusChange(GuiSession session, GuiVComponent vcomponent)
        {
            if (this.xmlWriter != null)
            {
                // A null control clears the tracked focus, so a stale id is not written for the
                // next request. Focus is not tracked while no recording file is open.
                if (vcomponent == null)
                {
                    this.xmlWriter.FocusedComponentId = null;
                    return;
                }
                this.xmlWriter.FocusedComponentId = vcomponent.Id;
            }
        }

        internal void GuiSession_ContextMenu(GuiSession session, GuiVComponent component)
        {
            if (this.xmlWriter != null)
            {
                this.xmlWriter.WriteContextMenuEvent(this.requestsCounter, session, component);
            }
        }

    }
}


// SAP GUI Scripting's COM types as SAP's SAPFEWSELib interop embeds them. Built only with the symbol
// SAPFEWSELIB_INTEROP (not defined here): in this build the stand-in stubs/SAPFEWSELib declares them, so that
// its session and control classes implement the very interfaces the connector casts to.
#if SAPFEWSELIB_INTEROP
namespace SAPFEWSELib
{
    /// <summary>
    /// This is a dispatch-only COM interface declared locally as a type-equivalent copy. The
    /// DispIds must match the server's, because calls are routed by them rather than by member
    /// names.
    /// </summary>
    [Guid("64738F6D-ABCA-458B-BC82-E37408AD9CEE")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface ISapControlTarget
    {
        [DispId(32001)]
        string Name
        {
            [DispId(32001)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32015)]
        string Type
        {
            [DispId(32015)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32032)]
        int TypeAsNumber
        {
            [DispId(32032)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32025)]
        string Id
        {
            [DispId(32025)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32038)]
        GuiComponent Parent
        {
            [DispId(32038)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32000)]
        string Text
        {
            [DispId(32000)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(32000)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }
        [DispId(32003)]
        int Left
        {
            [DispId(32003)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32004)]
        int Top
        {
            [DispId(32004)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32005)]
        int Width
        {
            [DispId(32005)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32006)]
        int Height
        {
            [DispId(32006)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32046)]
        int ScreenLeft
        {
            [DispId(32046)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32047)]
        int ScreenTop
        {
            [DispId(32047)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32009)]
        bool Changeable
        {
            [DispId(32009)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32050)]
        GuiComponent ParentFrame
        {
            [DispId(32050)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        // Simplified copy of the interface for not necessary members

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32024)]

        void SetFocus();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32039)]
        bool Visualize(bool On, [Optional, MarshalAs(UnmanagedType.Struct)] object InnerObject);
    }

    /// <summary>
    /// The delegate signatures must match the COM event sink exactly so session events marshal into
    /// the handlers.
    /// </summary>
    [TypeIdentifier("5ea428a0-f2b8-45e7-99fa-0e994e82b5bc", "SAPFEWSELib.ISapSessionEvents_ChangeEventHandler")]
    public delegate void ISapSessionEvents_ChangeEventHandler([MarshalAs(UnmanagedType.Interface)] GuiSession Session, [MarshalAs(UnmanagedType.Interface)] GuiComponent Component, [MarshalAs(UnmanagedType.Struct)] object CommandArray);
    [TypeIdentifier("5ea428a0-f2b8-45e7-99fa-0e994e82b5bc", "SAPFEWSELib.ISapSessionEvents_ContextMenuEventHandler")]
    public delegate void ISapSessionEvents_ContextMenuEventHandler([MarshalAs(UnmanagedType.Interface)] GuiSession Session, [MarshalAs(UnmanagedType.Interface)] GuiVComponent Component);
    [TypeIdentifier("5ea428a0-f2b8-45e7-99fa-0e994e82b5bc", "SAPFEWSELib.ISapSessionEvents_EndRequestEventHandler")]
    public delegate void ISapSessionEvents_EndRequestEventHandler([MarshalAs(UnmanagedType.Interface)] GuiSession Session);
    [TypeIdentifier("5ea428a0-f2b8-45e7-99fa-0e994e82b5bc", "SAPFEWSELib.ISapSessionEvents_FocusChangedEventHandler")]
    public delegate void ISapSessionEvents_FocusChangedEventHandler([MarshalAs(UnmanagedType.Interface)] GuiSession Session, [MarshalAs(UnmanagedType.Interface)] GuiVComponent NewFocusedControl);
    [TypeIdentifier("5ea428a0-f2b8-45e7-99fa-0e994e82b5bc", "SAPFEWSELib.ISapSessionEvents_StartRequestEventHandler")]
    public delegate void ISapSessionEvents_StartRequestEventHandler([MarshalAs(UnmanagedType.Interface)] GuiSession Session);

    [Guid("0EF96048-1AA9-4371-9853-E69649363447")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface ISapSessionTarget
    {
        [DispId(32025)]
        string Id
        {
            [DispId(32025)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        [DispId(32038)]
        GuiComponent Parent
        {
            [DispId(32038)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32800)]
        GuiFrameWindow ActiveWindow
        {
            [DispId(32800)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [DispId(32802)]
        GuiSessionInfo Info
        {
            [DispId(32802)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Record is read and written by InitSession and ClearSession to switch the session into
        /// recording mode and back.
        /// </summary>
        [DispId(32804)]
        bool Record
        {
            [DispId(32804)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(32804)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }
        [DispId(32813)]
        int TestToolMode
        {
            [DispId(32813)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(32813)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

        // Simplified copy of the interface for not necessary members
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32029)]
        [return: MarshalAs(UnmanagedType.Interface)]
        GuiComponent FindById([MarshalAs(UnmanagedType.BStr)] string Id, [Optional, MarshalAs(UnmanagedType.Struct)] object Raise);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32805)]
        void SendCommand([MarshalAs(UnmanagedType.BStr)] string Command);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32812)]
        void CreateSession();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32809)]
        void StartTransaction([MarshalAs(UnmanagedType.BStr)] string Transaction);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32810)]
        void EndTransaction();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32817)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetVKeyDescription(int VKey);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [DispId(32818)]
        [return: MarshalAs(UnmanagedType.Interface)]
        GuiCollection FindByPosition(int x, int y, [Optional, MarshalAs(UnmanagedType.Struct)] object Raise);
    }


}
#endif
