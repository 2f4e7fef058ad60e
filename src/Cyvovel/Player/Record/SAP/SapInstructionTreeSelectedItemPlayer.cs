/*
 * Replays the selection of one item inside a SAP GUI tree node and reports Passed or Failed. The
 * public entry casts the generic instruction to a selected-item instruction. The tree manager
 * turns that instruction into node parameters, and the connector then selects the item identified
 * by the instruction's Key within the tree addressed by the parent tree's GUI ID.
 */
using NLog;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionTreeSelectedItemPlayer : ISapInstructionTreeSelectedItemPlayer
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly SapInstructionTreeManager treeManager;

        public SapInstructionTreeSelectedItemPlayer(ISapGuiComConnectorService sapGuiComConnectorService , SapInstructionTreeManager treeManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.treeManager                = treeManager;
        }

        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction , PlayableScriptSapStepContext stepContext)
        {
            // Callers must pass a PlayableScriptSapTreeSelectedItem, because any other type
            // becomes null here and the private overload dereferences it.
            return PlayInstruction(sapInstruction as PlayableScriptSapTreeSelectedItem);
        }

        private InstructionExecutePluginResult PlayInstruction(PlayableScriptSapTreeSelectedItem sapInstruction)
        {
            var itemNode    = treeManager.CreateTreeNodeParams(sapInstruction);
            var isSelected  = sapGuiComConnectorService.SetTreeSelectedNodeItem((sapInstruction.Parent as PlayableScriptSapTree).FieldDescriptor.GuiID , itemNode , sapInstruction.Key);

            logger.Info("select node item result=" + isSelected + ". itemNode=" + itemNode + ", itemKey=" + sapInstruction.Key);

            // A failed selection carries a localized message; a successful one carries none.
            var errorMsg = isSelected ? null : CyvovelStrings.CannotSelectedTreeItem;
            return new InstructionExecutePluginResult(isSelected ? InstructionRunStatus.Passed : InstructionRunStatus.Failed , errorMsg);
        }


    }
}
