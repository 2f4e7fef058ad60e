/*
 * Plays a focus-cell instruction against a grid view. The cell children nested under the
 * instruction's first child are gathered into its FocusedCells list. They are turned into one row
 * description of cell values and passed to the GUI connector service, which looks for the matching
 * row and focuses it. Screenshot capture on the recorder manager is switched off for the connector
 * call and switched back on afterwards, even when the call throws. CreateGridViewRowParams is
 * public so the same row description can be built elsewhere; a flag chooses whether correlated
 * cells whose value resolves to null fall back to their recorded value.
 */
using System;
using System.Collections.Generic;
using TelraVan.Player.PlayableScript;
using PlayerLogic;
using SapGuiConnector;
using EvleVio.Localization;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using System.Windows;
namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Player of Focus Cell instructions
    /// </summary>
    public class SapInstructionFocusCellPlayer : ISapInstructionFocusCellPlayer
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;
        private readonly IVariablesStringFormatter variablesStringFormatter;
        /// <summary>
        /// Decides whether the cells of a row form a correlated row; that answer goes into the row
        /// description sent to the connector.
        /// </summary>
        private readonly SapInstructionTableManager tableManager;

        public SapInstructionFocusCellPlayer(ISapGuiComConnectorService sapGuiComConnectorService,
            ISapGuiRecorderManager sapGuiRecorderManager,
            IVariablesStringFormatter variablesStringFormatter,
            SapInstructionTableManager tableManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
            this.variablesStringFormatter = variablesStringFormatter;
            this.tableManager = tableManager;
        }

        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext)
        {
            PlayableScriptSapFocusCellInstruction focusCellInstruction = sapInstructionContainer as PlayableScriptSapFocusCellInstruction;
            // FocusedCells must be rebuilt before the focus step, since SetGridViewFocusRow reads
            // only that list.
            InitFocusCell(focusCellInstruction);

            // A false result from the focus step becomes a Failed status with the cannot-focus
            // message, whether the connector reported no match or threw.
            if (!SetGridViewFocusRow(focusCellInstruction))
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, CyvovelStrings.CannotFocusOnCell);
            }

            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }

        private void InitFocusCell(PlayableScriptSapFocusCellInstruction focusCellInstruction)
        {
            // The list is replaced on every play, so cells collected by an earlier run of the same
            // instruction are not carried over.
            focusCellInstruction.FocusedCells = new List<PlayableScriptSapCell>();
            if (focusCellInstruction.InstructionsSet != null)
            {
                // Cells are looked for one level down, among the children of the first child
                // rather than among the instruction's direct children; children of other types are
                // skipped.
                foreach (PlayableScriptBaseInstruction instruction in focusCellInstruction.InstructionsSet[0].InstructionsSet)
                {
                    PlayableScriptSapCell cell = instruction as PlayableScriptSapCell;
                    if (cell != null)
                    {
                        focusCellInstruction.FocusedCells.Add(cell);
                    }
                }
            }
        }

        private bool SetGridViewFocusRow(PlayableScriptSapFocusCellInstruction instruction)
        {
            string correlationColName = null;
            // The correlation column is known only when the instruction sits directly under a
            // table; otherwise null is passed to the connector.
            if (instruction.Parent is PlayableScriptSapTable)
            {
                correlationColName = ((PlayableScriptSapTable)instruction.Parent).CorrelationColumn;
            }
            // Starts as true, so an instruction with no focused cells returns success without
            // calling the connector.
            bool success = true;
            string colName = null;
            string guiId = instruction.FieldDescriptor.GuiID;
            logger.Info("set GridView focus row, id=" + guiId);
            List<PlayableScriptSapCell> focusCells = instruction.FocusedCells;
            if ((focusCells != null) && (focusCells.Count > 0))
            {
                try
                {
                    sapGuiRecorderManager.IsCaptureScreenshots = false;//don't want to have screen shots during this action!
                    logger.Info("Setting IsCaptureScreenshots to false");

                    // With the flag false, a correlated cell whose current value resolves to null
                    // is sent as null and is not replaced by its recorded value.
                    var row = CreateGridViewRowParams(focusCells, guiId, false);

                    // An empty technical name is sent as null, the same as when none is set.
                    if (!string.IsNullOrEmpty(instruction.FieldDescriptor.TechName))
                    {
                        colName = instruction.FieldDescriptor.TechName;
                    }

                    // The single row is wrapped in a one-element list, and the result is the
                    // connector's own success flag.
                    success = sapGuiComConnectorService.FindGridViewFocusRow(guiId, new List<TableRowParams>() { row }, colName, correlationColName);

                    if (!success)
                    {
                        logger.Error("error while focus on grid view row cell: rowIndex=" + focusCells[0].Row + ", cellName=" + colName);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building the row or calling the connector is logged and
                    // turned into a false result rather than rethrown.
                    logger.ErrorException("error while focus on grid view row cell: rowIndex=" + focusCells[0].Row + ", cellName=" + colName, ex);
                    success = false;
                }
                finally
                {
                    logger.Info("Setting IsCaptureScreenshots to true");
                    // Runs on every path through the try, so capture is on again afterwards even
                    // when the connector throws.
                    sapGuiRecorderManager.IsCaptureScreenshots = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Create TableRowParams object, that is accepted by SapGuiConnector library
        /// </summary>
        /// <param name="selectedRowCells"> selected row cells</param>
        /// <param name="gridViewGuiId"></param>
        /// <param name="takeOrigValueForEmptyCorrelatedField">if true - then we return the recorded value on the cell with empty correlated fields, otherwise we return the manually set value</param>
        /// <returns></returns>
        public TableRowParams CreateGridViewRowParams(List<PlayableScriptSapCell> selectedRowCells, string gridViewGuiId, bool takeOrigValueForEmptyCorrelatedField)
        {
            // The row index comes from the first cell, so the list must hold at least one cell,
            // and all cells are taken to belong to that row. For example, cells at row 4 in
            // columns A and B give one row 4 holding two cell values.
            TableRowParams row = new TableRowParams(gridViewGuiId, selectedRowCells[0].Row, tableManager.IsCorrelatedRow(selectedRowCells));
            foreach (var cell in selectedRowCells)
            {
                TableCellValueParams cellParams = CreateGridViewCellValueParams(cell, gridViewGuiId, takeOrigValueForEmptyCorrelatedField);
                row.addCell(cellParams);
            }

            return row;
        }

        private TableCellValueParams CreateGridViewCellValueParams(
            PlayableScriptSapCell cell,
            string gridViewGuiId,
            bool takeOrigValueForEmptyCorrelatedField)
        {
            TableCellValueParams param = null;
            if (cell != null)
            {
                // Variables in the descriptor value are replaced with their final values before
                // the value is sent.
                string value = variablesStringFormatter.FormatWithFinalValue(cell.FieldDescriptor.Value, cell.Variables);

                param = new TableCellValueParams(gridViewGuiId, cell.Row, cell.ColName, value);

                // For a cell with a correlation key, the formatted value is discarded and the
                // value from SapInstructionPlayerUtil.GetValueOfField is used instead, even when
                // that value is null.
                if (!String.IsNullOrEmpty(cell.CorrelationKey))
                {
                    param.ColValue = SapInstructionPlayerUtil.GetValueOfField(cell, null);
                    // Example: a correlated cell recorded as X whose field value resolves to null
                    // is sent as X with the flag true, and as null with the flag false.
                    if (takeOrigValueForEmptyCorrelatedField && param.ColValue == null)
                    {
                        param.ColValue = cell.Value;/*important - set recorded value for the field with empty "correlation value",
                                                     because - empty value is also used for correltation, and therefore would be disabled*/
                    }
                }
            }

            // Null when the cell is null.
            return param;
        }
    }
}
