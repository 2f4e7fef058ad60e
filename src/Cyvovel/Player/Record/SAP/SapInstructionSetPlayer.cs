/*
 * Sends one SAP GUI instruction to the player that handles its concrete type, after first bringing
 * forward a minimized SAP window. Dispatch uses ordered type checks, and an instruction that
 * matches no check throws NotSupportedException. PlayInstructionSet catches every exception from
 * dispatch and play and turns it into a Failed result. A SapInstructionPlayerException keeps its
 * own message, while any other exception gets the generic technical error text. IsDuringRun is set
 * for the length of each call and cleared in a finally block.
 */
using System;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using Cyvovel.Player.SapGui;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    ///     Play SAP GUI dialog instruction sets.
    /// </summary>
    public class SapInstructionSetPlayer : ISapInstructionSetPlayer
    {
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapInstructionSelectionPlayer sapInstructionSelectionPlayer;
        private readonly ISapInstructionTreeNodeSetPlayer sapInstructionTreeNodeSetPlayer;
        private readonly ISapInstructionProcessingRowPlayer sapInstructionProcessingRowPlayer;
        private readonly ISapInstructionGridOperationPlayer sapInstructionGridOperationPlayer;
        private readonly ISapInstructionTabPlayer sapInstructionTabPlayer;
        private readonly ISapInstructionFocusCellPlayer sapInstructionFocusCellPlayer;
        private readonly ISapInstructionValidationRowPlayer sapInstructionValidationRowPlayer;
        private readonly ISapInstructionGridSelectColumnPlayer sapInstructionGridSelectColumnPlayer;
        /// <summary>
        /// Set to true at the start of each call and back to false in the finally block, even when
        /// the call fails.
        /// </summary>
        private bool IsDuringRun = true;

        public SapInstructionSetPlayer(ISapGuiComConnectorService sapGuiComConnectorService,
            ISapInstructionTreeNodeSetPlayer sapInstructionTreeNodeSetPlayer,
            ISapInstructionProcessingRowPlayer sapInstructionProcessingRowPlayer,
            ISapInstructionSelectionPlayer sapInstructionSelectionPlayer,
            ISapInstructionGridOperationPlayer sapInstructionGridOperationPlayer,
            ISapInstructionFocusCellPlayer sapInstructionFocusCellPlayer,
            ISapInstructionTabPlayer sapInstructionTabPlayer,
            ISapInstructionValidationRowPlayer sapInstructionValidationRowPlayer,
            ISapInstructionGridSelectColumnPlayer sapInstructionGridSelectColumnPlayer)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapInstructionTreeNodeSetPlayer = sapInstructionTreeNodeSetPlayer;
            this.sapInstructionSelectionPlayer = sapInstructionSelectionPlayer;
            this.sapInstructionGridOperationPlayer = sapInstructionGridOperationPlayer;
            this.sapInstructionTabPlayer = sapInstructionTabPlayer;
            this.sapInstructionProcessingRowPlayer = sapInstructionProcessingRowPlayer;
            this.sapInstructionFocusCellPlayer = sapInstructionFocusCellPlayer;
            this.sapInstructionValidationRowPlayer = sapInstructionValidationRowPlayer;
            this.sapInstructionGridSelectColumnPlayer = sapInstructionGridSelectColumnPlayer;
        }


        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionSet, PlayableScriptSapStepContext stepContext)
        {
            // Runs outside the try block, so an exception while activating the window reaches the
            // caller instead of becoming a Failed result.
            SapInstructionPlayerUtil.ActivateSapWindowIfMinimized(sapGuiComConnectorService);
            IsDuringRun = true;
            InstructionExecutePluginResult result;
            try
            {
                // A NotSupportedException from FindPlayer is caught below and reported with the
                // generic technical error message.
                var player = FindPlayer(sapInstructionSet);
                result = player.PlayInstructionSet(sapInstructionSet, stepContext);
            }
            catch (Exception e)
            {
                string errorMsg;
                HandleRunException(e, out errorMsg);
                result = new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMsg);
            }
            finally
            {
                IsDuringRun = false;
            }
            return result;
        }

        private ISapInstructionSetPlayer FindPlayer(PlayableScriptSapInstruction sapInstruction)
        {
            // Checks run in order and the first match wins, so a type that passes more than one
            // check goes to the earliest player listed.
            if (sapInstruction is PlayableScriptSapProcessingRow)
            {
                return sapInstructionProcessingRowPlayer;
            }
            if (sapInstruction is PlayableScriptSapCollapseNodesContainer)
            {
                return sapInstructionTreeNodeSetPlayer;
            }
            if (sapInstruction is PlayableScriptSapExpandNodesContainer)
            {
                return sapInstructionTreeNodeSetPlayer;
            }
            // Plain select and deselect column containers go to the tree node player, while the
            // grid column containers further down go to the grid column player.
            if (sapInstruction is PlayableScriptSapDeselectColumnsContainer)
            {
                return sapInstructionTreeNodeSetPlayer;
            }
            if (sapInstruction is PlayableScriptSapSelectColumnsContainer)
            {
                return sapInstructionTreeNodeSetPlayer;
            }
            if (sapInstruction is PlayableScriptSapSelectNodesContainer)
            {
                return sapInstructionTreeNodeSetPlayer;
            }
            if (sapInstruction is PlayableScriptSapDeselectNodesContainer)
            {
                return sapInstructionTreeNodeSetPlayer;
            }
            // Both select and deselect row containers pass this base-type check and go to the
            // selection player, which branches on the container type itself.
            if (sapInstruction is PlayableScriptSapSelectDeselectRowsContainer)
            {
                return sapInstructionSelectionPlayer;
            }
            if (sapInstruction is PlayableScriptSapGridSelectColumnsContainer)
            {
                return sapInstructionGridSelectColumnPlayer;
            }
            if (sapInstruction is PlayableScriptSapGridDeselectColumnsContainer)
            {
                return sapInstructionGridSelectColumnPlayer;
            }
            // This check comes after every container check above, so an instruction that also
            // matches one of those containers never reaches the grid operation player.
            if (sapInstruction is PlayableScriptSapOperationInstruction)
            {
                return sapInstructionGridOperationPlayer;
            }
            if (sapInstruction is PlayableScriptSapFocusCellInstruction)
            {
                return sapInstructionFocusCellPlayer;
            }
            if (sapInstruction is PlayableScriptSapTab)
            {
                return sapInstructionTabPlayer;
            }
            if (sapInstruction is PlayableScriptSapValidationRow)
            {
                return sapInstructionValidationRowPlayer;
            }
            throw new NotSupportedException();
        }

        private void HandleRunException(Exception e, out string errorMsg)
        {
            // A SapInstructionPlayerException is logged at info level and its message goes
            // straight into the result. Any other exception is logged as an error and replaced
            // with the localized technical error text.
            if (e is SapInstructionPlayerException)
            {
                errorMsg = e.Message;
                logger.InfoException("Step runner exception occured", e);
            }
            else
            {
                errorMsg = CyvovelStrings.TechnicalError;
                logger.ErrorException("Technical error in step runner", e);
            }
        }
    }

}
