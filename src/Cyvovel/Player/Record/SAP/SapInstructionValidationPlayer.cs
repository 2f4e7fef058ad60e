/*
 * Checks a recorded SAP validation instruction against the live SAP screen and always reports the
 * outcome as an InstructionExecutePluginResult instead of throwing. PlayInstruction casts the
 * instruction, calls ValidateExpected, hands the resulting status to the highlight step and
 * returns the result. ValidateExpected restores a minimized SAP window and keeps the listener
 * flagged as running only while the comparison runs. The comparison itself is done by the
 * validation manager, always with isNewTransaction false. A missing field and any other error each
 * map to their own localized Failed message.
 */
using Cyvovel.Player.SapGui;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using NLog;
using SapGuiConnector;
using System;
using EvleVio.Localization;

using WeltaRa.Data.Enums;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionValidationPlayer : ISapInstructionValidationPlayer
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this player.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapListener sapListener;
        /// <summary>
        /// Does the actual field-against-screen comparison. It is set only in the constructor.
        /// </summary>
        private SapInstructionValidationManager sapInstructionValidationManager;

        public SapInstructionValidationPlayer(ISapGuiComConnectorService sapGuiComConnectorService,
            ISapListener sapListener, SapInstructionValidationManager sapInstructionValidationManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapListener = sapListener;
            this.sapInstructionValidationManager = sapInstructionValidationManager;
        }

        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext)
        {
            try
            {
                // If the instruction is not a validation instruction, the as cast yields null. An
                // exception raised while handling it is caught below and reported as Failed.
                PlayableScriptSapValidationInstruction sapValidationInstruction = sapInstruction as PlayableScriptSapValidationInstruction;
                InstructionExecutePluginResult instructionExecutePluginResult = ValidateExpected(sapValidationInstruction);
                HighlightFieldAccordingToResult(instructionExecutePluginResult.Status, sapValidationInstruction);
                return instructionExecutePluginResult;
            }
            catch (Exception e)
            {
                // Errors reaching this point are logged and turned into a Failed result, so the
                // caller never sees an exception from this method.
                logger.ErrorException("Unexpected error occured during validation", e);
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, "Unexpected error occured during validation");
            }
        }

        private void HighlightFieldAccordingToResult(InstructionRunStatus result, PlayableScriptSapValidationInstruction instruction)
        {
            if (result == InstructionRunStatus.Failed)
            {
            }
        }

        public void SetFocusToField(PlayableScriptFieldDescriptor fieldWithCursor, bool toActivateSap)
        {

        }

        public InstructionExecutePluginResult ValidateExpected(PlayableScriptSapValidationInstruction instruction)
        {
            try
            {
                SapInstructionPlayerUtil.ActivateSapWindowIfMinimized(sapGuiComConnectorService);
                // IsDuringRun is true only for the comparison. The finally block resets it even
                // when validation throws.
                sapListener.IsDuringRun = true;
                return validateOutputs(instruction);
            }
            finally
            {
                sapListener.IsDuringRun = false;
            }
        }  

        public InstructionExecutePluginResult validateOutputs(PlayableScriptSapValidationInstruction instruction)
        {
            // A validation started here is never treated as a new transaction.
            bool isNewTransaction = false;
            return ValidateOutput(instruction, isNewTransaction);
        }

        private InstructionExecutePluginResult ValidateOutput(PlayableScriptSapValidationInstruction instruction, bool isNewTransaction)
        {
            try
            {
                return sapInstructionValidationManager.CompareFieldWithActualValue(instruction, isNewTransaction);
            }
            catch (InputNotFoundException)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, CyvovelStrings.FieldNotFound);
            }
            catch (Exception)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, CyvovelStrings.ErrorValidatingOutput);
            }
        }

        /// <summary>
        /// If the connector throws, the error is logged and false is returned. A failed check
        /// therefore reads as "not in a modal window".
        /// </summary>
        private bool IsInModalWindow()
        {
            bool result = false;

            try
            {
                result = sapGuiComConnectorService.IsInModalWindow();
            }
            catch (Exception e)
            {
                logger.ErrorException("error while checking if in modal window", e);
            }

            return result;
        }
    }
}
