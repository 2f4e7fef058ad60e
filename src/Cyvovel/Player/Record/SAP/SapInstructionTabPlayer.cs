/*
 * Activates a recorded SAP GUI tab by its technical name through the shared player helper, and
 * returns that helper's result.
 */
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP {
    class SapInstructionTabPlayer : ISapInstructionTabPlayer {
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        
        public SapInstructionTabPlayer(ISapGuiComConnectorService sapGuiComConnectorService) {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
        }

        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext) {
            // Instructions that are not tabs fall through to a plain Passed result without
            // touching the GUI.
            PlayableScriptSapTab instruction = sapInstructionContainer as PlayableScriptSapTab;
            if (instruction != null) {
                return SapInstructionPlayerUtil.ActivateTab(sapGuiComConnectorService, instruction.FieldDescriptor.TechName);
            }
            return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Passed);
        }
    }
}
