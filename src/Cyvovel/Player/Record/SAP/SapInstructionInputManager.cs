/*
 * Fills one recorded SAP input field during playback and turns the outcome into a Passed or Failed
 * result with a message. FillField calls FillInputField, which gets the value through
 * SapInstructionPlayerUtil.GetValueOfField, hands it to SetInputValue and maps exceptions to a
 * FieldFillStatus. FillField then maps that status to a run status. SetInputValue chooses the
 * route by instruction kind: table cells go to the table manager, text edits go to the connector's
 * FillTextEdit, and other fields go to its FillField with parameters built from the field
 * descriptor.
 */
using WeltaRa.Data.Enums;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;
using System;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionInputManager
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept from construction, but every method below works through the comConnector argument
        /// it is given instead.
        /// </summary>
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        /// <summary>
        /// Used only in SetInputValue, to fill cells of table instructions.
        /// </summary>
        private readonly SapInstructionTableManager tableManager;
        public SapInstructionInputManager(ISapGuiComConnectorService sapGuiComConnectorService, SapInstructionTableManager tableManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.tableManager = tableManager;
        }

        /// <summary>
        /// Every failure reports Failed; only the message tells not-found, read-only and
        /// other errors apart.
        /// </summary>
        public InstructionExecutePluginResult FillField(ISapGuiComConnectorService comConnector, PlayableScriptSapInstruction instruction)
        {
            FieldFillStatus result = FillInputField(comConnector, instruction);
            // Only FILLED starts as success; the READ_ONLY case below may set it back to true.
            bool isSuccess = result == FieldFillStatus.FILLED;
            string errMsg = null;
            switch (result)
            {
                case FieldFillStatus.FILLED:
                    {
                        logger.Debug(result +" - "+ instruction.FieldDescriptor.Label);
                        errMsg = null;
                    }
                    break;
                case FieldFillStatus.NOT_FOUND:
                    {
                       logger.Warn(result + " - " + instruction.FieldDescriptor.Label);
                        errMsg = "Field wasn't found";
                    }
                    break;
                case FieldFillStatus.READ_ONLY:
                    {
                        // A read-only field passes when the instruction is an indirect input and
                        // then reports Passed with no message. A direct input reports Failed with
                        // "Field is read only".
                        isSuccess = instruction.IsIndirectInput;
                        if(!isSuccess)
                        {
                           logger.Warn("failed to fill value of indirect input " + instruction.FieldDescriptor.Label);
                        }
                        errMsg = isSuccess? null: "Field is read only";
                    }
                    break;
                // Reached for ERROR, which FillInputField returns for a null value, a false fill
                // result or any exception other than the two specific ones.
                default:
                    {
                        logger.Warn(result + " - " + instruction.FieldDescriptor.Label);
                        errMsg = "Unexpected error occured";
                    }
                    break;
            }
            return new InstructionExecutePluginResult(isSuccess ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, errMsg);
        }
        private FieldFillStatus FillInputField(ISapGuiComConnectorService comConnector, PlayableScriptSapInstruction instruction)
        {
            // The two specific catches come before the general one so that not-found and read-only
            // surface as their own statuses. Anything else is logged with its exception and
            // becomes ERROR.
            try
            {
                bool fillSuccess = false;
                // A null value means there is nothing to enter. The connector is not called, and
                // the status becomes ERROR rather than NOT_FOUND.
                string fillValue = SapInstructionPlayerUtil.GetValueOfField(instruction,null);
                if (fillValue != null)
                {                    
                    fillSuccess = SetInputValue(comConnector, instruction, fillValue);
                }
                return fillSuccess ? FieldFillStatus.FILLED : FieldFillStatus.ERROR;
            }
            catch (InputNotFoundException)
            {
               logger.Warn("cannot find input: " + instruction.FieldDescriptor.Label);
                return FieldFillStatus.NOT_FOUND;
            }
            catch (ReadOnlyFieldException)
            {
                logger.Warn("input is readonly: " + instruction.FieldDescriptor.Label);
                return FieldFillStatus.READ_ONLY;
            }
            catch (Exception e)
            {
                logger.ErrorException("error while filling input: " + instruction.FieldDescriptor.Label, e);
                return FieldFillStatus.ERROR;
            }
        }

        private bool SetInputValue(ISapGuiComConnectorService comConnector, PlayableScriptSapInstruction instruction, string value)
        {
            bool result;
            // Cells are checked first, so a cell instruction goes to the table manager whatever
            // its ElementType.
            if (instruction is PlayableScriptSapCell)
            {
                result = tableManager.FillCell(comConnector, instruction, value);
            }
            else if (instruction.ElementType == PlayableScriptElementType.TEXT_EDIT)
            {
                // The last argument says whether the player runs in outline launch mode, read from
                // the app context on each call.
                result = comConnector.FillTextEdit(instruction.FieldDescriptor.GuiID, value, LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode));
            }
            else
            {
                var fieldParams = SapInstructionPlayerUtil.CreateFieldParams(instruction, instruction.FieldDescriptor, null, 0);
                result = comConnector.FillField(fieldParams, value, LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode));
            }
            return result;
        }
    }
}
