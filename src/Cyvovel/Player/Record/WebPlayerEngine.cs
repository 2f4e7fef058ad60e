/*
 * Web implementation of IPlayerEngine that performs no screen work of its own. Synchronization
 * checks always report a synchronized, non-modal step with empty screen data, and each
 * step-running method returns the step's existing RunResult unchanged. StartPlay only looks up the
 * web recorder from RecorderMgr, Stop delegates to the held WebPlayer if there is one, and
 * RestartPlayer calls Stop and then StartPlay, in that order.
 */
using System;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Cyvovel.Player.Data;
using TelraVan;
using EvleVio;
using PlayerLogic.WebPlayer;

namespace Cyvovel.Player.Record
{
    public class WebPlayerEngine : IPlayerEngine
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private WebPlayer _webPlayer;

        public void StartPlay()
        {
            _logger.Debug("Start Web Player())");

            // Both the documenter engine and its WebRecorder are checked because either may be
            // null on RecorderMgr, and reading the recorder through a null engine would throw.
            if (RecorderMgr.getInstance().WebDocumenterEngine != null &&
                RecorderMgr.getInstance().WebDocumenterEngine.WebRecorder != null)
            {
                var webRecorder = RecorderMgr.getInstance().WebDocumenterEngine.WebRecorder;
            }
        }

        public void RestartPlayer()
        {
            _logger.Debug("Start Web RestartPlayer())");
            Stop();
            StartPlay();
        }

        public void OnPlayerFormDeactivate()
        {
        }

        public bool IsDuringFocusRecordedWindow
        {
            get { return false; }
        }

        public String GetEnvironmentDetails()
        {
            return "Web";
        }

        /// <summary>
        /// Always false, whatever the step or activity flag.
        /// </summary>
        public bool IsUnsyncMessageScreen(TestStep step, bool isInActivity)
        {
            return false;
        }

        /// <summary>
        /// A fixed answer regardless of the arguments, so every web step is reported as
        /// synchronized and ready to run.
        /// </summary>
        public StepSyncronizationResult CheckIfStepSynchronized(TestStep step, bool isInActivity, bool checkForRecovery)
        {
            return new StepSyncronizationResult()
            {
                IsSynchronized = true,
                IsInModalWindow = false,
                IsEmptyScreenData = true
            };
        }

        /// <summary>
        /// Pass-through: the result is whatever RunResult the step already holds.
        /// ReadActualInputValues, RunStepOperation, CheckForUnexpectedMsgInActivity and
        /// ValidateExpected follow the same pattern.
        /// </summary>
        public StepRunnerResult FillStepData(TestStep step, bool activateTabs)
        {
            return step.RunResult;
        }

        public void HighlightFields(TestStep step, bool isInActivity)
        {
        }

        public void CaptureFromActivityLoad()
        {
        }

        public void CaptureFromExpectedLoad()
        {
        }

        public StepRunnerResult ReadActualInputValues(TestStep step)
        {
            return step.RunResult;
        }

        public StepRunnerResult RunStepOperation(TestStep step)
        {
            return step.RunResult;
        }

        public void UpdateActualScreen(TestStep step)
        {
        }

        public StepRunnerResult CheckForUnexpectedMsgInActivity(TestStep step, bool addToMsgHistory)
        {
            return step.RunResult;
        }

        public StepRunnerResult ValidateExpected(TestStep step, bool activateTabs)
        {
            return step.RunResult;
        }

        public bool IsRestartEnabled()
        {
            return true;
        }

        public void ConfirmMessage()
        {
        }

        /// <summary>
        /// Does nothing while no WebPlayer is held, so calling it before a player exists is
        /// harmless.
        /// </summary>
        public void Stop()
        {
            if (_webPlayer != null)
            {
                _webPlayer.Stop();
            }
        }

        public void ValidateOutputs(TestStep step, StepRunnerResult result)
        {
        }
    }
}
