/*
 * Combines an SAP and a web player engine behind one IPlayerEngine. Lifecycle calls (start,
 * restart, deactivate, confirm and stop) go to every engine present, SAP first. Per-step calls go
 * to the single engine chosen by the step's recording type. Either engine may be null. A null
 * engine is left out of broadcasts, and a step call that finds no engine does nothing or returns
 * null or false.
 */
using System.Collections.Generic;
using System.Linq;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Cyvovel.Player.Data;
using Cyvovel.Player.Gui;

namespace Cyvovel.Player.Record
{
    public class MultiPlayerEngine : IPlayerEngine
    {
        private readonly IPlayerEngine _sapPlayerEngine;
        private readonly IPlayerEngine _webPlayerEngine;
        /// <summary>
        /// Holds only the non-null engines, in the order SAP then web; every broadcast iterates
        /// this list.
        /// </summary>
        private readonly List<IPlayerEngine> _playerEngineList;


        public MultiPlayerEngine(IPlayerEngine sapPlayerEngine, IPlayerEngine webPlayerEngine)
        {
            _sapPlayerEngine = sapPlayerEngine;
            _webPlayerEngine = webPlayerEngine;
            _playerEngineList = new List<IPlayerEngine>() { _sapPlayerEngine, _webPlayerEngine }.Where(engine => engine != null).ToList();
        }

        public void StartPlay()
        {
            foreach (var playerEngine in _playerEngineList)
            {
                playerEngine.StartPlay();
            }
        }

        public void RestartPlayer()
        {
            foreach (var playerEngine in _playerEngineList)
            {
                playerEngine.RestartPlayer();
            }
        }

        public void OnPlayerFormDeactivate()
        {
            foreach (var playerEngine in _playerEngineList)
            {
                playerEngine.OnPlayerFormDeactivate();
            }
        }

        /// <summary>
        /// True when there is no SAP engine; otherwise it is the SAP engine's answer, and the web
        /// engine is never asked.
        /// </summary>
        public bool IsDuringFocusRecordedWindow => _sapPlayerEngine == null || _sapPlayerEngine.IsDuringFocusRecordedWindow; //SAP  - should be in SapPlayerEngine, but not all engines require this method (WebPlayerEngine)-consider createing SapFoundationalPlayerEngine 

        /// <summary>
        /// Only the SAP engine supplies details; without it the result is an empty string.
        /// </summary>
        public string GetEnvironmentDetails()
        {
            return _sapPlayerEngine == null ? string.Empty : _sapPlayerEngine.GetEnvironmentDetails(); //should be in SapPlayerEngine, but not all engines require this method (WebPlayerEngine)-consider createing SapFoundationalPlayerEngine 
        }

        /// <summary>
        /// False when no engine matches the step's recording type.
        /// </summary>
        public bool IsUnsyncMessageScreen(TestStep step, bool isInActivity)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine != null && currentPlayerEngine.IsUnsyncMessageScreen(step, isInActivity);
        }

        /// <summary>
        /// Web-recorded steps go to the web engine, which may be null. Every other type goes to
        /// SAP, or to web when there is no SAP engine. With only a web engine, an SAP step still
        /// runs on the web engine; with only an SAP engine, a web step finds no engine.
        /// </summary>
        private IPlayerEngine GetCurrentPlayerEngine(RecordingSystemType recordingSystemType)
        {
            if (recordingSystemType == RecordingSystemType.WEB_RECORDER)
            {
                return _webPlayerEngine;
            }
            return _sapPlayerEngine ?? _webPlayerEngine;
        }

        /// <summary>
        /// Null when no engine matches the step, and callers receive that null as the result.
        /// </summary>
        public StepSyncronizationResult CheckIfStepSynchronized(TestStep step, bool isInActivity, bool checkForRecovery)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine?.CheckIfStepSynchronized(step, isInActivity, checkForRecovery);
        }

        /// <summary>
        /// Like the other step calls below, this returns null or does nothing when the chosen
        /// engine is absent.
        /// </summary>
        public StepRunnerResult FillStepData(TestStep step, bool activateTabs)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine?.FillStepData(step, activateTabs);
        }

        public void HighlightFields(TestStep step, bool isInActivity)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            currentPlayerEngine?.HighlightFields(step, isInActivity);
        }

        public StepRunnerResult ReadActualInputValues(TestStep step)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine?.ReadActualInputValues(step);
        }

        public StepRunnerResult RunStepOperation(TestStep step)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine?.RunStepOperation(step);
        }

        public void UpdateActualScreen(TestStep step)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            currentPlayerEngine?.UpdateActualScreen(step);
        }

        public StepRunnerResult CheckForUnexpectedMsgInActivity(TestStep step, bool addToMsgHistory)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine?.CheckForUnexpectedMsgInActivity(step, addToMsgHistory);
        }

        public StepRunnerResult ValidateExpected(TestStep step, bool activateTabs)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            return currentPlayerEngine?.ValidateExpected(step, activateTabs);
        }

        public void CaptureFromExpectedLoad()
        {

        }

        public void CaptureFromActivityLoad()
        {

        }

        /// <summary>
        /// True only when every engine agrees, and true for an empty list. Once an engine answers
        /// false, the &amp;&amp; skips asking the engines after it.
        /// </summary>
        public bool IsRestartEnabled()
        {
            return _playerEngineList.Aggregate(true, (isRestartEnabled, playerEngine) => isRestartEnabled && playerEngine.IsRestartEnabled());
        }

        /// <summary>
        /// Every present engine is asked to confirm, SAP first, whatever the current step's type.
        /// </summary>
        public void ConfirmMessage()
        {
            foreach (var playerEngine in _playerEngineList)
            {
                playerEngine.ConfirmMessage();
            }
        }

        public void Stop()
        {
            foreach (var playerEngine in _playerEngineList)
            {
                playerEngine.Stop();
            }
        }

        public void ValidateOutputs(TestStep step, StepRunnerResult result)
        {
            IPlayerEngine currentPlayerEngine = GetCurrentPlayerEngine(step.RecordingType);
            currentPlayerEngine?.ValidateOutputs(step, result);
        }
    }
}
