/*
 * Coordinates one recording session in the player. A single process-wide instance holds the
 * multi-recorder engine, the player engine, the screenshot handler and the optional web documenter
 * and universal recorder engines, which callers assign through its properties before use. Start,
 * pause, resume and stop calls go to those engines and also flip the universal recorder's
 * IE/Chrome flags, so browser capture moves between the web documenter and the universal recorder.
 * Start and end times and the SAP pause/resume timestamps build up during the session and are
 * copied into upload or finish-playback requests. A failed save can loop through a retry dialog,
 * re-upload screenshots, and end by writing a local recovery zip.
 */
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NLog;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using WeltaRa.Utils;
using WeltaRa.WebSite;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.WebSite.ResponseXml;
using Cyvovel.Model;
using Cyvovel.Player.Interfaces;
using Cyvovel.Player.Recovery;
using Cyvovel.Player.Record.UD;
using Cyvovel.Player.Record.WebDocumenter;
using Cyvovel.Player.Screenshot;
using Cyvovel.Player.WebSite;
using TelraVan;
using TelraVan.Player.ScriptRunResult;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using TelraVan.Interfaces.Recorder;
using CyvovelPlayer.Wpf.Events;
using CyvovelPlayer.Wpf.MarkupExtensions;
using PlayerLogic.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Cyvovel.Player.Runner;

namespace Cyvovel.Player.Record
{
    /// <summary>
    /// Hub that turns user recording actions into engine calls and server requests. Most members
    /// read PlayerAppContext for launch mode, seamless mode and the current recording model.
    /// </summary>
    public class RecorderMgr
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Applied to both the start and the end time of every upload and finish-playback request.
        /// </summary>
        private const string DateFormat = "yyyyMMdd-HHmmss";
        /// <summary>
        /// Taken only while the first instance is being created in getInstance.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Set back to null by ClearInstance, so the next getInstance builds a new manager with a
        /// freshly resolved RecorderLogic and empty timestamp lists.
        /// </summary>
        private static RecorderMgr instance;
        /// <summary>
        /// Set only by StopRecording; until that runs it holds the DateTime default, and that value
        /// is what gets formatted into requests.
        /// </summary>
        private DateTime endRecordingTime;
        /// <summary>
        /// Stamped by StartRecording, RestartRecording and RestartPlayer.
        /// </summary>
        private DateTime startRecordingTime;
        /// <summary>
        /// Assigned from outside; most recording and request-building methods use it without a null
        /// check, so it must be set before StartRecording or any save.
        /// </summary>
        public MultiRecorderEngine MultiRecorderEngine { get; set; }
        public IPlayerEngine PlayerEngine { get; set; }
        public IManualRecorderHandler ManualActionsHandler { get; set; }
        public ScreenshotHandler ScreenshotHandler { get; set; }
        /// <summary>
        /// Only its nullness and its pause state are read here; the public property below exposes a
        /// setter only.
        /// </summary>
        private UniversalRecorderEngine universalRecorder { get; set; }
        public UniversalRecorderEngine UniversalRecorder
        {
            private get { return universalRecorder; }
            set
            {
                universalRecorder = value;
            }
        }

        public WebDocumenterEngine WebDocumenterEngine { get; set; }
        /// <summary>
        /// Only ever set, to true, by InitializedSapRecorderEngine in this class.
        /// </summary>
        public bool IsRecordingERP { get; set; }
        public bool IsSapRecorderInitialized { get; set; }

        /// <summary>
        /// Source of the universal recorder settings object whose ShouldRecordIE/ShouldRecordChrome
        /// flags the turn-on and turn-off helpers change.
        /// </summary>
        public IRecorderLogic RecorderLogic;

        /// <summary>
        /// Millisecond timestamps appended by PauseSapRecording and ResumeSapRecording. The list
        /// objects themselves, not copies, are placed on each request.
        /// </summary>
        public List<long> pauseTimestampsList;
        public List<long> resumeTimestampsList;
        /// <summary>
        /// Starts true, so a StopRecording call before any StartRecording returns at once.
        /// </summary>
        private bool isRecorderStopped = true;

        /// <summary>
        /// Singelton implementation of RecordMgr
        /// </summary>
        public static RecorderMgr getInstance()
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops two threads that both saw null from each building one.
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new RecorderMgr();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Clear the Singelton.
        /// </summary>
        public static void ClearInstance()
        {
            // Runs without the lock. Engines and handlers assigned to the old instance are not
            // carried over to the next one.
            instance = null;
        }

        private RecorderMgr()
        {
            
            // Resolved once per instance from the IoC container, so RecorderLogic is available
            // before any engine is assigned.
            RecorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
            pauseTimestampsList = new List<long>();
            resumeTimestampsList = new List<long>();
        }

        public bool IsWebDocumenterInitialized()
        {
            return (WebDocumenterEngine != null);
        }

        public bool IsWebDocumenterActive()
        {
            // Active means a documenter exists and is not paused. A documenter made by the
            // parameterless initializer starts paused, so this stays false until
            // ResumeWebRecording.
            return (IsWebDocumenterInitialized() && !WebDocumenterEngine.IsPaused());
        }

        internal void StopWebRecorder(bool keepRecord)
        {
            MultiRecorderEngine.StopWebRecorder(keepRecord);
        }

        public int[] saveRecording(bool isAppending)
        {
            // Counts the save click, then uploads synchronously with the progress page shown. The
            // request carries no test result, comment or signature date.
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateRecordSaveWasClicked();
            UploadMultiRecordingRequest uploadRecordingRequest = createUploadRecordingRequest(isAppending, null, null, null, null);
            logger.Info(string.Format("Upload recording. isAppending = {0}", isAppending));
            // The returned array is read by HandleUploadRecordingResult: element 0 is a ticket id
            // and a positive element 1 means the save succeeded.
            return PlayerWebSiteFacade.GetInstance().UploadScenario(uploadRecordingRequest, true);
        }

        private void HandleRecoverNow(UploadMultiRecordingRequest uploadRecordingRequest)
        {
            // Runs before every upload after the first in saveRecordingEnhancedRecoverySync. It
            // re-sends the current run's screenshot files and the web documenter step screenshots.
            UploadCurrentRunScreenshots();
        }

        public void HandleUploadRecordingResult(int[] uploadResult, out bool retry, out bool enableRecovery)
        {
            // Both outputs start false, so a seamless launch or a successful upload asks for
            // neither a retry nor recovery.
            retry = false;
            enableRecovery = false;
            
                // Site and not seamless - we handle the message box, otherwise we close the player and the vbs shows the message box
                if (!PlayerAppContext.GetInstance().IsSeamless)
                {
                    // Failure is a null result, fewer than two elements, or element 1 at or below
                    // zero. Examples: {123, 0} gives ticket 123 with networkIssue false; null or
                    // an empty array gives ticket 0 with networkIssue true.
                    if (uploadResult == null || uploadResult.Length <= 1 || uploadResult[1] <= 0)
                    {
                        int ticketId = 0;
                        bool networkIssue = true;

                        // "An error occurred while saving your scenario" and "Your scenario could not be saved"
                        if (uploadResult != null && uploadResult.Length >= 1)
                        {
                            ticketId = uploadResult[0];
                            networkIssue = false;
                        }
                        // A legacy recording model makes GetErrorMessage leave out the recovery
                        // explanation and help link.
                        bool oldSite = PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelLegacyRecording;
                        logger.Info("MessageBox. The scenario cannot be saved, ticket id is " + ticketId, "Error while saving scenario");
                        string linkToHelp;
                        string text = GetErrorMessage(ticketId, networkIssue, oldSite, out linkToHelp);

                        string caption = CyvovelStrings.ErrorWhileSavingScript;
                        // The DialogResult is read back from the event after Send returns, so the
                        // answer must be written onto the event by a recipient during Send. If
                        // nobody sets it, it stays None and both outputs stay false.
                        OpenRecoverMessageBoxEvent openMessageBoxEvent = new OpenRecoverMessageBoxEvent(DialogResult.None, caption, text, true, false);
                        Messenger.Default.Send(openMessageBoxEvent);
                        // Retry makes the recovery loop upload again. OK asks the caller to write
                        // the recovery zip.
                        retry = openMessageBoxEvent.DialogResult == DialogResult.Retry;
                        enableRecovery = openMessageBoxEvent.DialogResult == DialogResult.OK;
                    }

                }
        }

        public string GetErrorMessage(int ticketId, bool networkIssue, bool isOldSite, out string linkToHelp)
        {
            // The wording starts from either the instant-test or the script variant, depending on
            // launch mode.
            string text = LaunchModeHelper.IsInstantTestMode(PlayerAppContext.GetInstance().LaunchMode) ? CyvovelStrings.TheTestCannotBeSaved : CyvovelStrings.TheScriptCannotBeSaved;
            // Left empty unless the network-issue, non-legacy branch sets it.
            linkToHelp = "";

            // Three cases. Ticket 0 with a network issue adds the network text, plus the recovery
            // explanation and help link when the site is not legacy. Ticket 0 without a network
            // issue adds the generic text. Any other ticket is formatted into TicketIdIs, e.g. 57
            // gives the base text, a space, then that string with 57.
            if (ticketId == 0)
            {
                if (networkIssue)
                {
                    text += " " + CyvovelStrings.TicketId0NetworkIssue;
                    if (!isOldSite)
                    {
                        linkToHelp = "https://support.vendor.example/Recording-Recovery.htm";
                        text += CyvovelStrings.TicketIdRecoveryExplanation;
                    }
                }
                else
                {
                    text += " " + CyvovelStrings.TicketId0;
                }
            }
            else
            {
                text += " " + string.Format(CyvovelStrings.TicketIdIs, ticketId);
            }
            return text;
        }

        public void CreateRecoveryZipFile<T>(T request) where T :new()
        {
            // Collects the uid, screenshot group, a log-upload request built from both log files
            // and the multi-recorder engine, the scenario name, and the web documenter step
            // screenshots, then hands all of them with the request to RecoveryUtils.
            string uid = PlayerWebSiteFacade.GetInstance().GetUid();
            string screenshotGroupId = this.ScreenshotHandler.ScreenshotGroupId;
            var uploadLogRequest = PlayerWebSiteFacade.CreateUploadLogRequest(uid, PlayerDirectories.getInstance().LogFilePath, PlayerDirectories.getInstance().PlayerLogicLogFilePath, this.MultiRecorderEngine, false);
            var scenarioName = PlayerAppContext.GetInstance().ModelSpecificRecording.GetName();
            // With no documenter an empty list is passed, so the zip still gets built.
            List<Cyvovel.Model.Screenshot> webDocScreenshots = IsWebDocumenterInitialized() ? this.WebDocumenterEngine.GetAllStepsScreenshots() : new List<Cyvovel.Model.Screenshot>();
            
            RecoveryUtils.CreateRecoveryZipFile(request, uploadLogRequest, uid, screenshotGroupId, scenarioName, webDocScreenshots);
        }

        public void StartRecording()
        {
            try
            {
                logger.Info("StartRecording");
                // The flag is cleared before the engines start, so a StopRecording during or after
                // startup is not skipped.
                isRecorderStopped = false;
                        MultiRecorderEngine.StartRecording();
                        // Run after the engines start, so browser capture is routed by the
                        // documenter's current pause state.
                        DecideWhetherToActivateUniversalWebRecording();                   
                
                if (PlayerEngine != null)
                {
                    PlayerEngine.StartPlay();
                }
                // Any exception is logged and swallowed. A failure before this line leaves
                // startRecordingTime unchanged, while isRecorderStopped is already false.
                startRecordingTime = DateTime.Now;
                logger.Info("end StartRecording");
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        private void DecideWhetherToActivateUniversalWebRecording()
        {

            // A running, unpaused documenter takes browser capture from the universal recorder.
            // Otherwise the universal recorder is given IE and Chrome capture, subject to the
            // RecordWebUtb setting.
            if (IsWebDocumenterActive())
            {
                TurnOffUniversalRecorderForWeb();
            }
            else 
            {
                TurnOnUniversalRecorderForWeb();
            }
        }

        public ISAPRecorderEngine InitializedSapRecorderEngine()
        {
            logger.Info("Adding recorder type SAP");
            // A new engine is resolved and added on each call. The recorder domains come from the
            // multi-recorder engine, so that engine must already be set.
            var sapRecorderEngine = IocContainer.Container.Resolve<ISAPRecorderEngine>();
            sapRecorderEngine.Init(MultiRecorderEngine.RecordersDomains);
            MultiRecorderEngine.AddRecorderEngine(sapRecorderEngine);
            IsRecordingERP = true;
            IsSapRecorderInitialized = true;

            return sapRecorderEngine;
        }

        public void StartRecordingSap()
        {
            ISAPRecorderEngine sapRecorderEngine = MultiRecorderEngine.GetSapRecorderEngine();
            // Does nothing when no SAP engine has been added through InitializedSapRecorderEngine.
            if(sapRecorderEngine!=null)
            {
                sapRecorderEngine.StartRecording();
            }
        }

        //INIT WebDocumenter
        public void InitializedWebDocumenterEngine()
        {
            // The default documenter is created paused with status Undefined, which leaves web
            // capture with the universal recorder until it is resumed.
            var blackWhiteStateTemp = new WebRecorderBlackWhiteState { RecordStatus = WebDocumenterStatus.Undefined };
            var recordingData = new RecordingData
            {
                RecordingSystemType = RecordingSystemType.WEB_RECORDER,
                IsPaused = true,
                Data = blackWhiteStateTemp
            };
            InitializedWebDocumenterEngine(recordingData);
        }

        public void InitializedWebDocumenterEngine(RecordingData recordingData)
        {
            logger.Info("Adding recorder type WEB_RECORDER");
            // Data that is not a WebRecorderBlackWhiteState reaches the engine as null because of
            // the as-cast. The Oracle flag comes from the app context.
            WebDocumenterEngine = new WebDocumenterEngine(MultiRecorderEngine.RecordersDomains, recordingData.IsPaused, recordingData.Data as WebRecorderBlackWhiteState, PlayerAppContext.GetInstance().IsWebDocumenterEnabledForOracle);
            MultiRecorderEngine.AddRecorderEngine(WebDocumenterEngine);
        }

        public void RestartRecording()
        {
            logger.Info("RestartRecording");
            // Only the engines restart and the start time is reset. The stopped flag, end time and
            // timestamp lists are left as they are.
            MultiRecorderEngine.RestartRecording();
            startRecordingTime = DateTime.Now;
        }
        
        public void RestartPlayer()
        {
            logger.Info("RestartPlayer");
            RestartRecording();
            // PlayerEngine is used without a null check here, unlike in StartRecording and
            // StopRecording. The start time is stamped again after the player restarts.
            PlayerEngine.RestartPlayer();
            startRecordingTime = DateTime.Now;
        }

        public void StopRecording(bool keepRecord)
        {
            logger.Info("StopRecording keepRecord=" + keepRecord);
            // Makes repeated stops harmless. After StartRecording, a second StopRecording(true)
            // only logs and does not stop the engines again or move the end time.
            if(isRecorderStopped)
            {
                return;
            }

            isRecorderStopped = true;
            // The end time is taken before the engines stop, so time spent shutting them down is
            // not counted.
            endRecordingTime = DateTime.Now;

            MultiRecorderEngine.StopRecording(keepRecord);
            if (PlayerEngine != null)
            {
                PlayerEngine.Stop();
            }
        }

        public void PauseUDRecording()
        {
            logger.Info("PauseUDRecording ");
            if (UniversalRecorder != null)
            {
                // Pausing the universal recorder also clears its browser flags. Both this method
                // and the resume below do nothing when no universal recorder is set.
                UniversalRecorder.PauseUDRecording();

                TurnOffUniversalRecorderForWeb();
            }
        }

        public void ResumeUDRecording(bool isRecordWeb)
        {
            logger.Info("ResumeUDRecording ");
            if (UniversalRecorder != null)
            {
                UniversalRecorder.ResumeUDRecording();
                // Browser flags come back only when the caller says web capture is not being done
                // elsewhere (isRecordWeb false).
                if (!isRecordWeb)
                {
                    TurnOnUniversalRecorderForWeb();
                }
            }
        }

        public void PauseSapRecording()
        {
            // SAP pause and resume only record a timestamp here; no engine is called. The lists
            // are sent with the next upload or finish request.
            var timeOfPause = DateUtils.CurrentTimeMillis();
            this.pauseTimestampsList.Add(timeOfPause);
        }
        public void ResumeSapRecording()
        {
            var timeOfResume = DateUtils.CurrentTimeMillis();
            this.resumeTimestampsList.Add(timeOfResume);
        }

        public void PauseWebRecording()
        {
            logger.Info("PauseWebRecording ");
            if (IsWebDocumenterInitialized())
            {
                WebDocumenterEngine.PauseRecording();
                // Pausing the documenter gives browser capture back to the universal recorder.
                // Resuming (below) takes it away again.
                TurnOnUniversalRecorderForWeb();
            }
        }

        public void PauseWebRecordingFromRecordingInProgress()
        {
            logger.Info("PauseWebRecordingFromRecordingInProgress ");
            if (IsWebDocumenterInitialized())
            {
                // Same hand-back of browser capture as PauseWebRecording; only the documenter
                // method called differs.
                WebDocumenterEngine.PauseRecordingFromRecordingInProgress();
                TurnOnUniversalRecorderForWeb();
            }
        }

        public void ResumeWebRecording()
        {
            logger.Info("ResumeWebRecording ");
            if (IsWebDocumenterInitialized())
            {
                WebDocumenterEngine.ResumeRecording();
                TurnOffUniversalRecorderForWeb();
            }
        }

        private void TurnOnUniversalRecorderForWeb()
        {
            //Turn on UTB to record web
            if (AppSettings.getInstance().RecordWebUtb && RecorderLogic.GetUniversalRecorderSettings() != null)
            {
                RecorderLogic.GetUniversalRecorderSettings().ShouldRecordIE = true;
                RecorderLogic.GetUniversalRecorderSettings().ShouldRecordChrome = true;
            }
        }

        private void TurnOffUniversalRecorderForWeb()
        {

            // The RecordWebUtb setting is not checked here. IE is always turned off, but Chrome
            // only when the Chrome extension is installed, so without it Chrome capture stays with
            // the universal recorder.
            if (RecorderLogic.GetUniversalRecorderSettings() != null)
            {
                RecorderLogic.GetUniversalRecorderSettings().ShouldRecordIE = false;
                if (WebContext.CurrentContext.IsChromeExtensionInstalled)
                {
                    RecorderLogic.GetUniversalRecorderSettings().ShouldRecordChrome = false;
                }
            }
        }

        public bool IsRecordingUniversalEnabled()
        {
            return UniversalRecorder != null;
        }

        public bool IsUniversalRecordingPaused()
        {
            // Counts as paused when no universal recorder is set, e.g. null gives true.
            bool isPaused = true;
            if (UniversalRecorder != null)
            {
                isPaused = UniversalRecorder.IsPaused();
            }
            return isPaused;
        }

        private void uploadRecordingAsync(bool isAppending, IWebSiteCallback safeWebSiteCallback)
        {
            logger.Info(string.Format("Upload recording async. isAppending = {0}", isAppending));
            // Same request as saveRecording, but sent asynchronously through the callback and
            // without counting the save click.
            UploadMultiRecordingRequest request = createUploadRecordingRequest(isAppending, null, null, null, null);
            PlayerWebSiteFacade.GetInstance().UploadScenarioAsync(request, safeWebSiteCallback);
        }

        public void finishTestAsync(ScriptRunResult scriptRunResult)
        {
            logger.Info(string.Format("finishTestAsync. testResult = {0}, textComment = {1}",
                            scriptRunResult.TestRunStatus, scriptRunResult.TestRunComment));
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateRecordSaveWasClicked();

            // The callback and the save-started notice both go to GuiRunner.ActiveRunner, which
            // must be set.
            IWebSiteCallback webSiteCallback = new FinishTestCallback(GuiRunner.ActiveRunner);
            FinishPlaybackRequest finishPlaybackRequest = createFinishPlaybackRequest(scriptRunResult);
            // The request is null when no multi-recorder engine is set. Then nothing is sent and
            // OnSaveStarted is not raised.
            if(finishPlaybackRequest!=null)
            {
                PlayerWebSiteFacade.GetInstance().FinishTestAsync(finishPlaybackRequest, webSiteCallback);
                string testName = getTestName();
                GuiRunner.ActiveRunner.GuiRunnerCallback.OnSaveStarted(GuiRunner.ActiveRunner.Context, testName);
            }
        }

        public int[] finishTestSync(FinishPlaybackRequest finishPlaybackRequest)
        {
            return PlayerWebSiteFacade.GetInstance().FinishTest(finishPlaybackRequest);
        }

        public DateTime? ValidateSignature(string password)
        {
          AppBaseResponse appBaseResponse = PlayerWebSiteFacade.GetInstance().ValidateSignature(password);
            // A sign date is returned only for a SignatureValidationResponse whose result is true.
            // Any other response type or a false result gives null.
            if(appBaseResponse is SignatureValidationResponse && ((SignatureValidationResponse) appBaseResponse).result)
            {
                return ((SignatureValidationResponse) appBaseResponse).signDate;
            }
            return null;
        }

        public int[] saveRecordingEnhancedSync(string testResult, string textComment, string textActualResult, DateTime? signatureDate)
        {
            // The progress page shows only when the site launched the player and it is not
            // seamless. This path has no retry dialog and no statistics update.
            bool showProgressPage = LaunchByHelper.IsSite(PlayerAppContext.GetInstance().LaunchBy) && !PlayerAppContext.GetInstance().IsSeamless;
            UploadMultiRecordingRequest uploadRecordingRequest = createUploadRecordingRequest(false, testResult, textComment, textActualResult, signatureDate);
            return PlayerWebSiteFacade.GetInstance().UploadScenario(uploadRecordingRequest, showProgressPage);
        }

        public int[] saveRecordingEnhancedRecoverySync(string testResult, string textComment, string textActualResult)
        {
            logger.Info(string.Format("saveRecordingEnhancedSync. testResult = {0}, textComment = {1},  actualResult = {2}",
                                                    testResult, textComment, textActualResult));
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateRecordSaveWasClicked();

            bool showProgressPage = LaunchByHelper.IsSite(PlayerAppContext.GetInstance().LaunchBy) && (!PlayerAppContext.GetInstance().IsSeamless);
            UploadMultiRecordingRequest uploadRecordingRequest = createUploadRecordingRequest(false, testResult, textComment, textActualResult, null);

            bool retry = true;
            // Starts at -1 so the first pass counts as try 0 and skips HandleRecoverNow. Each
            // later pass re-sends screenshots and then uploads the same request object again.
            int tries = -1;
            bool enableRecovery = false;
            int[] uploadResult = null;
            // Ends once HandleUploadRecordingResult returns retry false: on success, in seamless
            // mode, or when the user picks anything but Retry. Example: fail, Retry, fail, OK
            // gives two uploads, one screenshot re-send and a recovery zip.
            while (retry)
            {
                tries++;
                if (tries > 0)
                {
                    HandleRecoverNow(uploadRecordingRequest);
                }
                uploadResult = PlayerWebSiteFacade.GetInstance().UploadScenario(uploadRecordingRequest, showProgressPage);
                HandleUploadRecordingResult(uploadResult, out retry, out enableRecovery);
            }


            if (enableRecovery)
            {
                CreateRecoveryZipFile(uploadRecordingRequest);
            }
            // Returns the result of the last upload only.
            return uploadResult;
        }

        public void cancelRecording()
        {
            logger.Info("Start Cancel Recording");
            // Both parts are null-checked, so this can be called before the engines or the
            // screenshot handler are assigned.
            if (MultiRecorderEngine != null)
            {
                logger.Info("Call RecorderEngine.CancelRecording()");
                MultiRecorderEngine.CancelRecording();
            }
            if (ScreenshotHandler != null)
            {
                logger.Info("Call ScreenshotHandler.CancelUpload(). ScreenshotGroupId=" + ScreenshotHandler.ScreenshotGroupId);
                ScreenshotHandler.CancelUpload();
            }
        }

        public UploadMultiRecordingRequest createUploadRecordingRequest(bool isAppend, String testResult, string txtComment, String actualResult, DateTime? signatureDate)
        {
            logger.Info("creat UploadRecordingRequest");

            UploadMultiRecordingRequest request = new UploadMultiRecordingRequest();
            // The session's timestamp lists go out by reference, together with the entries filled
            // in by the multi-recorder engine.
            request.pauseTimestampsList = pauseTimestampsList;
            request.resumeTimestampsList = resumeTimestampsList;
            request.recordingDataList = new List<RecordingDataEntry>();
            MultiRecorderEngine.FillRecordingDataEntryList(request.recordingDataList);

            request.append = isAppend;
            request.stepIdToBreak = PlayerAppContext.GetInstance().stepIdToBreak;
            request.troubleshootingMode = PlayerAppContext.GetInstance().IsRecorderTroubleshootMode;
            request.startTime = convertToServerTime(startRecordingTime);
            request.endTime = convertToServerTime(endRecordingTime);

            // Needs ScreenshotHandler to be set.
            request.screenshotGroupId = ScreenshotHandler.ScreenshotGroupId;
            request.uid = PlayerWebSiteFacade.GetInstance().GetUid();
            request.signatureDate = signatureDate;
            // Appended uploads leave the test result, comment, actual result and scenario
            // name/description unset. A full upload fills them from the arguments and the current
            // recording model.
            if (!isAppend)
            {
                // A non-empty result is turned into its RunStatus description. A null or empty one
                // is passed through unchanged.
                request.testResult = !string.IsNullOrEmpty(testResult) ? new EnumerationExtension(typeof(RunStatus)).GetDescription(testResult) : testResult;
                request.comment = txtComment;
                request.actualResult = actualResult;
                request.scenarioName = PlayerAppContext.GetInstance().ModelSpecificRecording.GetName();
                request.scenarioDesc = PlayerAppContext.GetInstance().ModelSpecificRecording.GetDescription();
            }
            return request;
        }

        private static string convertToServerTime(DateTime time) {
            // Only CyvovelTMRecording targets get UTC; other recordings send local time. Either
            // way the format is yyyyMMdd-HHmmss, for example 20240131-154502.
            if (PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelTMRecording) {
                time = time.ToUniversalTime();
            }
            return time.ToString(DateFormat);
        }

        public FinishPlaybackRequest createFinishPlaybackRequest(ScriptRunResult scriptRunResult)
        {
            // Without a multi-recorder engine nothing is built and null is returned.
            // finishTestAsync depends on that to skip the send.
            if (MultiRecorderEngine != null)
            {
                logger.Info(string.Format("finishTestSync. testResult = {0}, textComment = {1}", scriptRunResult.TestRunStatus, scriptRunResult.TestRunComment));
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateRecordSaveWasClicked();
                logger.Info("building 'finish playback' request data...");

                FinishPlaybackRequest request = new FinishPlaybackRequest();
                request.recordingDataList = new List<RecordingDataEntry>();
                request.pauseTimestampsList = pauseTimestampsList;
                request.resumeTimestampsList = resumeTimestampsList;
                MultiRecorderEngine.FillRecordingDataEntryList(request.recordingDataList);
                request.testResult = new EnumerationExtension(typeof(RunStatus)).GetDescription(scriptRunResult.TestRunStatus);
                request.comment = scriptRunResult.TestRunComment;
                request.signatureDate = scriptRunResult.SignatureDate;
                request.screenshotGroupId = ScreenshotHandler.ScreenshotGroupId;
                request.startTime = convertToServerTime(startRecordingTime);
                request.endTime = convertToServerTime(endRecordingTime);
                // The server is asked to create a scenario only for the two intelligent launch
                // modes.
                bool createScenario = PlayerAppContext.GetInstance().LaunchMode == LaunchMode.LMT_IntelligentWithCredentials
                                    || PlayerAppContext.GetInstance().LaunchMode == LaunchMode.LMT_IntelligentPause;
                request.createScenario = createScenario;
                int pausedStepIndex = -1;
                string pausedInstructionUid = string.Empty;
                string pausedParamsXml = null;
                // Only in pause mode are the paused parameters file read (when present) and the
                // paused instruction uid copied. The step index is always sent as -1 and
                // correlation values as null.
                if (PlayerAppContext.GetInstance().IsPauseMode)
                {
                    
                    if (File.Exists(PlayerDirectories.getInstance().UserPausedParamsFilePath))
                    {
                        pausedParamsXml = readPauseParamsData(PlayerDirectories.getInstance().UserPausedParamsFilePath);
                    }
                    pausedInstructionUid = scriptRunResult.PausedInstructionUid;
                }
                request.pausedStepIndex = pausedStepIndex;
                request.pausedInstructionUid = pausedInstructionUid;
                request.correlationValues = null;
                request.pausedParamsXml = pausedParamsXml;
                // The whole run result goes along as JSON only in player launch modes.
                if (LaunchModeHelper.IsPlayer(PlayerAppContext.GetInstance().LaunchMode))
                {
                    request.json = JsonConvert.SerializeObject(scriptRunResult);
                }
                request.scenarioName = scriptRunResult.TestName;
                logger.Info("end of building 'finish playback' request data");
                return request;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read. Read errors are logged, not
        /// thrown, and the file is read as UTF-8.
        /// </summary>
        private string readPauseParamsData(string pausedParamsFilePath)
        {
            //read pause.xml
            string pausedParamsXml = null;
            FileInfo pausedUserFileInfo = new FileInfo(pausedParamsFilePath);
            if (pausedUserFileInfo.Exists)
            {
                try
                {
                    logger.Info("read paused  user parameters values file: " + pausedUserFileInfo.FullName);                    
                    pausedParamsXml = File.ReadAllText(pausedParamsFilePath, Encoding.UTF8);
                    
                }
                catch (Exception ex)
                {
                    logger.ErrorException("error while reading paused params file", ex);
                }
            }
            else
            {
                logger.Warn("paused parameters file doesn't exist, the recording will not include paused parameters data");
            }

            return pausedParamsXml;
        }

        private string getTestName()
        {
            // Uses the current Test's name when there is one, otherwise the recording model's
            // name.
            Test test = PlayerAppContext.GetInstance().Test;
            if(test!=null)
            {
                return test.Name;
            }else
            {
                return PlayerAppContext.GetInstance().ModelSpecificRecording.GetName();
            }
        }

        public LaunchMode GetLaunchMode()
        {
            return PlayerAppContext.GetInstance().LaunchMode;
        }

        public void ShowUniversalRecorderSettingsDialog()
        {
            // The dialog opens only if something is subscribed to this event on the default
            // messenger.
            Messenger.Default.Send(new OpenUniversalRecorderSettingsDialogEvent());
        }

        public bool IsRecordingWeb()
        {
            // Counts as paused, so not recording, when no documenter exists.
            bool isPaused = true;
            if (IsWebDocumenterInitialized())
            {
                isPaused = WebDocumenterEngine.IsPaused();
            }

            return (!isPaused);
        }

        public bool IsRecordingWebAndNotOnlyOracle()
        {
            // The && short-circuit means BlackWhiteState is read only when a documenter exists and
            // is recording. Oracle-web-only mode counts as not recording general web.
            return (IsRecordingWeb()
                    && !(WebDocumenterEngine.BlackWhiteState.RecordStatus == WebDocumenterStatus.RECORD_ORACLE_WEB_ONLY));
        }

        public ISAPRecorderEngine GetSapRecorderEngine()
        {
            // Returns whatever the multi-recorder engine finds, which StartRecordingSap treats as
            // possibly null.
            return MultiRecorderEngine.GetSapRecorderEngine();
        }

        private void UploadCurrentRunScreenshots()
        {
            // Re-sends every file in the current run screenshot folder, then the documenter step
            // screenshots.
            string screenshotsDir = PlayerDirectories.getInstance().CurrentRunScreenshotDirectory;
            UploadScreenshots(screenshotsDir);
            UploadWebDocumenterScreenshots();
        }

        private void UploadWebDocumenterScreenshots()
        {
            if (IsWebDocumenterInitialized())
            {
                List<Cyvovel.Model.Screenshot> webDocScreenshots = this.WebDocumenterEngine.GetAllStepsScreenshots();
                // Null entries in the documenter's list are skipped.
                foreach (Cyvovel.Model.Screenshot webDocumenterScreenshot in webDocScreenshots)
                {
                    if (webDocumenterScreenshot != null)
                    {
                        ScreenshotHandler.UploadScreenshot(webDocumenterScreenshot);
                    }

                }
            }
        }

        private void UploadScreenshots(string screenshotsDir)
        {
            foreach (string screenshotFullPath in Directory.GetFiles(screenshotsDir))
            {
                // The id is the path with the folder text and .png/.Png removed. With folder
                // C:\shots\ the file C:\shots\step12.png gives step12. If the folder has no
                // trailing separator, the id keeps a leading one, e.g. \step12. A .PNG suffix is
                // not removed.
                string id = screenshotFullPath.Replace(screenshotsDir, "");
                id = id.Replace(".png", "");
                id = id.Replace(".Png", "");
                ScreenshotHandler.UploadScreenshot(screenshotFullPath, id);
            }
        }

        public bool HandleSpy()
        {
            // This spy method and the three below call the web documenter directly, so one must
            // already be initialized.
            return WebDocumenterEngine.HandleSpy();
        }

        public void SendSpyRawEventToQueue(SpyRawEvent spyRawEvent)
        {
            WebDocumenterEngine.SendSpyRawEventToQueue(spyRawEvent);
        }

        public void StopSpy()
        {
            WebDocumenterEngine.StopSpy();
        }

        public ChromeExtensionStatus validateChromeExtensionStatus()
        {
            return WebDocumenterEngine.validateChromeExtensionStatus();
        }
    }
}
