/*
 * Plays one recorded instruction by restoring a minimized client window, marking the run as in
 * progress, choosing a specialised player by the instruction's runtime type and handing the
 * instruction and step context to it. Seven players are held; the input player is the fallback for
 * types no test matches. Any exception thrown while choosing or playing is caught and becomes a
 * Failed result whose message depends on the exception type. The run flag is reset in every
 * outcome, so it is true only while a call is in progress.
 */
using EvleVio.Localization;
using Cyvovel.Player.SapGui;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using System;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Entry point for one recorded step instruction: picks the player for its type and turns any
    /// exception into a failed result.
    /// </summary>
    public class SapInstructionPlayer : ISapInstructionPlayer
    {
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapInstructionInputPlayer sapInstructionInputPlayer;
        private readonly ISapInstructionOperationPlayer sapInstructionOperationPlayer;
        private readonly ISapInstructionValidationPlayer sapInstructionValidationPlayer;
        private readonly ISapInstructionValidationCellPlayer sapInstructionValidationCellPlayer;
        private readonly ISapInstructionSystemMessageValidationPlayer sapInstructionSystemMessageValidationPlayer;
        private readonly ISapInstructionTreeSelectedItemPlayer sapInstructionTreeSelectedItemPlayer;
        private readonly ISapInstructionScreenPlayer sapInstructionScreenPlayer;
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts true and is set to false when each PlayInstruction call ends, so it is true only
        /// before the first call and during a call.
        /// </summary>
        private bool IsDuringRun = true;
        public SapInstructionPlayer(ISapGuiComConnectorService sapGuiComConnectorService,
            ISapInstructionInputPlayer sapInstructionInputPlayer, ISapInstructionOperationPlayer sapInstructionOperationPlayer,
            ISapInstructionValidationPlayer sapInstructionValidationPlayer, ISapInstructionValidationCellPlayer sapInstructionValidationCellPlayer,
            ISapInstructionSystemMessageValidationPlayer sapInstructionSystemMessageValidationPlayer,
            ISapInstructionTreeSelectedItemPlayer sapInstructionTreeSelectedItemPlayer, ISapInstructionScreenPlayer sapInstructionScreenPlayer)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapInstructionInputPlayer = sapInstructionInputPlayer;
            this.sapInstructionOperationPlayer = sapInstructionOperationPlayer;
            this.sapInstructionValidationPlayer = sapInstructionValidationPlayer;
            this.sapInstructionValidationCellPlayer = sapInstructionValidationCellPlayer;
            this.sapInstructionSystemMessageValidationPlayer = sapInstructionSystemMessageValidationPlayer;
            this.sapInstructionTreeSelectedItemPlayer = sapInstructionTreeSelectedItemPlayer;
            this.sapInstructionScreenPlayer = sapInstructionScreenPlayer;
        }

        /// <summary>
        /// stepContext is not read here; it goes unchanged to the chosen player.
        /// </summary>
        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext)
        {
            // A minimized client window is restored before each instruction is played.
            SapInstructionPlayerUtil.ActivateSapWindowIfMinimized(sapGuiComConnectorService);
            IsDuringRun = true;
            try
            {
                // FindPlayer always returns a player because of its fallback. Exceptions from the
                // chosen player, such as a failed cast inside it, reach the catch below instead of
                // the caller.
                return FindPlayer(sapInstruction).PlayInstruction(sapInstruction, stepContext);
            }
            catch (Exception e)
            {
                string errMsg;
                // Both branches of HandleRunException assign errMsg, so the Failed result always
                // carries a message.
                HandleRunException(e, out errMsg);
                return new InstructionExecutePluginResult(WeltaRa.Data.Enums.InstructionRunStatus.Failed, errMsg);
            }
            finally
            {
                // Cleared in finally, so the flag is reset even when the player throws.
                IsDuringRun = false;
            }
        }

        /// <summary>
        /// Type tests run in this order, and any type not listed falls back to the input player.
        /// </summary>
        private ISapInstructionPlayer FindPlayer(PlayableScriptSapInstruction sapInstruction)
        {
            // An instruction that passes several of these type tests goes to the first matching
            // player, so reordering the tests changes routing.
            if (sapInstruction is PlayableScriptSapOperationInstruction)
            {
                return sapInstructionOperationPlayer;
            }
            else if (sapInstruction is PlayableScriptSapValidationInstruction)
            {
                return sapInstructionValidationPlayer;
            }
            else if (sapInstruction is PlayableScriptSapValidationCell)
            {
                return sapInstructionValidationCellPlayer;
            }
            else if (sapInstruction is PlayableScriptSapSystemMessageInstruction)
            {
                return sapInstructionSystemMessageValidationPlayer;
            }
            else if (sapInstruction is PlayableScriptSapTreeSelectedItem)
            {
                return sapInstructionTreeSelectedItemPlayer;
            }
            else if (sapInstruction is PlayableScriptSapScreenInstruction)
            {
                return sapInstructionScreenPlayer;
            }
            // The fallback means an unrecognised instruction type is played as an input fill
            // rather than rejected.
            return sapInstructionInputPlayer;
        }

        /// <summary>
        /// A SapInstructionPlayerException carries a message fit to show, so it is passed on as is;
        /// any other exception is reported as a generic technical error and logged at error level.
        /// </summary>
        private void HandleRunException(Exception e, out string errorMsg)
        {
            // The is test also matches subclasses, so they keep their own message too.
            if (e is SapInstructionPlayerException)
            {
                errorMsg = e.Message;
                logger.InfoException("Step runner exception occured" , e);
            }
            else
            {
                // The exception's own message goes only to the log; the result carries the generic
                // localized text.
                errorMsg = CyvovelStrings.TechnicalError;
                logger.ErrorException("Technical error in step runner", e);
            }
        }
    }
}
