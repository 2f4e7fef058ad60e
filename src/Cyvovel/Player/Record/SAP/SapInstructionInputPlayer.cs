/*
 * Adapts the input manager to the ISapInstructionInputPlayer interface. PlayInstruction logs the
 * start and end of a single FillField call made with the connector given at construction, and
 * returns its result unchanged. The step context is not used, and SetFocusToField has an empty
 * body.
 */
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionInputPlayer : ISapInstructionInputPlayer
    {
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly SapInstructionInputManager inputManager;
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public SapInstructionInputPlayer(ISapGuiComConnectorService sapGuiComConnectorService, SapInstructionInputManager inputManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.inputManager = inputManager;
        }
        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext)
        {
            // ParentStep is read without a null check, so the instruction must belong to a step;
            // the step is logged 1-based.
            logger.Info(string.Format("Starting to fill step data for step {0} instruction {1}", sapInstruction.ParentStep.Index+1, sapInstruction.Index));
            InstructionExecutePluginResult result = inputManager.FillField(sapGuiComConnectorService, sapInstruction);
            logger.Info(string.Format("Finished to fill step data for step {0} instruction {1}", sapInstruction.ParentStep.Index + 1, sapInstruction.Index));
            return result;
        }

        public void SetFocusToField(PlayableScriptFieldDescriptor fieldWithCursor, bool toActivateSap)
        {
        }
    }
}
