/*
 * Builds connector parameter objects for SAP table and grid-view cells, and uses them to read,
 * fill and focus cells. Each cell is resolved to its enclosing table by walking parent links. Grid
 * views go through grid-view cell calls keyed by row and column name. Other tables go through
 * field calls built from table parameters and the cell's zero-based row index. Cell values are
 * expanded with final variable values through a formatter resolved from the IoC container. Row
 * focus turns screenshot capture off while it runs and turns it back on afterwards, even on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using NLog;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player.PlayableScript;
using PlayerLogic;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP {
    public class SapInstructionTableManager {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;

        public SapInstructionTableManager(ISapGuiComConnectorService sapGuiComConnectorService) {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
        }

        public TableRowParams CreateGridViewRowParams(List<PlayableScriptSapCell> cells, bool isCorrelatedRow, string gridViewGuiId, bool takeOrigValueForEmptyCorrelatedField) {
            // The row index comes from the first cell, so an empty list throws, and all cells are
            // treated as belonging to that row.
            TableRowParams rowParams = new TableRowParams(gridViewGuiId, cells[0].ZeroBasedRowNum, isCorrelatedRow);
            foreach (PlayableScriptSapCell cell in cells) {
                TableCellValueParams cellParam = CreateGridViewCellValueParams(cell, gridViewGuiId, takeOrigValueForEmptyCorrelatedField);
                rowParams.addCell(cellParam);
            }
            return rowParams;
        }

        private TableCellValueParams CreateGridViewCellValueParams(PlayableScriptSapCell cell, string gridViewGuiId, bool takeOrigValueForEmptyCorrelatedField) {
            TableCellValueParams sapParams = null;
            // A null cell yields null parameters, which are still added to the row.
            if (cell != null) {
                sapParams = CreateTableCellValueParams(cell, gridViewGuiId);
                // Correlated cells replace the formatted value with the result of GetValueOfField.
                // When that is null and the flag is set, the raw cell value is used instead.
                if (!String.IsNullOrEmpty(cell.CorrelationKey)) {
                    sapParams.ColValue = SapInstructionPlayerUtil.GetValueOfField(cell, null);
                    if (takeOrigValueForEmptyCorrelatedField && (sapParams.ColValue == null)) {
                        sapParams.ColValue = cell.Value;
                    }
                }
            }
            return sapParams;
        }

        private static TableCellValueParams CreateTableCellValueParams(PlayableScriptSapCell cell, string gridViewGuiId) {
            string value = IocContainer.Container.Resolve<IVariablesStringFormatter>().FormatWithFinalValue(cell.FieldDescriptor.Value, cell.Variables);
            return new TableCellValueParams(gridViewGuiId, cell.ZeroBasedRowNum, cell.ColName, value);
        }

        public bool SetGridViewFocusRow(ISapGuiRecorderManager sapGuiRecorderManager, string focusedCellColName, List<PlayableScriptSapCell> gridFocusedCells, string gridGuiId, string correlatedColumn) {
            bool success = true;
            string cellDescr = null;
            logger.Info("set GridView focus row, id=" + gridGuiId);
            // A null or empty cell list never reaches the connector and reports success.
            if (gridFocusedCells != null && gridFocusedCells.Count > 0) {
                try {
                    // The finally block always sets capture back to true, regardless of what it
                    // was before this call.
                    sapGuiRecorderManager.IsCaptureScreenshots = false;
                    logger.Info("Setting IsCaptureScreenshots to false");
                    TableRowParams rowParams = CreateGridViewRowParams(gridFocusedCells, IsCorrelatedRow(gridFocusedCells), gridGuiId, false);
                    // An empty column name leaves cellDescr null.
                    if (!String.IsNullOrEmpty(focusedCellColName)) {
                        cellDescr = focusedCellColName;
                    }
                    // A null cell descriptor means no column is named for focus. An exception
                    // or an explicit false from the connector reports failure.
                    success = sapGuiComConnectorService.FindGridViewFocusRow(gridGuiId, new List<TableRowParams>() { rowParams }, cellDescr, correlatedColumn);
                    if (!success) {
                        logger.Error("error while focus on grid view row cell: rowIndex=" + gridFocusedCells[0].Row + ", cellName=" + cellDescr);
                    }
                } catch (Exception ex) {
                    success = false;
                    logger.ErrorException("error while focus on grid view row cell: rowIndex=" + gridFocusedCells[0].Row + ", cellName=" + cellDescr, ex);
                } finally {
                    logger.Info("Setting IsCaptureScreenshots to true");
                    sapGuiRecorderManager.IsCaptureScreenshots = true;
                }
            }
            return success;
        }

        public string GetCellValue(PlayableScriptSapInstruction instruction) {
            // The as-cast yields null for non-cell instructions, and FindParentTableForCell then
            // throws on cell.Parent.
            PlayableScriptSapTable table = FindParentTableForCell(instruction as PlayableScriptSapCell);
            string val;
            if (table is PlayableScriptSapGridView) {
                TableCellParams cellParams = GetTableCellParams(instruction, table);
                val = sapGuiComConnectorService.GetGridViewCellValue(cellParams);
            } else {
                // When no parent table is found, table is null here and CreateTableParams passes
                // null parameters on to the field call.
                TableParams tableParams = CreateTableParams(table);
                int rowIndex = (instruction as PlayableScriptSapCell).ZeroBasedRowNum;
                FieldParams fieldParams = SapInstructionPlayerUtil.CreateFieldParams(instruction, instruction.FieldDescriptor, tableParams, rowIndex);
                val = sapGuiComConnectorService.GetFieldValue(fieldParams);
            }
            return val;
        }

        public bool FillCell(ISapGuiComConnectorService comConnector, PlayableScriptSapInstruction instruction, string value) {
            bool success;
            PlayableScriptSapTable table = FindParentTableForCell(instruction as PlayableScriptSapCell);
            if (table is PlayableScriptSapGridView) {
                TableCellParams cellParams = GetTableCellParams(instruction, table);
                // Uses the connector passed in rather than the injected one. The outline-player
                // flag is derived from the current launch mode.
                success = comConnector.FillGridViewCell(cellParams, value, LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode));
            } else {
                TableParams tableParams = CreateTableParams(table);
                int rowIndex = (instruction as PlayableScriptSapCell).ZeroBasedRowNum;
                FieldParams fieldParams = SapInstructionPlayerUtil.CreateFieldParams(instruction, instruction.FieldDescriptor, tableParams, rowIndex);
                success = comConnector.FillField(fieldParams, value, LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode));
            }
            return success;
        }

        /// <summary>
        /// Walks up parent links and returns the nearest table ancestor, or null if there is none.
        /// </summary>
        public PlayableScriptSapTable FindParentTableForCell(PlayableScriptSapCell cell) {
            IPlayableScriptObject parent = cell.Parent;
            while (parent != null && !(parent is PlayableScriptSapTable)) {
                parent = parent.Parent;
            }
            return parent as PlayableScriptSapTable;
        }

        private TableCellParams GetTableCellParams(PlayableScriptSapInstruction instruction, PlayableScriptSapTable table) {
            // A direct cast, so a non-cell instruction throws InvalidCastException.
            PlayableScriptSapCell cell = (PlayableScriptSapCell)instruction;
            return CreateGridViewCellParams(cell, table.FieldDescriptor.GuiID);
        }

        private TableCellParams CreateGridViewCellParams(PlayableScriptSapCell cell, string tableId) {
            TableCellParams cellParams = null;
            if (cell != null) {
                cellParams = new TableCellParams(tableId, cell.ZeroBasedRowNum, cell.ColName);
            }
            return cellParams;
        }

        public TableParams CreateTableParams(PlayableScriptSapTable table) {
            TableParams tableParams = null;
            if (table != null) {
                // The third constructor argument is always passed as null here.
                tableParams = new TableParams(table.FieldDescriptor.TechName, table.SapTypes, null, table.IsLoopTable, table.FieldDescriptor.GuiID);
            }
            return tableParams;
        }

        public List<PlayableScriptSapCell> CastListToPlayableScriptSapCell(List<PlayableScriptBaseInstruction> list) {
             // Cast throws InvalidCastException if any element is not a cell.
             return list.Cast<PlayableScriptSapCell>().ToList();
        }
        
        /// <summary>
        /// True as soon as any cell is marked correlated; an empty list gives false.
        /// </summary>
        public bool IsCorrelatedRow(List<PlayableScriptSapCell> cells) {
            foreach (PlayableScriptSapCell cell in cells) {
                if (cell.CorrelatedRow) 
                    return true;
            }
            return false;
        }
    }
}
