/*
 * Replays a recorded select or deselect rows instruction against an SAP GUI table or grid view
 * through the COM connector service. A grid view parent with a select or deselect container first
 * has its recorded focused cell restored through the table manager. It then branches to select
 * all, unselect all, or per-row selection. Every other case, including a grid view with some other
 * container type, goes to the table path. That path sends the connector a map from line number to
 * a select flag, plus row data ordered by line number. Connector failures and caught exceptions
 * become a Failed result with a localized message, while an empty row list passes without calling
 * the connector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP
{

    /// <summary>
    ///     Play dialog instructions of selection rows in table or grid view.
    /// </summary>
    public class SapInstructionSelectionPlayer : ISapInstructionSelectionPlayer
    {

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;
        /// <summary>
        /// Shared helper used here for grid focus, table search parameters, cell casting,
        /// correlation checks and grid row parameters.
        /// </summary>
        private readonly SapInstructionTableManager tableManager;

        public SapInstructionSelectionPlayer(ISapGuiComConnectorService sapGuiComConnectorService,
            ISapGuiRecorderManager sapGuiRecorderManager,
            SapInstructionTableManager tableManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
            this.tableManager = tableManager;
        }

        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionOperationContainer, PlayableScriptSapStepContext stepContext)
        {
            // The plain cast yields null when the instruction is not a select/deselect rows
            // container, so callers must route only those containers here.
            return SelectRowsInTablesAndGridViews(sapInstructionOperationContainer as PlayableScriptSapSelectDeselectRowsContainer, stepContext);
        }

        private InstructionExecutePluginResult SelectRowsInTablesAndGridViews(
            PlayableScriptSapSelectDeselectRowsContainer instruction, PlayableScriptSapStepContext stepContext)
        {
            // The parent may be a plain table or a grid view; only the grid view subtype gets the
            // focus, select-all and per-row grid handling below.
            var table = instruction.Parent as PlayableScriptSapTable;
            if (table is PlayableScriptSapGridView)
            {
                if (instruction is PlayableScriptSapSelectRowsContainer
                    || instruction is PlayableScriptSapDeselectRowsContainer)
                {
                    var gridView = table as PlayableScriptSapGridView;
                    // Focus is restored only when the recorded grid has focused cells; the first
                    // focused cell's column is used together with the whole focused-cell list and
                    // the correlation column.
                    if (gridView.FocusedCells != null && gridView.FocusedCells.Count > 0)
                    {
                        // The focus call's return value does not gate anything, so selection
                        // continues whatever it returns.
                        var wasFocusSetted = gridView != null && tableManager.SetGridViewFocusRow(sapGuiRecorderManager,
                                                gridView.FocusedCells[0].ColName, gridView.FocusedCells,
                                                gridView.FieldDescriptor.GuiID, gridView.CorrelationColumn);
                    }
                    return SetGridViewSelection(instruction, gridView, stepContext);
                }
            }
            return SelectRowsInTable(table, instruction);
        }

        private InstructionExecutePluginResult SetGridViewSelection(PlayableScriptSapSelectDeselectRowsContainer instruction,
            PlayableScriptSapGridView gridView, PlayableScriptSapStepContext stepContext)
        {
            logger.Info("set GridView selection, id=" + gridView.Uid);
            // Select all is checked before unselect all, so a grid view with both flags set is
            // only fully selected.
            if (gridView.SelectAll)
            {
                return SelectAllGridViewRows(gridView);
            }
            if (gridView.UnselectAll)
            {
                return UnselectAllGridViewRows(gridView);
            }
            return SelectGridViewRows(instruction, gridView, stepContext);
        }

        private InstructionExecutePluginResult SelectAllGridViewRows(PlayableScriptSapGridView gridView)
        {
            logger.Info("select all GridView rows, id=" + gridView.FieldDescriptor.GuiID);
            // Only select all passes the recorded selected columns to the connector; unselect all
            // needs only the grid id.
            if (!sapGuiComConnectorService.SelectGridViewAllRows(gridView.FieldDescriptor.GuiID, gridView.SelectedColumns))
            {
                logger.Error("Error while selecting all rows in grid view: " + gridView);
                var errorMsg = string.Format(CyvovelStrings.CannotSelectGridRows, CyvovelStrings.Select);
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMsg);
            }
            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }

        private InstructionExecutePluginResult UnselectAllGridViewRows(PlayableScriptSapGridView gridView)
        {
            logger.Info("unselect all GridView rows, id=" + gridView.FieldDescriptor.GuiID);
            if (!sapGuiComConnectorService.UnSelectGridViewAllRows(gridView.FieldDescriptor.GuiID))
            {
                logger.Error("error while unselecting all rows in grid view: " + gridView);
                // The same grid error text is reused with the Unselect word filled in, so the
                // message names the failed action.
                var errorMsg = string.Format(CyvovelStrings.CannotSelectGridRows, CyvovelStrings.Unselect);
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMsg);
            }
            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }

        private InstructionExecutePluginResult SelectGridViewRows(
            PlayableScriptSapSelectDeselectRowsContainer instruction, PlayableScriptSapGridView gridView, PlayableScriptSapStepContext stepContext)
        {
            var gridViewId = gridView.FieldDescriptor.GuiID;
            logger.Info("select GridView rows, id=" + gridViewId);
            // For a deselect container the rows come from its SelectedRows list; for a select
            // container they come from its InstructionsSet.
            var allSelectedRowsData = GetSelectedRowsForSelectAndDeselectGridView(instruction);
            try
            {
                // A null or empty row list counts as Passed, and screenshot capture is never
                // switched off in that case.
                if (allSelectedRowsData != null && allSelectedRowsData.Count > 0)
                {
                    // Screenshot capture on the shared recorder manager is off while rows are
                    // looked up and selected; the finally block turns it back on on every path,
                    // including success and exceptions.
                    sapGuiRecorderManager.IsCaptureScreenshots = false;
                    logger.Info("Setting IsCaptureScreenshots to false");
                    var allSelectedRowsParams = CreateGridViewRowsParams(allSelectedRowsData, gridView, stepContext);
                    // Each row index is raised by one before the lookup and selection calls, so a
                    // row built with index 4 is sent as 5.
                    allSelectedRowsParams.ForEach(row => row.RowIndex++);
                    // Row indexes are corrected from the live grid before selection, so rows
                    // matched by data are selected where they are now, not where they were
                    // recorded.
                    UpdateGridRowNumbers(gridViewId, allSelectedRowsParams, gridView.CorrelationColumn);
                    var success = sapGuiComConnectorService.FindGridViewSelection(gridViewId, allSelectedRowsParams,
                            gridView.SelectedColumns, gridView.CorrelationColumn);
                    if (success)
                    {
                        return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
                    }
                    // A false result from the connector falls through to the shared Failed result
                    // after the finally block has run.
                    logger.Error("error while selecting rows in grid view: " + gridView + ", rowsIndex="+ gridView.SelectedRows);
                }
                else
                {
                    return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed here, so the caller gets the same Failed
                // result as for a plain connector failure.
                logger.ErrorException("error while selecting rows in grid view: " + gridView + ", rowsIndex=" + gridView.SelectedRows, e);
            }
            finally
            {
                logger.Info("Setting IsCaptureScreenshots to true");
                sapGuiRecorderManager.IsCaptureScreenshots = true;
            }
            var errorMessage = string.Format(CyvovelStrings.CannotSelectGridRows, CyvovelStrings.Select);
            return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMessage);
        }

        private void UpdateGridRowNumbers(string gridViewId,
            List<TableRowParams> allSelectedRowsParams, string correlatedColumn)
        {
            // The connector answers with one comma-separated string of row indexes, whose order
            // matches the order of the row parameters passed in.
            string allSelectedRows = sapGuiComConnectorService.FindGridViewRows(gridViewId, allSelectedRowsParams, correlatedColumn);
            if (!String.IsNullOrEmpty(allSelectedRows))
            {
                // Entry i is paired with row i; for example, a reply "3,7,9" for rows at 3, 6 and
                // 9 moves only the middle row to 7.
                var rowsIndexes = allSelectedRows.Split(',');
                int i = 0;
                foreach (var selectedRowsData in allSelectedRowsParams)
                {
                    int rowIndex;
                    // An entry that does not parse as an integer leaves that row's index as it
                    // was.
                    if(Int32.TryParse(rowsIndexes[i++], out rowIndex) && rowIndex != selectedRowsData.RowIndex)
                    {
                        selectedRowsData.RowIndex = rowIndex;
                    }
                }
            }
        }

        private List<PlayableScriptSapRow> GetSelectedRowsForSelectAndDeselectGridView(
            PlayableScriptSapSelectDeselectRowsContainer instruction)
        {
            List<PlayableScriptSapRow> allSelectedRowsData;
            var deselectRowsContainer = instruction as PlayableScriptSapDeselectRowsContainer;
            if (deselectRowsContainer != null)
            {
                // Cast throws if any item is not a row, and because this runs before the try block
                // in SelectGridViewRows, that exception reaches the caller.
                allSelectedRowsData = CastToPlayableScriptSapRow(deselectRowsContainer.SelectedRows);
            }
            else
            {
                allSelectedRowsData = CastToPlayableScriptSapRow(instruction.InstructionsSet);
            }
            return allSelectedRowsData;
        }

        private InstructionExecutePluginResult SelectRowsInTable(PlayableScriptSapTable table,
            PlayableScriptSapSelectDeselectRowsContainer instruction)
        {
            // Maps each row's line number to true for a select container and false for a deselect
            // container, so every entry in one call carries the same action.
            Dictionary<int, bool> selectedRowsWithSelectAction = new Dictionary<int, bool>();
            var isSelectOperation = instruction is PlayableScriptSapSelectRowsContainer;
            foreach (var row in instruction.InstructionsSet)
            {
                var selectedRow = row as PlayableScriptSapRow;
                if (selectedRow != null)
                {
                    // Dictionary.Add throws on a repeated line number, so each row in the
                    // container must have a distinct LineNumber.
                    selectedRowsWithSelectAction.Add(selectedRow.LineNumber, isSelectOperation);
                }
            }
            // Items that are not rows are skipped, so a container without rows passes without
            // building table parameters or calling the connector.
            if (selectedRowsWithSelectAction.Count == 0)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }
            var tableParams = tableManager.CreateTableParams(table);
            // The search limit from the table parameters bounds how far the connector looks when
            // it matches rows by their data.
            logger.Info("Table serach limit for selecting rows by data is: " + tableParams.TableSearchLimit);
            var allSelectedRowsData = CreateTableSelectedRowsData(table, instruction.InstructionsSet);
            try
            {
                logger.Debug("selecting rows in table: " +  table);
                if (sapGuiComConnectorService.SelectRowsInTable(tableParams, allSelectedRowsData, selectedRowsWithSelectAction))
                {
                    return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
                }
                logger.Error("error while selecting rows in table: " + table);
            }
            catch (Exception e)
            {
                logger.ErrorException("error while selecting rows in table: " + table, e);
            }
            // The table error message names the attempted action, Select or Unselect, based on the
            // container type.
            var msgKey = isSelectOperation ? CyvovelStrings.Select : CyvovelStrings.Unselect;
            var errorMsg = string.Format(CyvovelStrings.CannotSelectTableRows, msgKey);
            return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMsg);
        }

        private List<TableRowParams> CreateGridViewRowsParams(
            List<PlayableScriptSapRow> selectedRows, PlayableScriptSapGridView gridView, PlayableScriptStepContext stepContext)
        {
            List<TableRowParams> allSelectedRowsData = new List<TableRowParams>();
            foreach (var row in selectedRows)
            {
                // Each cell's Value is overwritten in place with the value resolved from the step
                // context, so any later reads of these cells see the resolved value.
                var cells = tableManager.CastListToPlayableScriptSapCell(row.InstructionsSet);
                cells.ForEach(cell => cell.Value =  SapInstructionPlayerUtil.GetValueOfField(cell, stepContext));
                // A row counts as correlated according to the table manager's check on its cells,
                // and the grid's GUI id is passed for each row.
                TableRowParams rowParams = tableManager.CreateGridViewRowParams(cells, tableManager.IsCorrelatedRow(cells), gridView.FieldDescriptor.GuiID, false);
                allSelectedRowsData.Add(rowParams);
            }
            return allSelectedRowsData;
        }

        private TableRowParams CreateTableRowParams(PlayableScriptSapTable table,
            PlayableScriptSapRow selectedRow)
        {
            // The row is keyed by the table's display text and its zero-based line number, while
            // its cells below are keyed by the table's Uid.
            TableRowParams tableRowParams = new TableRowParams(tableName: table.DisplayText, rowIndex:  selectedRow.ZeroBasedLineNumber, isCorrelatedRow: false);
            foreach (var cell in selectedRow.InstructionsSet)
            {
                // An item that is not a cell makes CreateTableCellValueParams return null, and
                // that null is passed to addCell as it is.
                TableCellValueParams cellParams = CreateTableCellValueParams(table, cell as PlayableScriptSapCell);
                tableRowParams.addCell(cellParams);
            }
            return tableRowParams;
        }

        private TableCellValueParams CreateTableCellValueParams(PlayableScriptSapTable table, PlayableScriptSapCell cell)
        {
            // Null cell or table gives null; otherwise date and time flags are copied so the
            // connector can treat those values by type.
            TableCellValueParams cellParams = null;
            if (cell != null && table != null)
            {
                cellParams = new TableCellValueParams(tableName: table.Uid, rowIndex: cell.Row, colName: cell.ColName,
                    colValue: cell.Value)
                {
                    IsDate = cell.IsDate,
                    IsTime = cell.IsTime
                };
            }
            return cellParams;
        }

        private SortedDictionary<long, TableRowParams> CreateTableSelectedRowsData(PlayableScriptSapTable table,
            List<PlayableScriptBaseInstruction> selectedRowsData)
        {
            Dictionary<long, TableRowParams> allSelectedRowsData = new Dictionary<long, TableRowParams>();
            foreach (var row in selectedRowsData)
            {
                var selectedRow = row as PlayableScriptSapRow;
                if (selectedRow != null)
                {
                    TableRowParams tableRowParams = CreateTableRowParams(table, selectedRow);
                    // Keyed by LineNumber, so a repeated line number makes Add throw.
                    allSelectedRowsData.Add(selectedRow.LineNumber, tableRowParams);
                }
            }
            // The sorted copy hands rows to the connector in ascending line order; rows recorded
            // as 5 then 2 are passed as 2 then 5.
            return new SortedDictionary<long, TableRowParams>(allSelectedRowsData);
        }


        private List<PlayableScriptSapRow> CastToPlayableScriptSapRow(List<PlayableScriptBaseInstruction> list)
        {
            return list.Cast<PlayableScriptSapRow>().ToList();
        }

    }
}
