/*
 * Decides how the player recovers when the screen is out of step with the test. It compares the
 * current step index with the step that PlayerNavigator finds synchronized with the screen.
 * findRecoveryOption turns the gap between them into a recovery type, a message whose wording
 * depends on whether the launch mode is the outline player, a target step index, and whether that
 * target lies inside an activity. A gap of exactly one step is split further by IsSkippableStep,
 * which runs the player engine's output validation on the next step of the same transaction.
 */
using NLog;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.WebSite;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Record;
using TelraVan;


namespace Cyvovel.Player.WebSite
{
    public class OutOfSynchRecovery
    {

        static Logger logger = LogManager.GetCurrentClassLogger();
        public OutOfSynchType OutOfSynchType { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Zero-based index of the step to resume at; it is -1 when no synchronized step was found.
        /// </summary>
        public int targetStep { get; set; }
        public bool TargetInActivity { get; set; }

        public OutOfSynchRecovery()
        {

        }
        public OutOfSynchRecovery(OutOfSynchType type, string message, int targetStep)
        {
            this.OutOfSynchType = type;
            this.message = message;
            this.targetStep = targetStep;
        }
        public static OutOfSynchRecovery findRecoveryOption(WeltaRa.PlayerData.TestStep step, bool isInActivity, string name)
        {
            OutOfSynchRecovery recovery = null;
            var expectedScreen = isInActivity ? step.ActivityScreen : step.ExpectedScreen;

            int currentStepIdx = PlayerNavigator.GetInstance().CurrentStep.Index;
            bool isTargetInActivity;
            // Returns -1 when no step matches the screen. The out flag tells whether the matched
            // step is inside an activity.
            int synchTestStepIdx = PlayerNavigator.GetInstance().FindSynchronizedStep(isInActivity, out isTargetInActivity);

            // Example: current step 4 and synchronized step 7 give a gap of 3, so several steps
            // were skipped. A synchronized index of -1 gives a negative gap, which is why -1 is
            // tested on its own after the positive cases.
            int gap = synchTestStepIdx - currentStepIdx;
            string message;
            if (gap == 1)
            {
                // The next step has no inputs and its outputs validate, so the recovery moves
                // forward as Step_Move_Forward_Gap rather than Recovery_Forward.
                if (IsSkippableStep(step, isInActivity))
                {
                    if (LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode))
                    {
                        message = CyvovelStrings.MoveToNextStep;
                    }
                    else
                    {
                        // step.Index is zero-based, so +1 gives the number shown to the user:
                        // index 2 is shown as step 3.
                        message = string.Format(CyvovelStrings.ScreenNAMEInStepINDEXWasSkipped, name, (step.Index + 1));
                    }
                    recovery = new OutOfSynchRecovery(OutOfSynchType.Step_Move_Forward_Gap, message, synchTestStepIdx);
                    recovery.TargetInActivity = isTargetInActivity;
                }
                else
                {
                    if (LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode))
                    {
                        message = CyvovelStrings.MoveToNextStep;
                    }
                    else
                    {
                        message = string.Format(CyvovelStrings.StepWasSkippedClickResumeToContinueTheTest, synchTestStepIdx + 1);
                    }
                    recovery = new OutOfSynchRecovery(OutOfSynchType.Recovery_Forward, message, synchTestStepIdx);
                    recovery.TargetInActivity = isTargetInActivity;
                }

            }
            else if (gap > 1)
            {
                if (LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode))
                {
                    // Built by concatenation, not formatting: synchronized index 6 yields
                    // MoveToStep followed by "7. ".
                    message = CyvovelStrings.MoveToStep + (synchTestStepIdx + 1) + ". ";
                }
                else
                {
                    message = string.Format(CyvovelStrings.GAP_StepsWereSkippedClickResumeToContinueThe, gap, synchTestStepIdx + 1);
                }
                recovery = new OutOfSynchRecovery(OutOfSynchType.Recovery_Forward, message, synchTestStepIdx);
                recovery.TargetInActivity = isTargetInActivity;
            }
            else if (synchTestStepIdx == -1)
            {
                // TargetInActivity is left at false here because there is no target step.
                recovery = new OutOfSynchRecovery(OutOfSynchType.Can_Not_Match_Step, string.Format(CyvovelStrings.ScreenNAMEWasNotRecordedInCurrentTestTransac, name), synchTestStepIdx);

            }
            else if (gap == 0)
            {
                recovery = new OutOfSynchRecovery(OutOfSynchType.In_Step, CyvovelStrings.CurrentScreenIsSynchronized, synchTestStepIdx);
                recovery.TargetInActivity = isTargetInActivity;
            }
            else
            {
                // Reached when the synchronized step lies before the current one, so the method
                // returns null.
                logger.Error("Unknown value for recovery  gap is " + gap + " ,found in step " + synchTestStepIdx);
            }
            return recovery;
        }

        private static WeltaRa.PlayerData.TestStep getNextStep(WeltaRa.PlayerData.TestStep step)
        {
            WeltaRa.PlayerData.TestStep result = null;
            int currentIndex = step.Index;
            var steps = step.Test.Steps;
            // A next step counts only if it exists and belongs to the same transaction, so the
            // last step of a transaction has none. This assumes Index matches the step's position
            // in Test.Steps.
            if (steps.Count > currentIndex + 1 &&
                step.Transaction.Equals(steps[currentIndex + 1].Transaction))
            {
                result = steps[currentIndex + 1];
            }
            return result;
        }

        private static bool IsSkippableStep(WeltaRa.PlayerData.TestStep step, bool isInActivity)
        {
            bool isSkippableStep = false;
            var nextStep = getNextStep(step);
            if (nextStep != null &&
                nextStep.AllInputs.Count == 0)
            {
                //try to validate outputs for next step. If result is success, 
                //current is "skippable".

                WeltaRa.PlayerData.StepRunnerResult runnerResult = new WeltaRa.PlayerData.StepRunnerResult();
                RecorderMgr.getInstance().PlayerEngine.ValidateOutputs(nextStep, runnerResult);
                // Skippable only when validation found no failed and no errored expected outputs.
                // A next step that has inputs is never validated, so that case is never skippable.
                isSkippableStep = runnerResult.ExpectedFailedOutputs.Count == 0 &&
                                runnerResult.ExpectedErrorOutputs.Count == 0;
            }

            return isSkippableStep;
        }
    }
}
