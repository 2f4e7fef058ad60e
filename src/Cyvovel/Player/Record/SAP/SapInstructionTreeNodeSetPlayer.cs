/*
 * Replays one recorded tree instruction against a SAP GUI tree control and turns the outcome into
 * a Passed or Failed plugin result. PlayInstructionSet hands the instruction to a type dispatcher,
 * which picks a handler for collapsing, expanding, selecting or deselecting nodes, or for
 * selecting or deselecting columns. Each handler builds parameters through the shared tree manager
 * and calls the COM connector service, and every call addresses the tree by the GUI ID of the
 * instruction's parent tree. Column and expand/collapse handlers call the connector once per item
 * and stop at the first failure, while node selection sends all nodes in a single call.
 */
using System;
using System.Collections.Generic;
using NLog;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionTreeNodeSetPlayer : ISapInstructionTreeNodeSetPlayer
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Format shared by every per-call log line: {0} receives the connector's boolean result
        /// and {1} the parameters or column name that were sent.
        /// </summary>
        private const string operation_log_message = "result={0}. Params = {1}";
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        /// <summary>
        /// Converts recorded tree nodes into connector parameters: one node at a time for expand
        /// and collapse, or as a list for select and deselect.
        /// </summary>
        private readonly SapInstructionTreeManager treeManager;

        public SapInstructionTreeNodeSetPlayer(ISapGuiComConnectorService sapGuiComConnectorService , SapInstructionTreeManager treeManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.treeManager                = treeManager;
        }

        /// <summary>
        /// errorMsg starts as null and is filled only by a handler that ran, so an instruction that
        /// matches no handler type gives a Failed result with a null message.
        /// </summary>
        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionSet , PlayableScriptSapStepContext stepContext)
        {
            string errorMsg = null;
            logger.Debug("running tree operation: " + sapInstructionSet);
            logger.Debug("operation type: " + sapInstructionSet.SubType);

            return new InstructionExecutePluginResult(PlayInstructionSetByType(sapInstructionSet , ref errorMsg) ? InstructionRunStatus.Passed : InstructionRunStatus.Failed , errorMsg);
        }

        /// <summary>
        /// Each cast that succeeds runs its handler, and that handler overwrites both isOk and
        /// errorMsg. If none of the six casts succeeds, false is returned and errorMsg is left as
        /// the caller passed it.
        /// </summary>
        private bool PlayInstructionSetByType(PlayableScriptSapInstruction sapInstructionSet , ref string errorMsg)
        {
            var isOk = false;
            

            var collapse = sapInstructionSet as PlayableScriptSapCollapseNodesContainer;
            if(collapse != null)
            {
                isOk = PlayCollapseNodeSet(collapse , out errorMsg);
            }

            var expand = sapInstructionSet as PlayableScriptSapExpandNodesContainer;
            if(expand != null)
            {
                isOk = PlayExpandNodeSet(expand , out errorMsg);
            }

            var select = sapInstructionSet as PlayableScriptSapSelectNodesContainer;
            if(select != null)
            {
                isOk = PlaySelectNodeSet(select , out errorMsg);
            }

            var unselect = sapInstructionSet as PlayableScriptSapDeselectNodesContainer;
            if(unselect != null)
            {
                isOk = PlayDeselectNodeSet(unselect , out errorMsg);
            }

            var unselectColumn = sapInstructionSet as PlayableScriptSapDeselectColumnsContainer;
            if(unselectColumn != null)
            {
                isOk = PlayDeselectColumnsSet(unselectColumn , out errorMsg);
            }

            var selectColumn = sapInstructionSet as PlayableScriptSapSelectColumnsContainer;
            if(selectColumn != null)
            {
                isOk = PlaySelectColumnsSet(selectColumn , out errorMsg);
            }
            return isOk;
        }
        /// <summary>
        ///     Deselect all columns given in the params.
        /// </summary>
        private bool PlayDeselectColumnsSet(PlayableScriptSapDeselectColumnsContainer sapInstructionSet , out string errorMsg)
        {
            var isOk = true;

            // Short-circuit: after the first failed column, isOk && skips the connector call for
            // every later column, so those columns are left untouched. An empty set leaves isOk
            // true and passes. This loop has no try/catch, so a connector exception propagates out
            // of PlayInstructionSet.
            foreach(PlayableScriptSapTreeColumn treeColumn in sapInstructionSet.InstructionsSet)
            {
                isOk = isOk && PlayDeselectColumns(sapInstructionSet , treeColumn);
            }

            errorMsg = isOk ? null : CyvovelStrings.CannotDeselectColumnsInTheTree;
            return isOk;
        }

        

        /// <summary>
        ///     Select all columns given in the params.
        /// </summary>
        private bool PlaySelectColumnsSet(PlayableScriptSapSelectColumnsContainer sapInstructionSet , out string errorMsg)
        {
            var isOk = true;

            // Same short-circuit rule as the deselect loop: columns after the first failure are
            // not sent, and an empty set passes.
            foreach(PlayableScriptSapTreeColumn treeColumn in sapInstructionSet.InstructionsSet)
            {
                isOk = isOk && PlaySelectColumns(sapInstructionSet , treeColumn);
            }

            errorMsg = isOk ? null : CyvovelStrings.CannotSelectColumnsInTheTree;
            return isOk;
        }

        /// <summary>
        ///     Collapse all nodes given in the params.
        /// </summary>
        private bool PlayCollapseNodeSet(PlayableScriptSapInstruction sapInstructionSet , out string errorMsg)
        {
            var isOk = true;
            // The try covers both the explicit foreach cast of each element to
            // PlayableScriptSapTreeNode and the connector calls, so any exception fails the whole
            // set with the collapse message.
            try
            {
                foreach(PlayableScriptSapTreeNode sapTreeNode in sapInstructionSet.InstructionsSet)
                {
                    // Nodes after the first failed collapse are not sent to the connector.
                    isOk = isOk && PlayCollapseNode(sapInstructionSet , sapTreeNode);
                }
            }
            catch(Exception ex)
            {
                logger.Error("Cannot collapse node " + sapInstructionSet.InstructionIndex , ex.Message);
                isOk = false;
            }

            errorMsg = isOk ? null : CyvovelStrings.CannotCollapseNodeInTheTree;
            return isOk;
        }

        /// <summary>
        ///     Expand all nodes given in the params.
        /// </summary>
        private bool PlayExpandNodeSet(PlayableScriptSapInstruction sapInstructionSet , out string errorMsg)
        {
            var isOk = true;
            try
            {
                foreach(PlayableScriptSapTreeNode sapTreeNode in sapInstructionSet.InstructionsSet)
                {
                    // Nodes after the first failed expand are not sent to the connector.
                    isOk = isOk && PlayExpandNode(sapInstructionSet , sapTreeNode);
                }
            }
            catch(Exception ex)
            {
                logger.Error("Cannot expand node " + sapInstructionSet.InstructionIndex , ex.Message);
                isOk = false;
            }

            errorMsg = isOk ? null : CyvovelStrings.CannotExpendNodeInTheTree;
            return isOk;

        }

        /// <summary>
        ///     Deselect all nodes given in the params.
        /// </summary>
        private bool PlayDeselectNodeSet(PlayableScriptSapInstruction sapInstructionSet , out string errorMsg)
        {
            bool isOk;
            try
            {
                // The whole node list goes to the connector in one call, so success or failure is
                // reported for the set as a whole, not per node.
                List<TreeNodeParams> paramsList = treeManager.CreateTreeNodeParamsList(sapInstructionSet.InstructionsSet);
                isOk = sapGuiComConnectorService.UnSelectTreeNodes(GetFieldDescriptorGuiId(sapInstructionSet) , paramsList);

                logger.Info(string.Format(operation_log_message , isOk , paramsList)); 
            }
            catch(Exception ex)
            {
                logger.Error("Cannot unselect node " + sapInstructionSet.InstructionIndex , ex.Message);
                isOk = false;
            }

            errorMsg = isOk ? null : CyvovelStrings.CannotDeselectNodeInTree;
            return isOk;
        }

        /// <summary>
        ///     Select all nodes given in the params.
        /// </summary>
        private bool PlaySelectNodeSet(PlayableScriptSapInstruction sapInstructionSet , out string errorMsg)
        {
            bool isOk;
            try
            {
                // As with deselection, every node is sent in one call and gets one shared result.
                List<TreeNodeParams> paramsList = treeManager.CreateTreeNodeParamsList(sapInstructionSet.InstructionsSet);
                isOk = sapGuiComConnectorService.SelectTreeNodes(GetFieldDescriptorGuiId(sapInstructionSet) , paramsList);

                logger.Info(string.Format(operation_log_message , isOk , paramsList));
            }
            catch(Exception ex)
            {
                logger.Error("Cannot select node " + sapInstructionSet.InstructionIndex , ex.Message);
                isOk = false;
            }

            errorMsg = isOk ? null : CyvovelStrings.CannotSelectNodeInTree;
            return isOk;
        }

        private bool PlayDeselectColumns(PlayableScriptSapInstruction sapInstructionSet , PlayableScriptSapTreeColumn treeColumn)
        {
            // Deselection reuses the connector's column-selection call with false as the flag;
            // PlaySelectColumns passes true to the same call.
            var isOk = sapGuiComConnectorService.SelectColumnInTree(GetFieldDescriptorGuiId(sapInstructionSet) , treeColumn.ColumnName , false);
            logger.Info(string.Format(operation_log_message , isOk , treeColumn.ColumnName));
            return isOk;
        }

        private bool PlaySelectColumns(PlayableScriptSapInstruction sapInstructionSet , PlayableScriptSapTreeColumn treeColumn)
        {
            var isOk = sapGuiComConnectorService.SelectColumnInTree(GetFieldDescriptorGuiId(sapInstructionSet) , treeColumn.ColumnName , true);
            logger.Info(string.Format(operation_log_message , isOk , treeColumn.ColumnName));
            return isOk;
        }


        private bool PlayExpandNode(PlayableScriptSapInstruction sapInstructionSet , PlayableScriptSapTreeNode expandedNode)
        {
            var treeNodeParams  = treeManager.CreateTreeNodeParams(expandedNode);
            // true asks the connector to expand; PlayCollapseNode sends false to the same call.
            var isOk            = sapGuiComConnectorService.ExpandOrCollapseTreeNode(GetFieldDescriptorGuiId(sapInstructionSet) , treeNodeParams , true);

            logger.Info(string.Format(operation_log_message , isOk , treeNodeParams));
            return isOk;
        }



        private bool PlayCollapseNode(PlayableScriptSapInstruction sapInstructionSet , PlayableScriptSapTreeNode collapsedNode)
        {
            var treeNodeParams = treeManager.CreateTreeNodeParams(collapsedNode);
            var isOk = sapGuiComConnectorService.ExpandOrCollapseTreeNode(GetFieldDescriptorGuiId(sapInstructionSet) , treeNodeParams , false);

            logger.Info(string.Format(operation_log_message , isOk , treeNodeParams));
            return isOk;
        }

        private static string GetFieldDescriptorGuiId(PlayableScriptSapInstruction sapInstructionSet)
        {
            // Precondition: the instruction's Parent must be a PlayableScriptSapTree, otherwise
            // the as cast yields null and reading FieldDescriptor throws. The GUI ID is looked up
            // again for every node or column.
            return (sapInstructionSet.Parent as PlayableScriptSapTree).FieldDescriptor.GuiID;
        }
    }
}
