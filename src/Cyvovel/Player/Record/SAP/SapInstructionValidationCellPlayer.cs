/*
 * Plays back validation of a single table cell by handing the comparison of recorded and current
 * values to the shared validation manager, with the override of the field turned off, and turns
 * any exception into a Failed result.
 */
using System;
using NLog;
using WeltaRa.Data.Enums;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Validate table cell fields
    /// </summary>
    internal class SapInstructionValidationCellPlayer : ISapInstructionValidationCellPlayer
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        /// <summary>
        /// Does the actual comparison; it reads cell values through its own table manager.
        /// </summary>
        private SapInstructionValidationManager sapInstructionValidationManager;

        public SapInstructionValidationCellPlayer(ISapGuiComConnectorService sapGuiComConnectorService,SapInstructionValidationManager sapInstructionValidationManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapInstructionValidationManager = sapInstructionValidationManager;
        }

        /// <summary>
        /// Verify actual value is as expected when recording
        /// </summary>
        /// <param name="sapInstruction"> Verification instruction</param>
        /// <param name="stepContext"> Step recording context</param>
        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext)
        {
            try
            {
                // A non-cell instruction becomes null here, and the exception that follows when
                // the manager reads it is caught below.
                var instruction = sapInstruction as PlayableScriptSapValidationCell;
                // With false, CompareFieldWithActualValue skips its branch that writes the
                // expected value into the field, so a mismatch is reported instead of corrected.
                var shouldOverride = false;
                return sapInstructionValidationManager.CompareFieldWithActualValue(instruction, shouldOverride);
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the result carries only a fixed
                // message that is not localized.
                logger.ErrorException("Unexpected error occured during validation" , ex);
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed , "Unexpected error occured during validation");
            }
        }


    }
}
