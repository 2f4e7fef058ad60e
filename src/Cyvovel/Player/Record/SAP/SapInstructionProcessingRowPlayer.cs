/*
 * Replays a recorded list-processing row. It restores the recorded scroll positions and checks
 * that every non-checkbox field in the row currently shows the value the replay would enter. Only
 * then does it focus the row control, ticking it when it is a checkbox. Errors become a Failed
 * result with a reason rather than being thrown.
 */
using NLog;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionProcessingRowPlayer : ISapInstructionProcessingRowPlayer
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;

        public SapInstructionProcessingRowPlayer(ISapGuiComConnectorService sapGuiComConnectorService, ISapGuiRecorderManager sapGuiRecorderManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
        }

        /// <summary>
        /// The step context is not used; the instruction is cast to a processing row with as.
        /// </summary>
        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext)
        {
            return ProcessList(sapInstructionContainer as PlayableScriptSapProcessingRow);
        }

        /// <summary>
        /// Returns true when each non-checkbox field's on-screen value equals its replay value
        /// after trimming, compared case-sensitively. It stops at the first mismatch, and an empty
        /// list returns true. The foreach cast throws if an item is not a processing-row field.
        /// </summary>
        private bool ValidateRowValues(System.Collections.Generic.List<PlayableScriptBaseInstruction> listProcessingRow)
        {
            bool fillRow = true;
            foreach (PlayableScriptSapProcessingRowField item in listProcessingRow)
            {
                if (!sapGuiComConnectorService.IsCheckBox(item.FieldDescriptor.GuiID))
                {
                    string recordedValue = sapGuiComConnectorService.GetLabelValue(item.FieldDescriptor.GuiID);
                    string newValue = SapInstructionPlayerUtil.GetValueOfField(item, null);

                    // The first two checks handle one side being null. When both are null the
                    // values are treated as matching.
                    if ((newValue == null && recordedValue != null) || 
                        (newValue != null && recordedValue == null) ||
                        (newValue != null && recordedValue != null && !newValue.Trim().Equals(recordedValue.Trim())))
                    {
                        fillRow = false;
                        break;
                    }
                }
            }

            return fillRow;
        }

        private InstructionExecutePluginResult ProcessList(PlayableScriptSapProcessingRow listProcessingRow)
        {
            bool success = false;
            string failureReason = null;
            try
            {
                // Both scroll positions are applied before any field value is read from the
                // screen.
                sapGuiComConnectorService.SetVerticalScrollPosition(listProcessingRow.VerticalScrollPosition);
                sapGuiComConnectorService.SetHorizontalScrollPosition(listProcessingRow.HorizontalScrollPosition);
                // A mismatch leaves success false and failureReason null, so the result is Failed
                // with no reason.
                if (ValidateRowValues(listProcessingRow.InstructionsSet))
                {
                    sapGuiComConnectorService.SetFocusToControl(listProcessingRow.FieldDescriptor.GuiID);
                  
                    // A checkbox row is ticked by filling "True"; other rows are only focused.
                    if (sapGuiComConnectorService.IsCheckBox(listProcessingRow.FieldDescriptor.GuiID))
                        sapGuiComConnectorService.FillField(listProcessingRow.FieldDescriptor.GuiID, "True");
                    success = true;
                }
            }
            catch (InputNotFoundException)
            {
                failureReason = "cannot find list processing: " + listProcessingRow;
                logger.Warn(failureReason);
            }
            catch (ReadOnlyFieldException)
            {
                failureReason = "list processing is readonly: " + listProcessingRow;
                logger.Warn(failureReason);
            }
            catch (System.Exception exception)
            {
                failureReason = string.Format("error while filling  list processing: {0}", listProcessingRow);
                logger.ErrorException(failureReason, exception);
            }

            return new InstructionExecutePluginResult(success ? WeltaRa.Data.Enums.InstructionRunStatus.Passed : WeltaRa.Data.Enums.InstructionRunStatus.Failed, failureReason);
        }
    }
}
