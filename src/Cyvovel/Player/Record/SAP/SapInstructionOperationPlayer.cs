/*
 * Plays back one recorded SAP operation instruction and reports Passed, Failed or SkippedByUser
 * with a localized message from CyvovelStrings. PlayInstruction casts the instruction, logs it,
 * clears highlights and restores the cursor field, then RunOperationByType dispatches on
 * OperationType to one handler. Instructions of no listed type are run by their ok-code, except
 * the "/4" code, which is skipped. Tree, grid and input operations lean on the injected tree,
 * table and input managers, and connector commands are built from the instruction's GuiCommands by
 * CreateCommandParams. The GUI, toolbar, tree, grid and default handlers catch any exception and
 * report Failed.
 */
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using WeltaRa.Text;
using Cyvovel.Player.SapGui;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;
using System;
using System.Collections.Generic;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays recorded operations such as buttons, menus, toolbars, tabs, trees and grids, and
    /// returns Passed or Failed with a readable reason.
    /// </summary>
    public class SapInstructionOperationPlayer : ISapInstructionOperationPlayer
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        /// <summary>
        /// Passed to the table manager for grid row focusing and not used otherwise.
        /// </summary>
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;
        /// <summary>
        /// Used only by the grid handler, to focus the recorded row before the grid commands run.
        /// </summary>
        private readonly SapInstructionTableManager tableManager;
        private readonly SapInstructionInputManager inputManager;
        /// <summary>
        /// Turns recorded tree node data into TreeNodeParams for the tree handler.
        /// </summary>
        private readonly SapInstructionTreeManager treeManager;
        public SapInstructionOperationPlayer(ISapGuiComConnectorService sapGuiComConnectorService, ISapGuiRecorderManager sapGuiRecorderManager, 
                                    SapInstructionTableManager tableManager, SapInstructionInputManager inputManager, SapInstructionTreeManager treeManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
            this.tableManager = tableManager;
            this.inputManager = inputManager;
            this.treeManager = treeManager;
        }

        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext)
        {
            // This is a direct cast, so anything other than an operation instruction throws
            // InvalidCastException here, before any logging.
            PlayableScriptSapOperationInstruction instructionOperation = (PlayableScriptSapOperationInstruction)sapInstruction;
            // This is the 1-based step number for the log, or -1 when the instruction has no
            // parent step; a step with Index 2 is logged as step 3.
            int parentIndex = (instructionOperation.ParentStep != null) ? instructionOperation.ParentStep.Index + 1 : -1;
            string msg = (parentIndex < 0) ?
                string.Format("run instruction operation {0} ", instructionOperation.Index) :
                string.Format("run instruction operation {0} for step {1}", instructionOperation.Index, parentIndex);
            logger.Info(msg);

            // Highlights are cleared and focus is put on the recorded cursor field before
            // dispatch, so every operation type starts from that state.
            HighlightsHandler.getInstance().ClearHighlights();
            SapInstructionPlayerUtil.SetFocusToFieldWithCursor(sapGuiComConnectorService, instructionOperation, instructionOperation.FieldWithCursor);
            return RunOperationByType(instructionOperation);
        }

        private InstructionExecutePluginResult RunOperationByType(PlayableScriptSapOperationInstruction instructionOperation)
        {
            InstructionExecutePluginResult result = null;
            // The ok-code matters only when OperationType matches none of the branches below.
            string okCode = instructionOperation.SapOkCode;
            logger.Debug("running operation with OKCODE=" + okCode);
            // Types are checked in a fixed order and the first match wins, so an instruction of a
            // listed type never reaches the ok-code branches.
            if (instructionOperation.OperationType == PlayableScriptOperationType.GUI)
            {
                result = PlayGuiOperation(instructionOperation);
            }
            else if (instructionOperation.OperationType == PlayableScriptOperationType.GRID_VIEW)
            {
                result = PlayGridViewOperation(instructionOperation);
            }
            else if (instructionOperation.OperationType == PlayableScriptOperationType.TREE)
            {
                result = PlayTreeOperation(instructionOperation);
            }
            else if (instructionOperation.OperationType == PlayableScriptOperationType.TOOLBAR)
            {
                result = PlayToolbarOperation(instructionOperation);
            }
            else if (instructionOperation.OperationType == PlayableScriptOperationType.MENU)
            {
                result = PlayMenuOperation(instructionOperation);
            }
            else if (instructionOperation.OperationType == PlayableScriptOperationType.INPUT)
            {
                result = PlayInputOperation(instructionOperation);
            }
            else if (instructionOperation.OperationType  == PlayableScriptOperationType.TAB)
            {
                result = PlayTabOperation(instructionOperation);
            }
            else if (!"/4".Equals(okCode))// ignore operation of kind F4 (search in table by value)
            {
                result = PlayDefaultOperation(instructionOperation, okCode);
            }
            else
            {
                // Logs the raw step Index, not the 1-based number that PlayInstruction logs.
                logger.Warn(string.Format("ignoring F4-operation in step {0} instruction {1}", (instructionOperation.ParentStep != null) ? instructionOperation.ParentStep.Index : -1, instructionOperation.Index));
                // Returns SkippedByUser with no message, neither Passed nor Failed.
                result = new InstructionExecutePluginResult(InstructionRunStatus.SkippedByUser, null);
            }
            return result;
        }

        private InstructionExecutePluginResult PlayTabOperation(PlayableScriptSapOperationInstruction instructionOperation)
        {
            var tabName = instructionOperation.TabName;
            // Passes the result of activating the tab by name straight through.
            return SapInstructionPlayerUtil.ActivateTab(sapGuiComConnectorService, tabName);
        }

        private InstructionExecutePluginResult PlayInputOperation(PlayableScriptSapOperationInstruction instructionOperation)
        {
            // Input operations share the input manager's FillField, so they get the same statuses
            // and messages as input instructions.
            return inputManager.FillField(sapGuiComConnectorService, instructionOperation);
        }
        
        private InstructionExecutePluginResult PlayMenuOperation(PlayableScriptSapOperationInstruction menuOperation)
        {
            bool result = false;
            logger.Debug("running menu operation, item positions: " + StringUtils.listToString(menuOperation.ItemPositions) 
                            + ", item descriptions: " + StringUtils.listToString(menuOperation.ItemDescriptions));
            // The click is tried only when descriptions were recorded; without them, only the
            // ok-code fallback below can pass.
            if (menuOperation.ItemDescriptions.Count > 0)
            {
                try
                {
                    // Only the last recorded item id is passed, or null when none were recorded;
                    // the positions and descriptions go along as full lists.
                    string itemId = (menuOperation.ItemIds.Count > 0) ? menuOperation.ItemIds[menuOperation.ItemIds.Count-1] : null;
                    result = sapGuiComConnectorService.ClickMenuItem(itemId, menuOperation.ItemPositions, menuOperation.ItemDescriptions);
                }
                catch (InputNotFoundException)
                {
                   // Only InputNotFoundException is caught here, so any other exception from
                   // ClickMenuItem leaves this method.
                   logger.Warn("cannot find menu items in instruction " + menuOperation.InstructionIndex);
                }
            }
            else
            {
                logger.Warn("no menu-item positions were found in menu-operation of instruction " + menuOperation.InstructionIndex ) ;
            }
            // When the click failed or was not tried and an ok-code exists, the result of sending
            // it decides the outcome. With an empty ok-code, the step fails with
            // CannotFindMenuItem.
            if(!result && !string.IsNullOrEmpty(menuOperation.SapOkCode))
            {
                logger.Warn("running menu operation with ok-code " + menuOperation.SapOkCode);
                result = sapGuiComConnectorService.SendCommand(menuOperation.SapOkCode);
            }
            string errMsg = result ? null : CyvovelStrings.CannotFindMenuItem;
            return new InstructionExecutePluginResult(result ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }

        private InstructionExecutePluginResult PlayToolbarOperation(PlayableScriptSapOperationInstruction toolbarOperation)
        {
            bool result;
            string errMsg;
            // Any exception, including one raised while building the commands, is logged and
            // reported as Failed with the toolbar message.
            try
            {
                logger.Debug("running toolbar operation: " + toolbarOperation);
                List<CommandParams> commands = CreateCommandParams(toolbarOperation);
                result = sapGuiComConnectorService.RunToolbarOperation(commands, toolbarOperation.GuiComponentId, toolbarOperation.ContextMenuItemPath);
            }
            catch (Exception e)
            {
               logger.Error("Exception when play toolbar operation " + toolbarOperation.InstructionIndex, e.Message);
                result = false;
            }
            errMsg = result ? null : CyvovelStrings.FailedPressButtonWithToolbar;
            return new InstructionExecutePluginResult(result ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }

        private InstructionExecutePluginResult PlayTreeOperation(PlayableScriptSapOperationInstruction treeOperation)
        {
           logger.Debug("running tree operation: " + treeOperation);
            // Starts true so that, when there is no item key, RunTreeOperation alone decides the
            // result.
            bool result = true;
            string errMsg;
            try
            {
                var commands = CreateCommandParams(treeOperation);
                var nodeData = treeOperation.TreeNodeData;
                TreeNodeParams node = treeManager.CreateTreeNodeParams(nodeData);
                // The parent is cast with as, so a parent that is not a PlayableScriptSapTree
                // makes the TopNode read throw, and the catch below turns that into Failed.
                var topNode = (treeOperation.Parent as PlayableScriptSapTree).TopNode;
                TreeNodeParams parent = treeManager.CreateTreeNodeParams(topNode);

                if (!string.IsNullOrEmpty(treeOperation.TreeNodeItemKey))
                {
                    result = sapGuiComConnectorService.SetTreeSelectedNodeItem(treeOperation.GuiComponentId, node, treeOperation.TreeNodeItemKey);

                }
                // If selecting the item key returned false, && skips RunTreeOperation and the step
                // fails.
                result = result && sapGuiComConnectorService.RunTreeOperation(commands, treeOperation.GuiComponentId, node, parent);
            }
            catch (Exception)
            {
                // Any exception is reported as CannotFindItemInTheTree without being logged.
                result = false;
            }
            errMsg = result ? null : CyvovelStrings.CannotFindItemInTheTree;
            return new InstructionExecutePluginResult(result ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }

        private InstructionExecutePluginResult PlayGridViewOperation(PlayableScriptSapOperationInstruction gridOperation)
        {
            logger.Debug("running grid operation: " + gridOperation);
            bool result = false;
            string errMsg;
            try
            {
                // Row focusing runs only when focused cells were recorded; a null TableData, or a
                // null or empty FocusedCells, skips it.
                if (gridOperation.TableData != null && gridOperation.TableData.FocusedCells != null 
                            && gridOperation.TableData.FocusedCells.Count > 0)
                {

                    // FieldWithCursor is dereferenced here, so it must be set whenever focused
                    // cells exist.
                    result = tableManager.SetGridViewFocusRow(sapGuiRecorderManager,
                                            gridOperation.FieldWithCursor.TechName,
                                            gridOperation.TableData.FocusedCells,
                                            gridOperation.TableData.GridGuiId,
                                            gridOperation.TableData.CorrelationColumn);
                    // A failed row focus returns at once, without running the grid commands.
                    if (!result)
                    {
                        errMsg = CyvovelStrings.CannotFindRowInTable;
                        return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errMsg);
                    }
                }
                List<CommandParams> commands = CreateCommandParams(gridOperation);
                // The final argument is true only when the row focus above ran and succeeded, and
                // false when no focused cells were recorded.
                result = sapGuiComConnectorService.RunGridViewOperation(commands, gridOperation.GuiComponentId, 
                                    gridOperation.GridViewRowIndex, gridOperation.GridViewColumnName, result);
            }
            catch (Exception e)
            {
               logger.Error("Exception when play grid operation" + gridOperation.InstructionIndex, e.Message);
                result = false;
            }
            // Any failure of the grid command also reports CannotFindRowInTable.
            errMsg = result ? null : CyvovelStrings.CannotFindRowInTable;
            return new InstructionExecutePluginResult(result ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }

        private InstructionExecutePluginResult PlayGuiOperation(PlayableScriptSapOperationInstruction instructionOperation)
        {
            logger.Debug("running GUI operation: " + instructionOperation);
            bool result;
            string errMsg;
            try
            {
                // Commands are built before the skip check, so an exception while building them
                // fails the step even for a skippable operation.
                var commands = CreateCommandParams(instructionOperation);
                if (!ToSkipOperation(instructionOperation))
                {
                    result = sapGuiComConnectorService.RunGuiOperation(commands, instructionOperation.GuiComponentId);
                }
                else
                {
                   logger.Info("Skipping GUI operation: " + instructionOperation);
                    // A skipped operation counts as Passed without any call to the connector.
                    result = true;
                }
            }
            catch (Exception e)
            {
               logger.Error("Exception when play gui operation " + instructionOperation.InstructionIndex, e.Message);
                result = false;
            }
            errMsg = result ? null : CyvovelStrings.CannotPressOnItem;
            return new InstructionExecutePluginResult(result ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }

        private InstructionExecutePluginResult PlayDefaultOperation(PlayableScriptSapOperationInstruction instructionOperation, string okCode)
        {
            bool result;
            string errMsg;
            try
            {
                string type = instructionOperation.GuiComponentType;
                // There are three routes, tried in order. First, press the button on a cell when
                // the button is the table field with the cursor inside a loop table. Otherwise,
                // run the ok-code by technical name when a component type was recorded. Otherwise,
                // send the ok-code as a plain command. IsLoopTable is evaluated only after the
                // other two conditions hold.
                if (instructionOperation.ButtonIsTableFieldWithCursor && instructionOperation.FieldWithCursor !=null && IsLoopTable(instructionOperation))
                {
                    // The field params come from FieldDescriptor, with the same null and 0
                    // arguments the input manager uses.
                    SapGuiConnector.FieldParams fieldParams = SapInstructionPlayerUtil.CreateFieldParams(instructionOperation, instructionOperation.FieldDescriptor, null, 0);
                    result = sapGuiComConnectorService.PressButtonOnCell(fieldParams, okCode);
                }
                else if (type != null)
                {
                    result = sapGuiComConnectorService.RunCommandByTechnicalName(okCode, type);
                }   
                else
                {
                     
                    result = sapGuiComConnectorService.SendCommand(okCode);
                }
            }
            catch (Exception e)
            {
               logger.Error("Exception when play operation " + instructionOperation.InstructionIndex, e.Message);
                result = false;
            }

            errMsg = result ? null : CyvovelStrings.CannotPressOnItem;
            return new InstructionExecutePluginResult(result ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }

        private bool IsLoopTable(PlayableScriptSapOperationInstruction instructionOperation)
        {
            // Returns false when no parent of type PlayableScriptSapTable is found, since the as
            // cast then yields null.
            PlayableScriptSapTable tableInstruction = SapInstructionPlayerUtil.FindInstructionParentBytype(instructionOperation, typeof(PlayableScriptSapTable)) as PlayableScriptSapTable;
            return tableInstruction!=null && tableInstruction.IsLoopTable;
        }

        private bool ToSkipOperation(PlayableScriptSapOperationInstruction operation)
        {
            bool result = false;
            // Skips only when there is exactly one command and its method name matches one of the
            // four names below, ignoring case under the current culture. A maximize followed by
            // any other command still runs.
            if(operation.GuiCommands.Count == 1)
            {
                string method = operation.GuiCommands[0].MethodName;
                if (string.Equals(method, "resizeWorkingPane", StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(method, "maximize", StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(method, "restore", StringComparison.CurrentCultureIgnoreCase)
                    || string.Equals(method, "iconify", StringComparison.CurrentCultureIgnoreCase))
                {
                    result = true;
                }
            }
            return result;
        }

        private List<CommandParams> CreateCommandParams(PlayableScriptSapOperationInstruction guiOperation)
        {
            // Builds one CommandParams per recorded GuiCommand, in order, keeping the method name
            // and parameters; no commands gives an empty list.
            List<CommandParams> commands = new List<CommandParams>();
            foreach (PlayableScriptGuiCommand command in guiOperation.GuiCommands)
            {
                CommandParams commandParams = new CommandParams(command.MethodName, command.Parameters);
                commands.Add(commandParams);
            }
            return commands;
        }
    }
}
