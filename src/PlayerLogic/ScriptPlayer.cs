/*
 * Plays a loaded script on a background task one instruction at a time and reports each
 * instruction's outcome and the end of the run through two events. InitScript passes the script
 * from the provider to the accessor, which PreScript, PostScript and the play loop then query for
 * instructions and plugin types. Each Play* call starts a loop that fetches the instruction at the
 * current location, runs the step hooks on the play runner, plays it through the instruction
 * player, and asks the navigator for the next location until a stop condition is met. The
 * shouldPause and isPlaying flags are shared between the caller's thread and the background loop.
 */
using NLog;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.Utils;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.DataTypes;
using PlayerLogic.Exceptions;
using PlayerLogic.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PlayerLogic
{
    public class ScriptPlayer : IScriptPlayer
    {
        /// <summary>
        /// Added on top of the configured instruction delay whenever that delay is applied.
        /// </summary>
        private const int MillisToWaitAfterInstructionRunCompleted = 500;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IPlayRunner playRunner;
        private readonly IScriptNavigator scriptNavigator;
        private readonly IScriptAccessor scriptAccessor;
        private readonly IScriptProvider scriptProvider;
        private readonly IInstructionPlayer instructionPlayer;
        private readonly IPlayerSettingsProvider playerSettingsProvider;
        private readonly IManualRecorderHandler manualRecorderHandler;
        private readonly IVariablesStringFormatter variablesStringFormatter;
        private readonly IPlayerAppContext playerAppContext;

        /// <summary>
        /// Set by Pause and read by the loop and by ShouldFinishAutoPlaying, so playback stops
        /// before the next instruction starts, not in the middle of one.
        /// </summary>
        private bool shouldPause;
        /// <summary>
        /// Guards against a second run starting while one is active; PlayAsync sets it and clears
        /// it.
        /// </summary>
        private bool isPlaying;

        public event EventHandler<InstructionRunCompletedResult> OnInstructionRunCompleted;
        public event EventHandler<PlayCompletedEventArgs> OnPlayRunCompleted;

        public ScriptPlayer(IPlayRunner playRunner, IScriptNavigator scriptNavigator, IScriptAccessor scriptAccessor, IScriptProvider scriptProvider, IInstructionPlayer instructionPlayer, IPlayerSettingsProvider playerSettingsProvider, IPlayerAppContext playerAppContext, IManualRecorderHandler manualRecorderHandler, IVariablesStringFormatter variablesStringFormatter)
        {
            this.scriptProvider = scriptProvider;
            this.instructionPlayer = instructionPlayer;
            this.playRunner = playRunner;
            this.scriptNavigator = scriptNavigator;
            this.scriptAccessor = scriptAccessor;
            this.playerSettingsProvider = playerSettingsProvider;
            this.manualRecorderHandler = manualRecorderHandler;
            this.variablesStringFormatter = variablesStringFormatter;
            this.playerAppContext = playerAppContext;
        }

        /// <summary>
        /// Must run before PreScript, PostScript or any play call, since those read the script
        /// through the accessor.
        /// </summary>
        public void InitScript()
        {
            PlayableScript playableScript = scriptProvider.GetScript();
            scriptAccessor.InitScript(playableScript);
        }

        public void PreScript()
        {
            playRunner.PreScript(scriptAccessor.GetPluginTypes());
        }

        public void Close()
        {

        }

        public void PostScript()
        {
            playRunner.PostScript(scriptAccessor.GetPluginTypes());
        }

        /// <summary>
        /// Auto play ends when there is no next instruction, when the navigator reports that the
        /// play mode's stopping point has been passed, or when a pause was requested. For example,
        /// in STEP mode the run stops once the navigator says the next location has left the
        /// current step.
        /// </summary>
        public bool ShouldFinishAutoPlaying(PlayMode playMode, PlayLocation currentPlayLocation, PlayLocation nextPlayLocation)
        {
            return nextPlayLocation == PlayLocation.Empty || scriptNavigator.IsPlayLocationPassedItsStoppingPoint(playMode, currentPlayLocation, nextPlayLocation) || shouldPause;
        }

        /// <summary>
        /// An empty location is ignored without raising an event, so a caller waiting for
        /// OnPlayRunCompleted gets nothing in that case.
        /// </summary>
        public void PlayScript(PlayLocation currentPlayLocation)
        {
            if (currentPlayLocation != PlayLocation.Empty)
            {
                PlayAsync(currentPlayLocation, PlayMode.SCRIPT);
            }
        }

        public void PlayBySection(PlayLocation currentPlayLocation)
        {
            if (currentPlayLocation != PlayLocation.Empty)
            {
                PlayAsync(currentPlayLocation, PlayMode.SECTION);
            }
        }

        public void PlayByStep(PlayLocation currentPlayLocation)
        {
            if (currentPlayLocation != PlayLocation.Empty)
            {
                PlayAsync(currentPlayLocation, PlayMode.STEP);
            }
        }

        public void PlayByInstruction(PlayLocation currentPlayLocation)
        {
            if (currentPlayLocation != PlayLocation.Empty)
            {
                PlayAsync(currentPlayLocation, PlayMode.INSTRUCTION);
            }
        }

        /// <summary>
        /// Takes effect only at the loop's next check; an instruction already running completes
        /// first.
        /// </summary>
        public void Pause()
        {
            shouldPause = true;
        }

        public void AddManualStep(string sectionTitle)
        {
            manualRecorderHandler.AddManualStep(string.Empty, string.Empty, TestStep.DEFAULT_TRANSACTION, sectionTitle, false,
                                                    DateUtils.CurrentTimeMillis(), DateUtils.CurrentDateDebug4Java());
        }

        /// <summary>
        /// Adds the instruction's display text, with variables already replaced by their final
        /// values, to the expected or activity part of the last recorded manual step.
        /// </summary>
        public void AddInstructionToLastStep(PlayLocation playLocation, bool isExpected)
        {
            string instructionText = GetFormattedText(playLocation);

            if (isExpected)
            {
                manualRecorderHandler.AddInstructionToLastStepExpected(instructionText);
            }
            else
            {
                manualRecorderHandler.AddInstructionToLastStepActivity(instructionText);
            }
        }

        public bool IsManualRecordingListExist()
        {
            return manualRecorderHandler.IsActionsRecorded();
        }

        /// <summary>
        /// Fills placeholders in the instruction's display text with the variables' final values.
        /// </summary>
        public string GetFormattedText(PlayLocation playLocation)
        {
            PlayableScriptBaseInstruction instruction = scriptAccessor.GetInstruction(playLocation);
            return variablesStringFormatter.FormatWithFinalValue(instruction.DisplayText, instruction.Variables);
        }

        /// <summary>
        /// The last step's app is renamed before the screenshot is handled, so the screenshot is
        /// attached to the step under its new app name.
        /// </summary>
        public void AddPicStep(ManualStepScreenshotData manualStepScreenshotData)
        {
            manualRecorderHandler.RenameLastStepAppForPicStep(manualStepScreenshotData.AppName);
            manualRecorderHandler.HandleScreenshot(manualStepScreenshotData.Screenshot);
        }

        /// <summary>
        /// This is async void, so the caller cannot await it. The exception Play rethrows is caught
        /// here, since it is already logged and passed to OnPlayRunCompleted. The caller learns
        /// that the run is over only from
        /// OnPlayRunCompleted.
        /// </summary>
        private async void PlayAsync(PlayLocation playLocation, PlayMode playMode)
        {
            // Cleared before the isPlaying check, so a call that is then rejected because a run is
            // in progress still cancels a pending pause.
            shouldPause = false;
            if (!isPlaying)
            {
                isPlaying = true;
                try
                {
                    await Task.Run(() => Play(playLocation, playMode));
                }
                catch (ApplicationException)
                {
                    // Already logged by Play and reported through OnPlayRunCompleted.
                }
                finally
                {
                    // Cleared even if Play throws, so later calls are accepted.
                    isPlaying = false;
                }
            }
            else
            {
                throw new CannotPlayMultipleRunsAtOnceException("Do not try to call PlayAsync function before play is finished, and the OnPlayRunCompleted event is invoked.");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The loop advances using whatever location each
        /// PlayInstruction call returns, and an Empty location ends it.
        /// </summary>
        private void Play(PlayLocation currentPlayLocation, PlayMode playMode)
        {
            Exception exception = null;

            try
            {
                PlayableScriptBaseInstruction instructionToPlay;

                // The instruction is fetched in the loop condition. When the location is Empty it
                // is null, but the Empty test short-circuits first, so the null is never read.
                while (ShouldContinuePlaying(currentPlayLocation, instructionToPlay = GetInstructionToPlay(currentPlayLocation)))
                {
                    currentPlayLocation = PlayInstruction(currentPlayLocation, instructionToPlay, playMode);
                }
            }
            catch (Exception e)
            {
                exception = e;
                logger.WarnException("Unhandled exception occured while trying to play.", e);
                // Wrapped so PlayAsync can tell this failure apart by its ApplicationException
                // type; the original is kept as the inner exception.
                throw new ApplicationException("Unhandled exception occured while trying to play.", e);
            }
            finally
            {
                // Fires on both normal and failed runs, with a null exception on success. It runs
                // inside Play, before PlayAsync clears isPlaying, so starting a new run from the
                // handler is rejected.
                FirePlayCompletedEvent(exception);
            }
        }

        /// <summary>
        /// Returns null for an Empty location so the loop condition can be evaluated without
        /// querying the accessor.
        /// </summary>
        private PlayableScriptBaseInstruction GetInstructionToPlay(PlayLocation locationToPlay)
        {
            PlayableScriptBaseInstruction instructionToPlay;

            if (locationToPlay == PlayLocation.Empty)
            {
                instructionToPlay = null;
            }
            else
            {
                instructionToPlay = scriptAccessor.GetInstruction(locationToPlay);
            }

            return instructionToPlay;
        }

        /// <summary>
        /// A manual instruction stops the loop before it is played, so a person can carry it out.
        /// </summary>
        private bool ShouldContinuePlaying(PlayLocation locationToPlay, PlayableScriptBaseInstruction instruction)
        {
            return locationToPlay != PlayLocation.Empty && !instruction.IsManual && !shouldPause;
        }

        /// <summary>
        /// The step delay comes before PostStep, so plugins tear down only after the pause between
        /// steps.
        /// </summary>
        private void PostInstructionPlay(PlayableScriptBaseInstruction playedInstruction)
        {
            if (ShouldExecuteDelayForStep(playedInstruction))
            {
                DelayStep();
            }

            if (ShouldExecutePostStep(playedInstruction))
            {
                playRunner.PostStep(playedInstruction.ParentStep);
            }
        }

        /// <summary>
        /// Non-executable instructions, such as those marked skipped, are never delayed.
        /// </summary>
        private bool ShouldDelayInstruction(PlayableScriptBaseInstruction playedInstruction)
        {
            return playerAppContext.GetInstance().InstructionDelayMilliseconds > 0 && playedInstruction.IsExecutable;
        }

        /// <summary>
        /// Blocks the background thread. For example, a configured delay of 1000 ms sleeps 1000 +
        /// 500 = 1500 ms before the instruction plays.
        /// </summary>
        private void DelayInstruction()
        {
            System.Threading.Thread.Sleep(playerAppContext.GetInstance().InstructionDelayMilliseconds + MillisToWaitAfterInstructionRunCompleted);
        }

        /// <summary>
        /// Zero or a negative setting skips the sleep entirely.
        /// </summary>
        private void DelayStep()
        {
            int stepDelay = playerAppContext.GetInstance().StepDelayMilliseconds;
            if (stepDelay > 0)
            {
                System.Threading.Thread.Sleep(stepDelay);
            }
        }

        /// <summary>
        /// The instruction delay runs before the step hooks, so a step's first instruction waits
        /// before its plugins are set up.
        /// </summary>
        private void PreInstructionPlay(PlayableScriptBaseInstruction instructionToPlay)
        {
            if (ShouldDelayInstruction(instructionToPlay))
            {
                DelayInstruction();
            }

            // Only one phase hook runs per instruction, and the activity hook is checked first.
            // Both checks also skip steps whose flag is already set, although PlayRunner guards
            // the same flags itself.
            if (ShouldExecutePreActivity(instructionToPlay))
            {
                playRunner.PreActivity(instructionToPlay.ParentStep);
            }
            else if (ShouldExecutePreExpected(instructionToPlay))
            {
                playRunner.PreExpected(instructionToPlay.ParentStep);
            }
        }

        /// <summary>
        /// PostStep runs after the last instruction of the whole step, taking expected instructions
        /// into account, and only once.
        /// </summary>
        private bool ShouldExecutePostStep(PlayableScriptBaseInstruction playedInstruction)
        {
            PlayableScriptStep parentStep = playedInstruction.ParentStep;

            return parentStep.IsLastInstructionInStep(playedInstruction.Index, playedInstruction.IsExpected) && !parentStep.IsFinishedExecuting;
        }

        /// <summary>
        /// Delays after the last activity instruction of any step except the last one. Expected
        /// instructions never trigger it.
        /// </summary>
        private bool ShouldExecuteDelayForStep(PlayableScriptBaseInstruction playedInstruction)
        {
            PlayableScriptStep parentStep = playedInstruction.ParentStep;

            return !(parentStep.IsLastStep() || playedInstruction.IsExpected) && parentStep.IsLastInstructionInActivity(playedInstruction.Index);
        }

        private bool ShouldExecutePreActivity(PlayableScriptBaseInstruction instructionToPlay)
        {
            PlayableScriptStep parentStep = instructionToPlay.ParentStep;

            return parentStep.IsFirstActivity(instructionToPlay.Index, instructionToPlay.IsExpected) && !parentStep.IsStartedExecutingActivity;
        }

        private bool ShouldExecutePreExpected(PlayableScriptBaseInstruction instructionToPlay)
        {
            PlayableScriptStep parentStep = instructionToPlay.ParentStep;

            return parentStep.IsFirstExpected(instructionToPlay.Index, instructionToPlay.IsExpected) && !parentStep.IsStartedExecutingExpected;
        }

        /// <summary>
        /// Returns the next location to play, or Empty to stop the loop. Exceptions are turned into
        /// an error result here, so one failing instruction ends the run without making Play throw.
        /// </summary>
        private PlayLocation PlayInstruction(PlayLocation currentPlayLocation, PlayableScriptBaseInstruction instruction, PlayMode playMode)
        {
            try
            {
                PreInstructionPlay(instruction);

                // A non-executable instruction is not played and fires no instruction event; the
                // loop moves on to the next executable location.
                currentPlayLocation = instruction.IsExecutable ? TryPlayInstruction(instruction, playMode) : scriptNavigator.GetNextExecutableInstructionPlayLocation(currentPlayLocation);

                PostInstructionPlay(instruction);
            }
            catch (Exception e)
            {
                // The reported location is whatever currentPlayLocation holds when the exception
                // is thrown: the played instruction's location if the failure comes before or
                // during play, or the next location if PostInstructionPlay throws.
                HandleInstructionPlayException(currentPlayLocation, e);
                currentPlayLocation = PlayLocation.Empty;
            }

            return currentPlayLocation;
        }

        /// <summary>
        /// Returns Empty unless the status allows auto play to continue and the stop conditions are
        /// not met, so both failures and reaching a stopping point end the loop.
        /// </summary>
        private PlayLocation TryPlayInstruction(PlayableScriptBaseInstruction instruction, PlayMode playMode)
        {
            PlayLocation nextPlayLocationPlay = PlayLocation.Empty;

            InstructionRunCompletedResult runCompletedResult = instructionPlayer.Play(instruction);
            // Runs before the next location is computed, so the lookup below already sees the
            // skipped instruction marked as non-executable.
            HandleCaseSkipNextInstruction(runCompletedResult);

            if (ShouldContinueAutoPlayingByRunStatus(runCompletedResult))
            {
                FillPassedInstructionRunCompleteResult(runCompletedResult, playMode);

                // The result carries NextPlayLocation even when auto play finishes, so listeners
                // can see where playback would resume.
                if (!runCompletedResult.IsFinishedAutoPlaying)
                {
                    nextPlayLocationPlay = runCompletedResult.NextPlayLocation;
                }
            }
            else if (runCompletedResult.RunStatus == InstructionRunStatus.Canceled)
            {
                // A canceled instruction still gets its next location and finished flag for
                // listeners, but the method returns Empty and the loop stops. Other statuses such
                // as Error leave those fields unfilled.
                FillPassedInstructionRunCompleteResult(runCompletedResult, playMode);
            }

            // Fires for every executed instruction, whatever its status, after the result fields
            // are filled.
            FireInstructionRunCompletedEvent(runCompletedResult);

            return nextPlayLocationPlay;
        }

        private bool ShouldContinueAutoPlayingByRunStatus(InstructionRunCompletedResult instructionRunCompletedResult)
        {
            // A Windows error or a soft error does not stop auto play. Only Passed and these two
            // statuses continue.
            return instructionRunCompletedResult.RunStatus == InstructionRunStatus.Passed || instructionRunCompletedResult.RunStatus == InstructionRunStatus.WinError
                || instructionRunCompletedResult.RunStatus == InstructionRunStatus.SoftError;
        }

        private void HandleInstructionPlayException(PlayLocation currentPlayLocation, Exception e)
        {
            InstructionRunCompletedResult runCompletedResult = CreateErrorInstructionRunCompletedResult(currentPlayLocation);
            FireInstructionRunCompletedEvent(runCompletedResult);

            logger.WarnException("Unhandled exception occured while trying to play instructionToPlay with play location: " + currentPlayLocation, e);
        }

        private void FireInstructionRunCompletedEvent(InstructionRunCompletedResult runCompletedResult)
        {
            if (OnInstructionRunCompleted != null)
            {
                this.OnInstructionRunCompleted(this, runCompletedResult);
            }
        }

        private void FillPassedInstructionRunCompleteResult(InstructionRunCompletedResult runCompletedResult, PlayMode playMode)
        {
            runCompletedResult.NextPlayLocation = scriptNavigator.GetNextExecutableInstructionPlayLocation(runCompletedResult.CurrentPlayLocation);
            runCompletedResult.IsFinishedAutoPlaying = ShouldFinishAutoPlaying(playMode, runCompletedResult.CurrentPlayLocation, runCompletedResult.NextPlayLocation);
        }

        /// <summary>
        /// Applies only when a command plugin result asks to skip. The instruction that follows is
        /// marked non-executable only if it belongs to the same step; an instruction in the next
        /// step is left alone.
        /// </summary>
        private void HandleCaseSkipNextInstruction(InstructionRunCompletedResult result)
        {
            var commandPluginResult = result.ExecutePluginResult as InstructionExecuteSkipNextInstructionCommandPluginResult;

            if (commandPluginResult != null && commandPluginResult.SkipNextInstruction)
            {
                var nextInstruction = scriptNavigator.GetNextInstruction(result.CurrentPlayLocation);
                // Compares the following instruction's step index with the current location's step
                // index to keep the skip within the current step.
                if (nextInstruction.ParentStep.StepIndex == result.CurrentPlayLocation.StepIndex)
                {
                    SetInstructionAsUnexecutable(nextInstruction);
                }
            }
        }

        /// <summary>
        /// Recurses into nested instruction sets, so everything under the skipped instruction is
        /// skipped too. A null InstructionsSet ends that branch.
        /// </summary>
        private void SetInstructionAsUnexecutable(PlayableScriptBaseInstruction instruction)
        {
            instruction.IsExecutable = false;
            instruction.InstructionsSet?.ForEach(SetInstructionAsUnexecutable);
        }

        /// <summary>
        /// Handlers run on the background play thread, not the caller's thread.
        /// </summary>
        private void FirePlayCompletedEvent(Exception exception)
        {
            if (OnPlayRunCompleted != null)
            {
                this.OnPlayRunCompleted(this, new PlayCompletedEventArgs(exception));
            }
        }

        /// <summary>
        /// Builds an Error result with the localized unhandled-exception message and sets
        /// IsExceptionOccurred so listeners can tell it apart from an error the plugin reported.
        /// </summary>
        private InstructionRunCompletedResult CreateErrorInstructionRunCompletedResult(PlayLocation errorPlayLocation)
        {
            var runCompletedResult = new InstructionRunCompletedResult(new InstructionExecutePluginResult(InstructionRunStatus.Error, CyvovelStrings.PlayerInstructionRunUnhandledException), errorPlayLocation);
            runCompletedResult.IsExceptionOccurred = true;

            return runCompletedResult;
        }

        /// <summary>
        /// Formats each instruction's text with final variable values and joins them with an HTML
        /// line break; an empty list gives an empty string.
        /// </summary>
        private string ConcatInstructions(System.Collections.Generic.List<PlayableScriptBaseInstruction> instructions)
        {
            var instructionsTexts = instructions.Select(instruction => variablesStringFormatter.FormatWithFinalValue(instruction.DisplayText, instruction.Variables)).ToList();

            return System.String.Join("<br>", instructionsTexts.ToArray());
        }
    }
}
