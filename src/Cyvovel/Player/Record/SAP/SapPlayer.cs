/*
 * Drives SAP playback for one instruction at a time and prepares each step before its activity and
 * expected phases run. An instruction goes to the set player when it is a container and to the
 * single-instruction player otherwise. Its hidden instructions then run through the same path, and
 * any failure among them turns the visible result into Failed. Start, restart, stop and
 * bring-to-front are passed to the GUI player manager together with the shared listener. The
 * pre-step hooks clear highlights and require an attached SAP session, throwing when there is
 * none. They then rebuild toggle state from the step's recorded screen data, and the activity hook
 * also restores user parameters.
 */
using Cyvovel.Player.SapGui;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.Interfaces.SapPlayer;
using System;
using WeltaRa;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using NLog;

namespace Cyvovel.Player.Record.SAP
{
    public class SapPlayer : ISapPlayer
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SapInstructionPlayer sapInstructionPlayer;
        private readonly SapInstructionSetPlayer sapInstructionSetPlayer;
        private readonly SapGuiPlayerManager sapGuiPlayerManager;
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly SapRecordingMessagesHandler sapRecordingMessagesHandler;
        private readonly ISapListener sapListener;
        private readonly SapUserParametersManager sapUserParametersManager;

        public SapPlayer(SapInstructionPlayer sapInstructionPlayer,
            SapInstructionSetPlayer sapInstructionSetPlayer,
            SapGuiPlayerManager sapGuiPlayerManager,
            ISapGuiComConnectorService sapGuiComConnectorService,
            SapRecordingMessagesHandler sapRecordingMessagesHandler,
            ISapListener sapListener,
            SapUserParametersManager sapUserParametersManager)
        {
            this.sapInstructionPlayer = sapInstructionPlayer;
            this.sapInstructionSetPlayer = sapInstructionSetPlayer;
            this.sapGuiPlayerManager = sapGuiPlayerManager;
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapRecordingMessagesHandler = sapRecordingMessagesHandler;
            this.sapListener = sapListener;
            this.sapUserParametersManager = sapUserParametersManager;
        }

        /// <summary>
        /// The main instruction runs first. Hidden instructions run even when it failed. Only
        /// Status is overwritten, so the main result's message is kept. Example: main Passed plus a
        /// failing hidden instruction gives a result with status Failed.
        /// </summary>
        public InstructionExecutePluginResult ExecuteInstruction(PlayableScriptBaseInstruction instruction, PlayableScriptSapStepContext stepContext)
        {
            InstructionExecutePluginResult result = ExecuteInstructionByType(instruction, stepContext);

            if (ExecuteHiddenInstructions(instruction, stepContext) == InstructionRunStatus.Failed)
            {
                result.Status = InstructionRunStatus.Failed;
            }

            return result;
        }

        private InstructionExecutePluginResult ExecuteInstructionByType(PlayableScriptBaseInstruction instruction, PlayableScriptSapStepContext stepContext)
        {
            InstructionExecutePluginResult result;
            // The instruction is cast with as. An instruction that is not a SAP instruction
            // reaches the player as null.
            if (instruction.IsContainer)
            {
                result = sapInstructionSetPlayer.PlayInstructionSet(instruction as PlayableScriptSapInstruction, stepContext);
            }
            else
            {
                result = sapInstructionPlayer.PlayInstruction(instruction as PlayableScriptSapInstruction, stepContext);
            }

            return result;
        }

        /// <summary>
        /// Each executable hidden instruction takes its owner's ParentStep and then goes through
        /// ExecuteInstruction. Nested hidden sets are therefore handled recursively. Every
        /// instruction runs even after one fails, and the method returns Failed if any of them
        /// failed. Non-executable entries are skipped.
        /// </summary>
        private InstructionRunStatus ExecuteHiddenInstructions(PlayableScriptBaseInstruction instruction, PlayableScriptSapStepContext stepContext)
        {
            InstructionRunStatus result = InstructionRunStatus.Passed;

            if (instruction.HiddenInstructionsSet != null)
            {
                foreach (PlayableScriptBaseInstruction hiddenInstruction in instruction.HiddenInstructionsSet)
                {
                    if (hiddenInstruction.IsExecutable)
                    {
                        hiddenInstruction.ParentStep = instruction.ParentStep;
                        if (ExecuteInstruction(hiddenInstruction, stepContext).Status == InstructionRunStatus.Failed)
                        {
                            result = InstructionRunStatus.Failed;
                        }
                    }
                }
            }

            return result;
        }

        public string GetEnviorementDetails()
        {
            return sapGuiComConnectorService.GetEnvironmentDetails();
        }

        public void StartPlay()
        {
            sapGuiPlayerManager.StartPlay(sapListener);
        }

        public void BringToFront()
        {
            sapGuiPlayerManager.BringToFront();
        }

        public void RestartPlayer()
        {
            logger.Debug("Start RestartPlayer())");
            sapGuiPlayerManager.RestartPlayer(sapListener);
            logger.Info("Finished RestartPlayer()");
        }

        public void Stop()
        {
            logger.Debug("Start ShutDown()");
            // Stopping shuts the player down through the manager with the same listener that
            // StartPlay used.
            sapGuiPlayerManager.shutdownPlayer(sapListener);
            logger.Info("Finished ShutDown()");
        }

        public void PreActivity(PlayableScriptStep step)
        {
        }

        public void PreExpected(PlayableScriptStep step)
        {
        }

        /// <summary>
        /// Steps run in this order: clear highlights, then check the session. A missing session
        /// throws SapInstructionPlayerException, so nothing after that runs. The first-activity
        /// check happens before the step context is tested for null.
        /// </summary>
        public void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
            PlayableScriptStep sapStep = instruction.ParentStep;

            HighlightsHandler.getInstance().ClearHighlights();
            ValidateSapSession();

            bool firstInstructionIsNotGuiOperation = SapInstructionValidationManager.ActivityValidateFirstInstructionIsNotGuiOperation(sapStep.GetFirstActivity());
            PlayableScriptSapStepContext sapStepContext = sapStep.StepContext as PlayableScriptSapStepContext;

            // In a partial script the step may have no SAP context. In that case neither toggles
            // nor user parameters are touched.
            if (sapStepContext == null)//this test is needed for playing a partial script 
            {
                return;
            }

            if (firstInstructionIsNotGuiOperation)
            {
                //Paybable script screen ddata is the second last data communcated from popup.record (instead of step i call at the begginning of the step). therefore, in order to toggle,
                //use the toggles state in the beginning of this step, which is the ActvivtyScreenData.
                PlayableScriptScreenData latestApprovedScreenData = sapStepContext.ActivityScreenData;

                SapInstructionPlayerUtil.ReconstructTogglesState(sapGuiComConnectorService, latestApprovedScreenData);
            }

            // User parameters are restored only for steps that carry a user-parameters group id.
            // The step's zero-based index is passed along.
            if (!string.IsNullOrEmpty(sapStepContext.UserParametersGroupId))
            {
                sapUserParametersManager.RunRestoreSapUserParameters(sapStepContext, instruction.ParentStep.Index);
            }
        }

        /// <summary>
        /// Toggles are rebuilt from the expected screen data unless the step expects a message
        /// screen; setup is skipped when the step has no SAP step context.
        /// </summary>
        public void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            PlayableScriptStep sapStep = instruction.ParentStep;

            // The screen dump comes before the session check, so it is attempted even when no
            // session is attached. Any dump error is logged and swallowed.
            DumpSAPScreenToLog(sapStep);
            HighlightsHandler.getInstance().ClearHighlights();
            ValidateSapSession();

            // For message screens the toggles are left as they are. Otherwise they are rebuilt
            // from ExpectedScreenData instead of ActivityScreenData.
            if (!SapInstructionValidationManager.ExpectedValidateIsMessageScreen(sapStep))
            {
                PlayableScriptSapStepContext sapStepContext = sapStep.StepContext as PlayableScriptSapStepContext;
                if (sapStepContext == null)//this test is needed for playing a partial script 
                {
                    return;
                }

                PlayableScriptScreenData latestApprovedScreenData = sapStepContext.ExpectedScreenData;

                SapInstructionPlayerUtil.ReconstructTogglesState(sapGuiComConnectorService, latestApprovedScreenData);
            }
        }

        private void DumpSAPScreenToLog(PlayableScriptStep step)
        {
            try
            {
                if (sapGuiComConnectorService.DumpSapScreen)
                {
                    // The log uses a 1-based index: Index 0 is logged as 1, and a null step is
                    // logged as -1.
                    int stepIndex1Based = step != null ? step.Index + 1 : -1;
                    logger.Debug("dumping SAP screen content. step index = " + stepIndex1Based);
                    sapGuiComConnectorService.DumpScreenToLog();
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while dumping screen to log", e);
            }
        }

        /// <summary>
        /// Throws instead of returning false. Every pre-step hook that calls it therefore stops at
        /// this point when no session is attached.
        /// </summary>
        private void ValidateSapSession()
        {
            if (!sapGuiComConnectorService.HasSession())
            {
                throw new SapInstructionPlayerException("No attached SAP session was found");
            }
        }
    }
}
