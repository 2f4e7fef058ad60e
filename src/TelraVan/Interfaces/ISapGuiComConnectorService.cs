/*
 * Describes what callers use to drive SAP GUI over COM: finding, choosing and identifying
 * sessions, reading the current screen and its status message, writing recorder files, replaying
 * recorded operations on fields, grids, tables, trees, tabs, menus and toolbars, and capturing the
 * active window as an image. Callers work against this interface and receive an implementation as
 * a parameter, as IImportTransportsUtil.IsSystemAllowedValidation does. The session-level members
 * take an int index to choose which session to inspect or act on.
 */
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Cyvovel.Player.Common;
using SapGuiConnector;
using System.Collections.Generic;

namespace TelraVan.Interfaces
{
    public interface ISapGuiComConnectorService
    {
        /// <summary>
        /// SessionStatus and GetSessionStatus both give a GuiSessionStatus, but only the property
        /// can be assigned.
        /// </summary>
        GuiSessionStatus SessionStatus { get; set; }

        /// <summary>
        /// GetCurrentSessions returns sessions as strings; the int-index members that follow check
        /// speed and login state, choose a session, create one from another, or identify one, each
        /// picked by that index.
        /// </summary>
        List<string> GetCurrentSessions();
        string GetSessionSystemName();
        bool IsSessionLowSpeedConnection(int index);
        bool IsSessionLoggedInConnection(int index);
        bool ChooseSession(int index);
        bool CreateSessionByAnotherSession(int index);
        void IdentifySession(int index);
        int GetSapGUIVersion();
        /// <summary>
        /// Takes a single command string and returns a bool; the parameter name ties it to the ZP
        /// RECORD command.
        /// </summary>
        bool SendCommand(string zpRecordCommand);
        bool IsSapMessageWindowDisplayed();
        bool HasSession();
        bool IsInModalWindow();

        /// <summary>
        /// Together these three calls give the current screen's program name, transaction and
        /// screen number.
        /// </summary>
        string GetProgramName();
        string GetTransaction();
        int GetScreenNumber();

        /// <summary>
        /// The current message is read field by field, and GetMessageParam(i) returns its i-th
        /// parameter as a string.
        /// </summary>
        string GetMessageType();
        string GetMessageText();
        string GetMessageId();
        string GetMessageNumber();
        string GetMessageParam(int i);

        /// <summary>
        /// These return listener objects from the SapGuiConnector library at application and
        /// session level.
        /// </summary>
        ApplicationListener GetApplicationListener();
        SessionListener GetSessionListener();

        /// <summary>
        /// The recording flags have an init and a clear method, and InitRecorderFile and
        /// CloseRecorderFile take the same recorderFilePath; InitRecorderFile also takes a
        /// screenshot group id and a player uid.
        /// </summary>
        void InitSessionRecordingFlags();
        void ClearSessionRecordingFlags();

        bool EnableGuiRecorder { get; set; }
        void InitRecorderFile(string recorderFilePath, string screenshotGroupId, string playerUid);
        void CloseRecorderFile(string recorderFilePath);
        string GetSessionDescription();
        int GetCurrentRequestId();
        void ActivateSap();
        bool IsSapMinimized();
        string InitializeConnection();
        void Disconnect();
        string GetCurrentScreenTitle();

        /// <summary>
        /// Members from here through HandleToggleButtons are grid, table, tree and field
        /// operations, and most of them return a bool.
        /// </summary>
        bool FindGridViewFocusRow(string gridViewId, List<TableRowParams> tableRowParams, string focusCellName, string rowsSelectionCorrelatedColumn);
        bool SelectColumnInGrid(string gridViewId, List<string> gridViewSelectedColumns);
        bool UnselectColumnInGrid(string gridViewId, List<string> gridViewSelectedColumns);

        void FillField(string id, string value);
        /// <summary>
        /// FillField has two overloads: one takes a raw id and returns nothing, the other takes
        /// FieldParams plus an isOutLinePlayer flag and returns bool, the same shape as
        /// FillTextEdit and FillGridViewCell.
        /// </summary>
        bool FillField(FieldParams fieldParams, string value, bool isOutLinePlayer);
        bool FillTextEdit(string textEditId, string value, bool isOutLinePlayer);
        bool FillGridViewCell(TableCellParams cellParams, string value, bool isOutLinePlayer);
        bool ActivateTab(string activeTab);
        bool RunToolbarOperation(List<CommandParams> commandsParams, string toolbarOperationComponentId, string toolbarOperationMenuItemPath);
        bool SetTreeSelectedNodeItem(string inputTreeId, TreeNodeParams nodeParams, string inputTreeSelectedItemKey);
        bool RunTreeOperation(List<CommandParams> commandsParams, string treeOperationComponentId, TreeNodeParams nodeParams, TreeNodeParams topNodeParams);
        bool ClickMenuItem(string menuItemId, List<int> menuOperationItemPositions, List<string> menuOperationItemDescriptions);
        /// <summary>
        /// Grid row indexes are long here and in SelectRowsInTable's SortedDictionary keys, whereas
        /// scroll positions and window handles are int.
        /// </summary>
        bool RunGridViewOperation(List<CommandParams> commandsParams, string gridOperationComponentId, long gridOperationRowIndex, string gridOperationColName, bool rowFocused);
        bool RunGuiOperation(List<CommandParams> commandsParams, string guiOperationComponentId);
        bool PressButtonOnCell(FieldParams fieldParams, string okCode);
        bool RunCommandByTechnicalName(string technicalName, string technicalComponentType);
        string GetFieldValue(FieldParams fieldParams);
        void HandleToggleButtons(List<ToggleButton> recordedToggleButtons);

        bool IsCheckBox(string id);
        string GetLabelValue(string fieldId);

        void SetVerticalScrollPosition(int verticalScrollPosition);
        void SetHorizontalScrollPosition(int horizontalScrollPosition);
        void SetFocusToControl(string compId);
        bool SelectGridViewAllRows(string gridViewId, List<string> gridViewSelectedColumns);
        bool UnSelectGridViewAllRows(string gridViewId);
        bool FindGridViewSelection(string gridViewId, List<TableRowParams> allSelectedRowsParams, List<string> gridViewSelectedColumns, string rowsSelectionCorrelatedColumn);
        string FindGridViewRows(string gridViewId, List<TableRowParams> tableRowParams, string focusCellName);
        bool SelectRowsInTable(TableParams tableParams, System.Collections.Generic.SortedDictionary<long, TableRowParams> selectedRowsData, Dictionary<int, bool> selection);
        string GetGridViewCellValue(TableCellParams cellParams);
        bool IsStatusBarMsgDisplayedAsMsgWindow();
        bool UnSelectTreeNodes(string inputTreeId, List<TreeNodeParams> unselectedNodesParams);
        bool SelectTreeNodes(string inputTreeId, List<TreeNodeParams> selectedNodesParams);
        bool SelectColumnInTree(string inputTreeId, string column, bool toSelect);
        bool ExpandOrCollapseTreeNode(string inputTreeId, TreeNodeParams nodeParams, bool toExpand);
        bool IsCurrentUserField(string currentValue);
        string GetTextEditValue(string textEditId);
        void SetFocusToField(FieldParams fieldParams);
        bool IsChangeable(FieldParams fieldParams);
        string GetEnvironmentDetails();
        /// <summary>
        /// DumpSapScreen, WriteXmlToLog and SapRecorderOptions can all be set by the caller
        /// alongside DumpScreenToLog.
        /// </summary>
        void DumpScreenToLog();
        bool DumpSapScreen { get; set; }
        bool WriteXmlToLog { get; set; }
        List<SapRecorderOption> SapRecorderOptions { get; set; }

        int GetCurrentSessionWindowHandle();
        GuiSessionStatus GetSessionStatus();
        bool CloseCreatedSession();
        /// <summary>
        /// The active window can be captured two ways: as a byte array in memory, or written to the
        /// named bmp file by ActiveWindowHardCopy.
        /// </summary>
        byte[] ActiveWindowHardCopyToMemory();
        void ActiveWindowHardCopy(string bmpFilename);
        ControlCoordinates GetActiveWindowCoordinates();
        int GetActiveWindowHandle();
    }
}
