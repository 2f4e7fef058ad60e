/*
 * Confirms that a recorded validation row exists in its parent SAP table and moves the row's line
 * number to where the row was actually found. PlayInstructionSet first requires the row's parent
 * to be a table; otherwise it fails with FieldNotFound. For grid views it builds search parameters
 * from the row's cells and asks the SAP connector to locate the row. Other table types count the
 * row as present without any lookup. When the grid reports a different index, the row and its
 * cells are renumbered in place, so later instructions use the found position.
 */
using WeltaRa.Data.Enums;
using Cyvovel.Player.SapGui;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using System.Collections.Generic;
using NLog;
using EvleVio.Localization;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionValidationRowPlayer : ISapInstructionValidationRowPlayer
    {
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly SapInstructionTableManager tableManager;

        public SapInstructionValidationRowPlayer(ISapGuiComConnectorService sapGuiComConnectorService, SapInstructionTableManager tableManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.tableManager = tableManager;
        }

        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext)
        {
            PlayableScriptSapValidationRow validationRow = sapInstructionContainer as PlayableScriptSapValidationRow;

            PlayableScriptSapTable sapTable = validationRow.Parent as PlayableScriptSapTable;
            if (sapTable == null)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, CyvovelStrings.FieldNotFound);
            }

            // Starts as true, so a table that is not a grid view passes without a search.
            bool rowExists = true;
            PlayableScriptSapGridView gridView = sapTable as PlayableScriptSapGridView;
            if (gridView != null)
            {
                rowExists = ValidateGridRow(validationRow, sapTable);
            }

            if (rowExists)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }
            else
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, CyvovelStrings.CannotFindRowInTable);
            }
        }

        private bool ValidateGridRow(PlayableScriptSapValidationRow row, PlayableScriptSapTable table)
        {
            // Only the row's cells feed the search. The correlation flag computed from them goes
            // into the row parameters.
            List<PlayableScriptSapCell> cells = tableManager.CastListToPlayableScriptSapCell(row.InstructionsSet);
            bool isCorrelatedRow = tableManager.IsCorrelatedRow(cells);
            string tableId = table.FieldDescriptor.GuiID;

            TableRowParams tableRowParams = tableManager.CreateGridViewRowParams(cells, isCorrelatedRow, tableId, true);

            var tableRowParamsList = new List<TableRowParams> { tableRowParams };
            // Only this one row is searched, together with the table's correlation column. The
            // returned string is read below as a zero-based row index, and null or empty means the
            // row was not found.
            string rowStr = sapGuiComConnectorService.FindGridViewRows(tableId, tableRowParamsList, table.CorrelationColumn);

            return FixRowNumberForCellsAndRow(row, rowStr);
        }

        /// <summary>
        /// Returns false only when rowStr is null or empty. Example: rowStr "4" and
        /// ZeroBasedLineNumber 2 give LineNumber 5 and Row 5 on each cell. rowStr "2" at the same
        /// index changes nothing. A non-numeric, non-empty string still returns true but renumbers
        /// nothing.
        /// </summary>
        private bool FixRowNumberForCellsAndRow(PlayableScriptSapValidationRow row, string rowStr)
        {
            bool result = !string.IsNullOrEmpty(rowStr);
            int rowNum;
            if (result && int.TryParse(rowStr, out rowNum) && rowNum != row.ZeroBasedLineNumber)
            {
                row.LineNumber = rowNum + 1;//the GridApi returns a zero based index
                foreach (PlayableScriptBaseInstruction cell in row.InstructionsSet)
                {
                    // Entries in the set that are not cells keep their numbers.
                    var sapCell = cell as PlayableScriptSapCell;
                    if (sapCell != null)
                    {
                        sapCell.Row = rowNum + 1;//the GridApi returns a zero based index
                    }
                }
            }
            return result;
        }
    }
}
