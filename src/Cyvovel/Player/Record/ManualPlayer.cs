/*
 * Player engine for manual mode where every playback hook does nothing. Synchronization checks
 * always report a synchronized, non-modal step with empty screen data. Message-screen and focus
 * checks report false, and restart is always allowed. ReadActualInputValues hands back the step's
 * existing run result unchanged, so no values are read from any screen.
 */
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Cyvovel.Player.Data;
using Cyvovel.Player.SapGui;
using TelraVan;
using System.Diagnostics;
using System.Windows.Forms;

namespace Cyvovel.Player.Record
{
    internal class ManualPlayer : IPlayerEngine
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public void StartPlay()
        {

        }

        public void RestartPlayer()
        {
            logger.Debug("Start RestartPlayer())");
        }

        public void OnPlayerFormDeactivate()
        {

        }

        public bool IsDuringFocusRecordedWindow
        {
            get { return false; }
        }

        public string GetEnvironmentDetails()
        {
            // The escaped backslash gives the text Universal\Manual.
            return "Universal\\Manual";
        }

        public bool IsUnsyncMessageScreen(TestStep step, bool isInActivity)
        {
            return false;
        }

        /// <summary>
        /// Always reports success, so callers never wait on or recover a manual step.
        /// </summary>
        public StepSyncronizationResult CheckIfStepSynchronized(TestStep step, bool isInActivity, bool checkForRecovery)
        {
            return new StepSyncronizationResult
            {
                IsSynchronized = true,
                IsInModalWindow = false,
                IsEmptyScreenData = true,
            };
        }

        public void HighlightFields(TestStep step, bool isInActivity)
        {
        }

        /// <summary>
        /// Returns the same result object already on the step, without copying or filling it.
        /// </summary>
        public StepRunnerResult ReadActualInputValues(TestStep step)
        {
            return step.RunResult;
        }

        public bool IsRestartEnabled()
        {
            return true;
        }

        public void Stop()
        {
        }
    }
}
