/*
 * Plays an instruction that selects or unselects columns of a grid view. The instruction must be a
 * select-columns or deselect-columns container whose parent is a grid view. Its grid-column
 * children supply technical names, and the GUI connector service is asked to select or unselect
 * those columns by the grid's GUI id. Screenshot capture is paused around the connector call, and
 * every failing path returns the same Failed result.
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

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Player of Select Grid Column instruction
    /// </summary>
    public partial class SapInstructionGridSelectColumnPlayer : ISapInstructionGridSelectColumnPlayer
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;

        public SapInstructionGridSelectColumnPlayer(ISapGuiComConnectorService sapGuiComConnectorService, ISapGuiRecorderManager sapGuiRecorderManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
        }

        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext)
        {
            PlayableScriptSapTable table = sapInstructionContainer.Parent as PlayableScriptSapTable;

            // Both checks must pass; any other parent or container type gets the failure result
            // without touching the connector.
            if (table is PlayableScriptSapGridView)
            {
                if (sapInstructionContainer is PlayableScriptSapGridSelectColumnsContainer ||
                    sapInstructionContainer is PlayableScriptSapGridDeselectColumnsContainer)
                {
                    PlayableScriptSapGridView gridView = table as PlayableScriptSapGridView;
                    return SelectGridViewColumns(sapInstructionContainer, gridView);
                }
            }

            return ReturnErrorCannotSelectColumn();
        }

        private InstructionExecutePluginResult SelectGridViewColumns(PlayableScriptSapInstruction instruction, PlayableScriptSapGridView gridView)
        {
            List<string> namesList = null;
            // The container type alone picks the mode: anything that is not a select container is
            // treated as unselect, and the caller has already narrowed that case to the deselect
            // container.
            bool isSelect = instruction is PlayableScriptSapGridSelectColumnsContainer;
            String actionDescription = isSelect ? "selecting" : "unselecting";
            try
            {
                namesList = GetSelectColumnsNamesList(instruction, isSelect);
                // An empty names list makes no connector call and ends in the failure result
                // below.
                if (namesList != null && namesList.Count > 0)
                {
                    sapGuiRecorderManager.IsCaptureScreenshots = false; //don't want to have screen shots during this action!
                    logger.Info("Setting IsCaptureScreenshots to false");
                    // The connector's return value decides the outcome; only true leads to Passed.
                    bool select = isSelect ?
                        sapGuiComConnectorService.SelectColumnInGrid(gridView.FieldDescriptor.GuiID, namesList) :
                        sapGuiComConnectorService.UnselectColumnInGrid(gridView.FieldDescriptor.GuiID, namesList);
                    if (select)
                    {
                        return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
                    }
                    else
                    {
                        logger.Error("error while " + actionDescription + " column in grid view: " + gridView + ", columns=" + namesList);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those thrown while building the names list, are logged and
                // end in the failure result.
                logger.ErrorException("error while " + actionDescription + " column in grid view: " + gridView + ", columns=" + namesList, ex);
            }
            finally
            {
                logger.Info("Setting IsCaptureScreenshots to true");
                // This finally runs on every path, including the Passed return and the empty-list
                // case, so capture is on afterwards whether or not it was switched off.
                sapGuiRecorderManager.IsCaptureScreenshots = true;
            }

            return ReturnErrorCannotSelectColumn();
        }

        private static InstructionExecutePluginResult ReturnErrorCannotSelectColumn()
        {
            // The message is filled with the Select string for both modes and for every failing
            // path.
            string errMsg = string.Format(CyvovelStrings.CannotSelectGridColumns, CyvovelStrings.Select);
            return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errMsg);
        }

        private List<string> GetSelectColumnsNamesList(PlayableScriptSapInstruction instruction, bool isSelect)
        {
            List<PlayableScriptBaseInstruction> selectColumnInstructionSet = GetInstructionSetColumnByType(instruction, isSelect);
            List<string> namesList = new List<string>();
            foreach (PlayableScriptBaseInstruction column in selectColumnInstructionSet)
            {
                // Entries that are not grid columns are skipped. Each column adds its technical
                // name, so a name that appears twice in the instruction is sent twice.
                PlayableScriptSapGridColumn sapColumn = column as PlayableScriptSapGridColumn;
                if (sapColumn != null)
                {
                    namesList.Add(sapColumn.FieldDescriptor.TechName);
                }
            }

            return namesList;
        }
    }
}
