/*
 * Keeps one navigator per process, created on demand under a lock. It tracks the position in the
 * current Test as a step index and a transaction index. ShowNextActivity times the step being
 * left, moves to the next step, moves on to a new transaction when that transaction's starting
 * step is reached, and then shows the step's activity, shows its expected result, or ends the
 * test. The IsAutoRunMode setter starts mode switches, clears transaction run mode and copies the
 * flag into the current step's statistics. The navigator also owns the launch and startup forms
 * and disposes them, and in seamless mode it starts SeamlessMgr instead of showing forms. Test
 * must be set before any step or transaction property is read.
 */
using Cyvovel.Player.Infrastructure;
using NLog;
using EvleVio.Localization;
using WeltaRa;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using WeltaRa.WebSite;
using Cyvovel.Player;
using Cyvovel.Player.Data;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Gui.Synchronizer;
using Cyvovel.Player.Html;
using Cyvovel.Player.Record;
using Cyvovel.Player.Runner;
using Cyvovel.Player.Runner.Seamless;
using Cyvovel.Player.SapGui;
using Cyvovel.Player.Utils;
using Cyvovel.UniversalDocumenter;
using TelraVan;
using CyvovelPlayer.Wpf.Events;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Cyvovel.Player.Gui
{
    public class PlayerNavigator
    {
        /// <summary>
        /// Created lazily by GetInstance and dropped by ClearInstance.
        /// </summary>
        private static PlayerNavigator _instance;
        private readonly UniversalRecorderSettings universalRecorderSettings;
        /// <summary>
        /// Starts at 0, so the first transaction is current before any step has been shown.
        /// </summary>
        private int _currentTxnIndex = 0;
        /// <summary>
        /// Reset on every advance, and used to measure how long the step being left was on screen.
        /// </summary>
        private DateTime _currentStepStartTime;
        /// <summary>
        /// -1 means no step has been shown yet; the first ShowNextActivity call moves it to 0.
        /// </summary>
        private int _currentStepIndex = -1;
        /// <summary>
        /// Backing field for IsAutoRunMode. SetWaitCursor reads it directly so that it does not
        /// trigger the setter's side effects.
        /// </summary>
        private bool _isAutoRunMode = false;
        private static readonly Logger Logger = global::NLog.LogManager.GetCurrentClassLogger();
        private LaunchForm _launchForm;
        private Form _startupForm;
        private WebRecorderStandaloneUI.WebRecorderDebuggerForm _webRecorderDebuggerForm;
        private static readonly object _syncRoot = new Object();

        /// <summary>
        /// Private so that instances come only from GetInstance. It starts in the activity phase
        /// and sets up the shared recorder settings for the primary screen with IE recording off.
        /// </summary>
        private PlayerNavigator()
        {
            IsInActivity = true;

            universalRecorderSettings = IocContainer.Container.Resolve<UniversalRecorderSettings>();
            universalRecorderSettings.RecordedScreen = Screen.PrimaryScreen;
            universalRecorderSettings.ShouldRecordIE = false;
        }

       
        public DownloadPlaybackDataResponse DownloadPlaybackData { get; set; }

        public Form CurrentForm { get; private set; }

        public Test Test { get; set; }

       
        /// <summary>
        /// The old value is compared before it is stored, so a switch method runs only on a real
        /// change; setting true when the mode is already true calls neither method. Any false value
        /// also turns off transaction run mode.
        /// </summary>
        public bool IsAutoRunMode                      
        {
            get
            {
                return _isAutoRunMode;
            }
            set
            {
                if (!_isAutoRunMode && value)
                {
                    GetInstance().SwitchToAutoMode();
                }
                else if (_isAutoRunMode && !value)
                {
                    GetInstance().SwitchToNonAutoMode();
                }
                _isAutoRunMode = value;
                if (!value)
                {
                    PlayerAppContext.GetInstance().IsTransactionRunMode = false;
                }
                if (CurrentStep != null)
                {
                    CurrentStep.Stats.IsAutoRunMode = value;
                }

            }
        }
        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that waited on the lock from both creating one.
        /// </summary>
        public static PlayerNavigator GetInstance()
        {
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new PlayerNavigator();
                    }
                }
            }

            return _instance;
        }

        
        /// <summary>
        /// The next GetInstance builds a fresh navigator, which resolves the recorder settings
        /// again. References that callers still hold keep pointing at the old object.
        /// </summary>
        public static void ClearInstance()
        {
            lock (_syncRoot)
            {
                _instance = null;
            }

        }

        /// <summary>
        /// Only synchronizer launch modes assign _startupForm in this method; the other branches do
        /// not touch it.
        /// </summary>
        private void InitForms()
        {
            if (Logger.IsDebugEnabled) Logger.Debug("Before initializing form");

  
            if (LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode))
            {
               

                if (LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode))
                {
                   
                }
            }
            else if (LaunchModeHelper.IsRecorder(PlayerAppContext.GetInstance().LaunchMode))
            {
                
            }
            else if (LaunchModeHelper.IsUnitTestMode(PlayerAppContext.GetInstance().LaunchMode))
            {
                
            }
            else if (LaunchModeHelper.IsAdHocTestMode(PlayerAppContext.GetInstance().LaunchMode))
            {
                
            }
            else if (LaunchModeHelper.IsSynchronizerMode(PlayerAppContext.GetInstance().LaunchMode))
            {
                _startupForm = new SynchronizerForm();
            }

            if (Logger.IsDebugEnabled) Logger.Debug("After initializing form");
        }

        /// <summary>
        /// Maps the launch mode to a localized label for what is being synchronized; both blueprint
        /// modes share one label, and any other mode gives an empty string.
        /// </summary>
        public string SynchronizedObjectName
        {
            get
            {
                if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.IMPORT_TRANSPORTS)
                {
                    return CyvovelStrings.Transports;
                }
                else if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.IMPORT_BLUEPRINTS || PlayerAppContext.GetInstance().LaunchMode == LaunchMode.EXPORT_BLUEPRINTS)
                {
                    return CyvovelStrings.Blueprints;
                }
                else if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.IMPORT_CHANGE_REQUESTS)
                {
                    return CyvovelStrings.ChangeRequests;
                }
                else if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.SYNC_ACC)
                {
                    return CyvovelStrings.SyncAcc;
                }
                return "";
            }

        }
      

        /// <summary>
        /// Failures are logged and not rethrown, so the IsAutoRunMode setter still stores the new
        /// value.
        /// </summary>
        public void SwitchToAutoMode()
        {
            try
            {
                RefreshAutoRunForm();
                _startupForm.BeginInvoke(new MethodInvoker(delegate
                {
                }));
            }
            catch (Exception ex)
            {
                Logger.ErrorException("error while switching to auto-mode", ex);
            }   

        }

        public void SwitchToNonAutoMode()
        {

        }

        private void RefreshAutoRunForm()
        {
           
        }

        /// <summary>
        /// The form is always created and returned so that the caller can report progress on it. It
        /// is shown and made CurrentForm only outside seamless mode.
        /// </summary>
        public LaunchForm ShowLaunchForm(string title)
        {
            Logger.Debug("showLaunchForm()");
            _launchForm = new LaunchForm(title);
            if (!PlayerAppContext.GetInstance().IsSeamless)
            {
                this.CurrentForm = _launchForm;
                Logger.Debug("showLaunchForm-Show...");
                _launchForm.Show();
                Logger.Debug("showLaunchForm-Refresh...");
                _launchForm.Refresh();
            }
            return _launchForm;
        }


        /// <summary>
        /// This only hides the form; disposal happens in DisposeAllFormsInternal.
        /// </summary>
        public void CloseLaunchForm()
        {
            if (_launchForm != null)
            {
                _launchForm.Hide();
            }
        }

        /// <summary>
        /// When runApplication is true, Application.Run blocks in a message loop until the startup
        /// form closes. When it is false, the runner callback is told first and the form is shown
        /// modelessly on an existing loop. In seamless mode, SeamlessMgr starts with the recording
        /// choices from the runner context.
        /// </summary>
        public void ShowStartupForm(bool runApplication)
        {
            if (!PlayerAppContext.GetInstance().IsSeamless)
            {
                InitForms();

              


                CurrentForm = _startupForm;
                if (runApplication)
                {                   
                    System.Windows.Forms.Application.Run(_startupForm);
                }
                else
                {
                    GuiRunner.ActiveRunner.GuiRunnerCallback.OnShowStartupForm(GuiRunner.ActiveRunner.Context);
                    _startupForm.Show();
                }
            }
            else
            {                
                SeamlessMgr.Start(GuiRunner.ActiveRunner.Context.IsErpRecordingSelected, GuiRunner.ActiveRunner.Context.IsUdRecordingSelected, GuiRunner.ActiveRunner.Context.IsWebRecordingSelected);
            }
        }

        
        /// <summary>
        /// The new height is h + h/2 + h/8 with integer division; for h = 200 it is 200 + 100 + 25
        /// = 325. The width becomes newWidth.
        /// </summary>
        internal void ResizeForm(string msg, Gui.Deprecated.PopupMessageForm msgForm, int newWidth)
        {
            int newHeight = msgForm.Height + (msgForm.Height / 2) + (msgForm.Height / 8);
            System.Drawing.Size size = new System.Drawing.Size(newWidth, newHeight);
            msgForm.Size = size;
        }

        /// <summary>
        /// Returns date2 minus date1 in whole milliseconds, truncated toward zero; the result is
        /// negative when date2 is earlier.
        /// </summary>
        public long GetDifference(DateTime date1, DateTime date2)
        {
            return (long)date2.Subtract(date1).TotalMilliseconds;
        }

        /// <summary>
        /// Building the value from its parts drops ticks below one millisecond and leaves Kind as
        /// Unspecified, so measured durations come out in whole milliseconds.
        /// </summary>
        public DateTime GetCurrentTime()
        {
            DateTime now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
        }
        
        /// <summary>
        /// The steps run in a fixed order: store the duration of the step being left, restart the
        /// timer, move the index, and only then update the transaction. The transaction check
        /// compares against the new CurrentStep.
        /// </summary>
        public void ShowNextActivity()
        {
            // On the very first call the index is -1, so CurrentStep is null and no duration is
            // stored from the default start time.
            if (CurrentStep != null)
            {
                long totalStepDuration = GetDifference(_currentStepStartTime, GetCurrentTime());
                CurrentStep.Stats.TotalStepDuration = totalStepDuration;
            }            

            _currentStepStartTime = GetCurrentTime();


            _currentStepIndex++;

            bool isNewTransaction = UpdateToNextTransactionIfNeeded();

            if (CurrentStep != null)
            {

                // In transaction run mode, auto-run stops at each transaction boundary. Going
                // through the property also clears IsTransactionRunMode.
                if (isNewTransaction && IsAutoRunMode && PlayerAppContext.GetInstance().IsTransactionRunMode)
                {
                    this.IsAutoRunMode = false;
                }

                CurrentStep.Stats.IsAutoRunMode = this.IsAutoRunMode;

                // When the step's activity only confirms a message box that is already shown in
                // the status bar, the activity is skipped and the expected result is shown
                // instead.
                if (!RecorderMgr.getInstance().PlayerEngine.IsUnsyncMessageScreen(CurrentStep, true))
                {
                    ShowActivity();
                }
                else
                {
                    // The logged step number is 1-based.
                    Logger.Info("skip step activity of step " + (_currentStepIndex + 1) + " because step activity is to confirm a message box window, while the message window displayed in status bar");
                    ShowExpected();
                }
            }
            else
            {
                // Moving past the last step ends auto-run and finishes the test.
                this.IsAutoRunMode = false;
                ShowEndTestForm();
            }
        }

        /// <summary>
        /// Moves forward at most one transaction per call, using == to match the new current step
        /// against the next transaction's StartingStep. For example, with transactions starting at
        /// steps 0 and 5, index 0 becomes 1 when the step index reaches 5.
        /// </summary>
        private bool UpdateToNextTransactionIfNeeded()
        {
            bool isNewTransaction = false;

            int nextTxnIndex = _currentTxnIndex + 1;

            if (CurrentStep != null)
            {
                if (nextTxnIndex < this.Test.Transactions.Count &&
                  this.Test.Transactions[nextTxnIndex].StartingStep == CurrentStep)
                {
                    _currentTxnIndex = nextTxnIndex;
                    isNewTransaction = true;
                }
            }
            else
            {
                // Past the last step the index still goes up, so CurrentTransaction becomes null
                // once it passes the count.
                _currentTxnIndex = nextTxnIndex;
                isNewTransaction = true;
            }


            return isNewTransaction;
        }

        public void ShowActivity()
        {
            ShowActivity(true, true);
        }

        /// <summary>
        /// Marks the activity phase, which FindSynchronizedStep and ShowExpected tell apart from
        /// the expected phase through IsInActivity.
        /// </summary>
        private void ShowActivity(bool toCheckSynchronization, bool fillValues)
        {
           
            IsInActivity = true;
            SetWaitCursor();
            RefreshAutoRunForm();
       }

        /// <summary>
        /// There are three outcomes: show the expected screen, resume a failed web step, or mark
        /// the step NOT_RUN and move on.
        /// </summary>
        public void ShowExpected()
        {
            if (ShouldShowExpectedScreen())
            {
                IsInActivity = false;
                SetWaitCursor();
                HighlightsHandler.getInstance().ClearHighlights();          

                RefreshAutoRunForm();
            }
            else if (ShouldContinueWithCurrentWebStep())
            {
                ContinueWithCurrentWebStep();
            }
            else
            {
                CurrentStep.RunStatus = OldRunStatus.NOT_RUN;
                // This can recurse through ShowNextActivity and back into ShowExpected, once for
                // each following step that is skipped the same way.
                ShowNextActivity();
            }
        }

        /// <summary>
        /// The expected screen is needed when the step has an expected result, expected-result
        /// comments, or cannot be auto-played under the current web player setting.
        /// </summary>
        private bool ShouldShowExpectedScreen()
        {
            return !HtmlUtils.isEmptyHtml(CurrentStep.ExpectedResult) ||
                !HtmlUtils.isEmptyHtml(CurrentStep.ExpectedResultComments) ||
                !CurrentStep.isAutoPlayable(PlayerAppContext.GetInstance().IsWebPlayerEnabled);
        }

        private void ContinueWithCurrentWebStep()
        {
            CurrentStep.RunResult = new StepRunnerResult
            {
                ActivityMessage = new MessageResult(
                    string.Format("Step will continue from action number {0}.", CurrentStep.DisplayableActionOrderToCuntinueFrom),
                    MessageType.INFO, string.Empty, string.Empty)
            };

            CurrentStep.RunResult.ActivityMessage = null;
        }

        /// <summary>
        /// All four conditions must hold: the web player is on, the step is a web step, its last
        /// run had errors, and a resume action order other than -1 was recorded.
        /// </summary>
        private bool ShouldContinueWithCurrentWebStep()
        {
            return PlayerAppContext.GetInstance().IsWebPlayerEnabled &&
                CurrentStep.IsWebStep && CurrentStep.RunResult.HasErrors &&
                this.CurrentStep.DisplayableActionOrderToCuntinueFrom != -1;
        }

        /// <summary>
        /// Clears highlights and stores settings with the wait cursor on, then puts back the
        /// default cursor.
        /// </summary>
        public void ShowEndTestForm()
        {
            SetWaitCursor();
            HighlightsHandler.getInstance().ClearHighlights();

            AppSettings.getInstance().storeSettings();
           
            SetDefaultCursor();
        }

        /// <summary>
        /// True while a step's activity screen is current, false while its expected screen is
        /// current.
        /// </summary>
        public bool IsInActivity { get; private set; }

        /// <summary>
        /// Null before the first advance (index -1) and after the last step. ShowNextActivity
        /// treats null as the end of the test.
        /// </summary>
        public TestStep CurrentStep
        {
            get
            {
                if (_currentStepIndex >= 0 && _currentStepIndex < this.Test.Steps.Count)
                {
                    return this.Test.Steps[_currentStepIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Null whenever the transaction index is out of range, including after the test has ended.
        /// </summary>
        public TestTransaction CurrentTransaction
        {
            get
            {
                if (_currentTxnIndex >= 0 && _currentTxnIndex < this.Test.Transactions.Count)
                {
                    return this.Test.Transactions[_currentTxnIndex];
                }
                return null;
            }
        }
        /// <summary>
        /// Highlights are cleared only in SAP player modes. The startup form is disposed, but its
        /// field keeps the reference. Errors are logged and not rethrown.
        /// </summary>
        public void Terminate()
        {
            try
            {
                if (LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode))
                {
                    // Clear all style-changed elements
                    HighlightsHandler.getInstance().ClearHighlights();
                }
               
                if (_startupForm != null)
                {
                    _startupForm.Dispose();
                }                
            }
            catch (Exception ex)
            {
                Logger.ErrorException("error in stop execution", ex);
            }
        }
        
        /// <summary>
        /// Scans forward from the current step and returns the index of the first step whose screen
        /// is synchronized and has screen data, or -1. Outside outline mode each step is checked
        /// twice, activity then expected. Starting at step 3 with isInActivity true, the checks run
        /// 3 activity, 3 expected, 4 activity, and so on.
        /// </summary>
        public int FindSynchronizedStep(bool isInActivity, out bool finishedInActivity)
        {
            int matchingStepIndex = -1;
            int step = _currentStepIndex;

            TestTransaction currentTxn = CurrentTransaction;
            while (step < this.Test.Steps.Count)
            {
                TestStep currentStep = this.Test.Steps[step];
                // Stops at the first step of a different transaction, so only the current
                // transaction's steps are searched.
                if (currentStep.Transaction != currentTxn)
                    break;

                StepSyncronizationResult sync = RecorderMgr.getInstance().PlayerEngine.CheckIfStepSynchronized(currentStep, isInActivity, false);
                if (sync.IsSynchronized && !sync.IsEmptyScreenData)
                {
                    matchingStepIndex = step;
                    break;
                }

                if (LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode))
                {
                    step++;
                }
                else
                {
                    if (!isInActivity)
                    {
                        step++;
                    }
                    isInActivity = !isInActivity; //check if this step is expectedScreen or activityScreen
                }

            }
            

            // After a match this is the phase that matched; otherwise it is the phase the scan
            // would have checked next.
            finishedInActivity = isInActivity;

            return matchingStepIndex;
        }

        public void SetDefaultCursor()
        {
            if (!PlayerAppContext.GetInstance().IsSeamless)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
        /// <summary>
        /// The wait cursor is used only in interactive, non-seamless runs; auto-run and seamless
        /// runs get AppStarting instead.
        /// </summary>
        public void SetWaitCursor()
        {
            if (!_isAutoRunMode && !PlayerAppContext.GetInstance().IsSeamless)
            {


                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            }
            else
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
            }
        }

        /// <summary>
        /// Modal and topmost, so it stays above the player windows until it is closed.
        /// </summary>
        public void ShowAboutForm(string title)
        {
            string version = StartupUtil.GetVersion(string.Format(CyvovelStrings.CYVOVEL_TestPlayer_Application, CorporateFinals.CORPORATE_NAME));
           
            string productName = string.Format(CyvovelStrings.CYVOVEL_TestPlayer, CorporateFinals.CORPORATE_NAME);
            Form aboutForm = new EvleVio.Forms.BaseAboutForm(version, title, productName);
            aboutForm.TopMost = true;
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Messenger.Send delivers synchronously, so the result written into the event by its
        /// handler can be read right afterwards. Only OK turns on troubleshoot mode.
        /// </summary>
        public void ShowTroubleshootingDialog(string title)
        {
            OpenCyvovelMessageBoxEvent dialogarg = new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, title, CyvovelStrings.TroubleshootingModeMessage, CyvovelStrings.CyvovelMessageBoxOperations_Yes, CyvovelStrings.CyvovelMessageBoxOperations_Cancel);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dialogarg);
            
            if (dialogarg.MessageBoxResult == MessageBoxResult.OK)
            {
                PlayerAppContext.GetInstance().IsRecorderTroubleshootMode = true;
            }

        }


        /// <summary>
        /// Disposal is tied to the startup form. When it is null, this call disposes nothing. When
        /// called off the form's thread, the work is posted with BeginInvoke and may still be
        /// pending when this method returns.
        /// </summary>
        public void InvokeDisposeAllForms()
        {
            try
            {
                if (_startupForm != null)
                {
                    if (_startupForm.InvokeRequired)
                    {
                        Logger.Info("dispose all forms invoked");
                        _startupForm.BeginInvoke(new MethodInvoker(DisposeAllFormsInternal));

                    }
                    else
                    {
                        DisposeAllFormsInternal();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.ErrorException("error while invoking dispose all forms", ex);
            }
        }

        /// <summary>
        /// Each field is set to null after disposal, so CloseLaunchForm and later dispose calls
        /// find nothing left to act on.
        /// </summary>
        private void DisposeAllFormsInternal()
        {
            try
            {
                Logger.Info("begin disposing all forms");               

                GuiUtils.safeDisposeForm(_startupForm);
                _startupForm = null;

                GuiUtils.safeDisposeForm(_launchForm);
                _launchForm = null;

                GuiUtils.safeDisposeForm(_webRecorderDebuggerForm);
                _webRecorderDebuggerForm = null;
                Logger.Info("end disposing all forms");


            }
            catch (Exception ex)
            {
                Logger.ErrorException("error while disposing all forms", ex);

            }
        }

        /// <summary>
        /// CanOpenNewManual blocks a second manual-step dialog while one is open. It is set back to
        /// true after the synchronous Send returns.
        /// </summary>
        public void ShowCreateManualStepForm(IntPtr window, string appName)
        {
            if (RecorderMgr.getInstance().ManualActionsHandler.CanOpenNewManual)
            {
                RecorderMgr.getInstance().ManualActionsHandler.CanOpenNewManual = false;
                OpenManualStepDialogEvent dialogarg = new OpenManualStepDialogEvent(window, appName);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dialogarg);
                RecorderMgr.getInstance().ManualActionsHandler.CanOpenNewManual = true;
            }
        }
    }
}
