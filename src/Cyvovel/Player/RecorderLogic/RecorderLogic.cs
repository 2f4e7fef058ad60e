/*
 * Coordinates one recording session: it builds recorder engines from a list of RecordingData,
 * starts, pauses, resumes, stops, saves or cancels them through the RecorderMgr singleton, and
 * reports outcomes to the UI by sending message-box and shutdown events over the MVVM Light
 * messenger. InitRecorderEngines creates a fresh MultiRecorderEngine and the manual-actions
 * handler. Manual instructions, defects and validity checks all read those objects, so that method
 * must run before them; StartRecordFromPlayer calls it itself, while StartRecord does not.
 * RecordingStage is this class's own progress marker. Launch mode, the seamless flag and the
 * model-specific recording in PlayerAppContext choose which save, cancel and follow-up-page paths
 * run.
 */
using Cyvovel.Player.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using TelraVan;
using TelraVan.Interfaces.Recorder;
using TelraVan.Recorder;
using TelraVan.Recorder.Manual;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using CyvovelPlayer.Wpf.Events;
using EvleVio.Localization;
using WeltaRa.Browser;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using WeltaRa.Utils;
using static WeltaRa.Utils.Image.SingleScreenImageCaptureLogic;
using WeltaRa.WebSite;
using Cyvovel.Player.Interfaces;
using Cyvovel.Player.Record;
using Cyvovel.Player.Record.Manual.Defect;
using Cyvovel.Player.Record.UD;
using Cyvovel.Player.Runner;
using Cyvovel.Player.Runner.Seamless;
using Cyvovel.Player.SapGui;
using Cyvovel.Player.Screenshot;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;
using Cyvovel.UniversalDocumenter;
using PlatformConnector.Chrome;
using PlayerLogic.Interfaces;

namespace Cyvovel.Player.RecorderLogic{
    public class RecorderLogic : IRecorderLogic {

        private const string NothingWasRecordedHelpUrl = "https://help.example/1045341931";
        private const string UnexpectedFailureHelpUrl = "https://help.example/troubleshooting/unexpected-failure";

        /// <summary>
        /// One logger shared by every instance; start, engine setup and failures are all written
        /// here.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Plain holder for synchronization input; nothing in this class reads it except its
        /// getter.
        /// </summary>
        public SynchronizationParams SynchronizationParams { get; set; }
        public List<Txn> RequestedTxns  { get; set; }
        /// <summary>
        /// Progress marker owned by this class: GOT_INIT_DATA after construction, RECORDING after a
        /// successful StartRecord, STOP after StopRecord, SAP_SESSION_DESTROYED after a session
        /// loss or a cancel.
        /// </summary>
        public RecordingStage RecordingStage { get; set; }

        public DownloadOracleRecordingDataResponse OracleRecordingData { get; set; }
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;
        /// <summary>
        /// Shared settings object resolved from the IoC container; InitRecorderEngines and
        /// CreateDefectInfo read its screen holder and write its black/white state, so later
        /// changes to it affect engines built afterwards.
        /// </summary>
        public readonly UniversalRecorderSettings UniversalRecorderSettings;


        public RecorderLogic()
        {
            // Resolved from the container rather than created, so any other component resolving
            // UniversalRecorderSettings from the same container registration sees the screen and
            // browser flags set below.
            UniversalRecorderSettings = IocContainer.Container.Resolve<UniversalRecorderSettings>();
            UniversalRecorderSettings.RecordedScreen = System.Windows.Forms.Screen.PrimaryScreen;

            // Browser recording through the universal settings starts switched off; web capture is
            // driven by the WEB_RECORDER engine instead.
            UniversalRecorderSettings.ShouldRecordIE = false;
            UniversalRecorderSettings.ShouldRecordChrome = false;
            RecordingStage = RecordingStage.GOT_INIT_DATA;
            chromeEventHandlerHelper = IocContainer.Container.Resolve<ChromeEventHandlerHelper>();
            // Spy responses from the browser extension reach HandleSpyElementCaptured through this
            // subscription, which is made once per instance.
            chromeEventHandlerHelper.OnEventResponseInSpyMode += HandleSpyElementCaptured;

        }

        public void SetWebDriverTabId(string tabId)
        {
            RecorderMgr.getInstance().WebDocumenterEngine.SetWebDriverTabId(tabId);
        }

        /// <summary>
        /// Returns null when no web documenter engine exists yet, for example before a WEB_RECORDER
        /// entry has been initialized.
        /// </summary>
        public string GetWebDriverTabId()
        {
            if (RecorderMgr.getInstance().WebDocumenterEngine != null)
                return RecorderMgr.getInstance().WebDocumenterEngine.GetWebDriverTabId();

            return null;
        }

        public void SetRequestedTxns(List<Txn> list)
        {
            this.RequestedTxns = list;
        }

        public void SetOracleRecordingData(DownloadOracleRecordingDataResponse OracleRecordingData)
        {
            this.OracleRecordingData = OracleRecordingData;
        }

        public DownloadOracleRecordingDataResponse GetOracleRecordingData()
        {
            return OracleRecordingData;
        }

        public void StopRecord()
        {
            RecordingStage = RecordingStage.STOP;
            RecorderMgr.getInstance().StopRecording(true);
        }

        public void StopWebRecorder()
        {
            RecorderMgr.getInstance().StopWebRecorder(true);
        }

        public void HandleSapSessionClosed(string errorDialogMsg, string errorDialogCaption)
        {
            Logger.Debug("The SAP session was closed. The recording cannot be continued");
            RecordingStage = RecordingStage.SAP_SESSION_DESTROYED;
            if (!string.IsNullOrEmpty(errorDialogMsg))
            {
                Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, errorDialogCaption, errorDialogMsg));
            }

            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.SapSessionDestroyed = true;
        }

        /// <summary>
        /// return list of oracle application details
        /// </summary>
        /// <returns>oracle application details list</returns>
        public List<WebApplicationDetails> GetOracleAppplicationDetails()
        {
            // Starts with an empty list so callers get an empty result, not null, when no
            // recording data was set; when data exists, the response's own list reference is
            // returned.
            List<WebApplicationDetails> oracleAppspecifications = new List<WebApplicationDetails>();
            if (OracleRecordingData != null)
            {
                oracleAppspecifications = OracleRecordingData.OracleApplicationDetails;
            }

            return oracleAppspecifications;
        }

        /// <summary>
        /// In instant test and seamless modes, this is the method to save the final result data.
        /// In normal mode, the recording is saved when a model specific recording exists.
        /// </summary>
        /// <param name="testResult">score sent by the user</param>
        /// <param name="textComment">Instant Test Join comments sent by the user</param>
        /// <param name="textActualResult">Instant Test Join actual result data (entered by the user)</param>
        ///<param name="signatureDate">(nullable)Instant Test Join signature date (entered by the user)</param>
        public int[] SaveRecord(string testResult, string textComment,string textActualResult, DateTime? signatureDate)
        {
            // Stays null on the seamless instant-test path and when neither mode applies, so
            // callers must accept a null result.
            int[] executionDetails = null;
            if (LaunchModeHelper.IsInstantTestMode(PlayerAppContext.GetInstance().LaunchMode))//Instant Test Mode
            {
                if (PlayerAppContext.GetInstance().IsSeamless)
                {
                    // The seamless recovery save returns nothing, which is why executionDetails is
                    // left null on this branch and signatureDate is not passed.
                    RecorderMgr.getInstance().saveRecordingEnhancedRecoverySync(testResult, textComment, textActualResult);
                }
                else
                {
                    executionDetails = RecorderMgr.getInstance().saveRecordingEnhancedSync(testResult, textComment, textActualResult, signatureDate);
                }
            }
            else if(PlayerAppContext.GetInstance().ModelSpecificRecording != null)//Normal Recording Mode
            {
                executionDetails = SaveRecording();
            }
            return executionDetails;
        }

        public int[] SaveRecording()
        {
            // Requires PlayerAppContext.ModelSpecificRecording to be set; its IsAppending result
            // tells RecorderMgr whether to add to an existing scenario rather than create a new
            // one.
            bool isAppending = PlayerAppContext.GetInstance().ModelSpecificRecording.IsAppending();
            return RecorderMgr.getInstance().saveRecording(isAppending);
        }

        public UploadMultiRecordingRequest CreateUploadRecordingRequest(bool isAppend, string testResult, string txtComment, string actualResult)
        {
            // The trailing null is passed for the last createUploadRecordingRequest argument, so
            // requests built here never supply it.
            return RecorderMgr.getInstance().createUploadRecordingRequest(isAppend, testResult, txtComment, actualResult, null);
        }

        public UniversalRecorderSettings GetUniversalRecorderSettings()
        {
            return UniversalRecorderSettings;
        }

        public void CancelRecord()
        {
            // Cancel reuses the SAP_SESSION_DESTROYED stage, so code reading the stage sees a
            // cancel and a lost session as the same value.
            RecordingStage = RecordingStage.SAP_SESSION_DESTROYED;
            RecorderMgr.getInstance().cancelRecording();
            StatisticsMgr.getInstance().Stats.CancelPressed = true;
            // The site is told about the cancel last, after the local recording is discarded and
            // the statistics flag is set.
            PlayerWebSiteFacade.GetInstance().CancelTestRunAsync();
        }

        public bool IsRecordingValid()
        {
            // Reads the engine created by InitRecorderEngines, so it cannot be called before
            // engines are initialized.
            return RecorderMgr.getInstance().MultiRecorderEngine.GetRecordingValidity().IsValid;
        }

        public void DisplayInvalidRecordMessageAndShutDown()
        {
            // The message box is sent before cancelling so the user is told that nothing was
            // recorded before the recorder is discarded and shut down.
            Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle,CyvovelStrings.NothingWasRecorded,CyvovelStrings.Close, null,NothingWasRecordedHelpUrl));
            
            RecorderMgr.getInstance().cancelRecording();
            this.Terminate();
            Messenger.Default.Send(new ShutdownRecorderEvent(false));
        }

        /// <summary>
        /// Asks the user whether to keep the finished recording, then saves it or discards it and
        /// shuts the recorder down, depending on the answer.
        /// </summary>
        public void ShowSaveDiscardEndRecordingDialog()
        {

            // Counts that the end-of-recording form was shown, before the dialog is displayed.
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateEndRecordingFormDisplayed();

            OpenCyvovelMessageBoxEvent messageBoxEvent = new OpenCyvovelMessageBoxEvent(MessageBoxResult.None,
                CyvovelStrings.PleaseSetProxyAddress,
                string.Format(CyvovelStrings.RecordingWasCompletedSaveTestScenario, PlayerAppContext.GetInstance().ModelSpecificRecording.GetName()),
                CyvovelStrings.Save ,CyvovelStrings.Discard);
            Messenger.Default.Send(messageBoxEvent);


            // The result is read right after Send returns, so this relies on the message handler
            // filling MessageBoxResult while the event is being sent; any value other than OK,
            // including the initial None, takes the discard path.
            if (messageBoxEvent.MessageBoxResult == MessageBoxResult.OK)
            {
                this.SaveRecording();
            }
            else
            {
                this.CancelRecording();
            }
        }

        /// <summary>
        /// Discards the recording, opens the follow-up site page where the launch calls for one,
        /// then shuts the recorder down, in that order.
        /// </summary>
        private void CancelRecording()
        {
            /* KEEP! Very important */
            RecorderMgr.getInstance().cancelRecording();
            this.OpenWebPageForCancel();
            this.Terminate();
        }

        /// <summary>
        /// Highlights are cleared only in SAP player launch mode; every other mode goes straight to
        /// the shutdown event.
        /// </summary>
        public void Terminate()
        {
            if (LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode))
                HighlightsHandler.getInstance().ClearHighlights();
            Messenger.Default.Send(new ShutdownRecorderEvent(false));
        }

        public void AddManualInstruction(string text, GuiCommentContext context)
        {
            // Needs ManualActionsHandler, which is set only by InitRecorderEngines; the comment is
            // stamped with the current time in milliseconds and a date string.
            RecorderMgr.getInstance().ManualActionsHandler.AddComment(context, text, DateUtils.CurrentTimeMillis(), DateUtils.CurrentDateDebug4Java());
        }

        public void AddManualInstructionToNextStep(string text)
        {
            // Same as AddManualInstruction with the context fixed to NEXT_STEP.
            var context = GuiCommentContext.NEXT_STEP;
            RecorderMgr.getInstance().ManualActionsHandler.AddComment(context, text, DateUtils.CurrentTimeMillis(), DateUtils.CurrentDateDebug4Java());
        }

        /// <summary>
        /// Unlike StartRecord, this path builds RecordingData from the given system types and
        /// initializes engines itself, but leaves RecordingStage, statistics and AppSettings
        /// unchanged.
        /// </summary>
        public void StartRecordFromPlayer(List<RecordingSystemType> recordingTypes)
        {
            chromeEventHandlerHelper.ValidateChromeExtensionStatus();
            InitCurrentRunRecorderDependencies();
            List<RecordingData> list = new RecordingDataBuilder().BuildPlayerRecordingData(recordingTypes);
            InitRecorderEngines(list);
            RecorderMgr.getInstance().StartRecording();

        }

        /// <summary>
        /// Starts recording with engines that were already initialized and maps any failure to a
        /// StartRecordingStatus; on success it also marks the stage as RECORDING and syncs
        /// AppSettings from the same list.
        /// </summary>
        public StartRecordingStatus StartRecord(List<RecordingData> recordingDataList)
        {

            Logger.Info($"start recording at {DateTime.Now}");
            try
            {
                chromeEventHandlerHelper.ValidateChromeExtensionStatus();
                InitCurrentRunRecorderDependencies();
                // Per-run directories and the screenshot handler are set up first, so the engines
                // can write screenshots as soon as recording starts.
                RecorderMgr.getInstance().StartRecording();
                RecordingStage = RecordingStage.RECORDING;
                // Seamless runs skip the start statistics and the display-scaling warning.
                if (!PlayerAppContext.GetInstance().IsSeamless)
                {
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateRecordingStart();
                    ShowMessageDisplaySettingsWebRecording();
                }
                // Settings are stored only after a successful start; any exception before this
                // line leaves AppSettings unchanged.
                UpdateAppSettings(recordingDataList);
                Logger.Info($"end start recording at {DateTime.Now}");
                return StartRecordingStatus.SUCCESS;
            }
            catch (ConnectToSystemException ex)
            {
                Logger.ErrorException("error on startRecord", ex);
                // Each failure path stops without saving (false) and shuts the multi-engine down;
                // RecordingStage is not changed on these paths.
                RecorderMgr.getInstance().StopRecording(false);
                RecorderMgr.getInstance().MultiRecorderEngine.ShutDown();
                return GetRecordingStatus(ex.EngineType);
            }
            catch (StartRecordingException ex)
            {
                Logger.ErrorException("error on startRecord", ex);
                RecorderMgr.getInstance().StopRecording(false);
                RecorderMgr.getInstance().MultiRecorderEngine.ShutDown();
                // A StartRecordingException shows the unexpected-failure box, but its status still
                // comes from the failing engine type.
                Messenger.Default.Send(new OpenErrorMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle, CyvovelStrings.Error_UnexpectedFailure,UnexpectedFailureHelpUrl));
                return GetRecordingStatus(ex.EngineType);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("error on startRecord", ex);
                RecorderMgr.getInstance().StopRecording(false);
                RecorderMgr.getInstance().MultiRecorderEngine.ShutDown();
                Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle, CyvovelStrings.Error_UnexpectedFailure,CyvovelStrings.Close,null, UnexpectedFailureHelpUrl));

                // Any other exception gives GENERAL_FAILURE no matter which engine failed.
                return StartRecordingStatus.GENERAL_FAILURE;
            }
        }

        /// <summary>
        /// Prepares the per-run screenshot and recorder directories and gives RecorderMgr a new
        /// ScreenshotHandler for this run.
        /// </summary>
        private void InitCurrentRunRecorderDependencies()
        {
            Logger.Debug("InitCurrentRunRecorderDependencies()");
            // In Oracle project mode, screenshots are grouped under the site UID; in any other
            // mode each run gets a fresh GUID, so no two runs share a group.
            String screenshotGroupId = LaunchModeHelper.IsOracleProject(PlayerAppContext.GetInstance().LaunchMode) ? PlayerWebSiteFacade.GetInstance().GetUid() : Guid.NewGuid().ToString();
            Logger.Info("Current run screenshotGroupId=" + screenshotGroupId);
            // The screenshot directory is initialized before the handler is built, so the handler
            // receives this run's directory path.
            PlayerDirectories.getInstance().initCurrentRunScreenshotDir(false);
            ScreenshotHandler screenshotHandler = new ScreenshotHandler(PlayerDirectories.getInstance().CurrentRunScreenshotDirectory, screenshotGroupId, PlayerWebSiteFacade.GetInstance().GetUid());
            RecorderMgr.getInstance().ScreenshotHandler = screenshotHandler;

            PlayerDirectories.getInstance().initCurrentRunRecorderDir();
        }

        /// <summary>
        /// Initialize recording engines and insert then to a MultiRecorderEngine.
        /// </summary>
        /// <param name="recordingDataList">
        /// Recording data of each engine.</param>
        public void InitRecorderEngines(List<RecordingData> recordingDataList)
        {
            // Each call replaces RecorderMgr's MultiRecorderEngine with a new one and resets
            // IsRecordingERP, so engines from an earlier run are not carried over.
            Logger.Debug("InitRecorderEngine()");
            ISAPRecorderEngine sapRecorderEngine = null;
            UniversalRecorderEngine universalRecorderEngine = null;
            bool isWebDocumenterEngineInitialized = false;
            RecorderMgr.getInstance().IsRecordingERP = false;
            IRecordersDomains recordersDomains = new DefaultRecordersDomains();
            MultiRecorderEngine multiRecorderEngine = new MultiRecorderEngine(recordersDomains);
            RecorderMgr.getInstance().MultiRecorderEngine = multiRecorderEngine;

            // A null or empty list still gets a MultiRecorderEngine holding only the
            // manual-actions engine, with a defect info on a fresh ScreenHolder.
            if (recordingDataList != null && recordingDataList.Count > 0)
            {
                foreach (RecordingData recordingData in recordingDataList)
                {
                    switch (recordingData.RecordingSystemType)
                    {
                        case RecordingSystemType.SAP:
                            // The SAP engine is created through RecorderMgr and is not added to
                            // multiRecorderEngine in this method; here it is only kept for
                            // building the defect info.
                            sapRecorderEngine = RecorderMgr.getInstance().InitializedSapRecorderEngine();
                            break;

                        case RecordingSystemType.UNIVERSAL_DOCUMENTER:
                            Logger.Info("Adding recorder type UNIVERSAL_DOCUMENTER");
                            // The `as` cast leaves BlackWhiteState null if Data holds some other
                            // type, where UpdateAppSettings would throw on the same entry.
                            UniversalRecorderSettings.BlackWhiteState = recordingData.Data as UniversalRecorderBlackWhiteState;
                            universalRecorderEngine = new UniversalRecorderEngine(recordersDomains, UniversalRecorderSettings,recordingData.IsPaused);
                            // If the list holds more than one UNIVERSAL_DOCUMENTER entry, each
                            // engine is added, but only the last one becomes
                            // RecorderMgr.UniversalRecorder.
                            multiRecorderEngine.AddRecorderEngine(universalRecorderEngine);
                            break;

                        case RecordingSystemType.JSE:
                            // JSE entries are accepted but create no engine.
                            break;

                        case RecordingSystemType.WEB_RECORDER:
                            RecorderMgr.getInstance().InitializedWebDocumenterEngine(recordingData);
                            // The web engine lives in RecorderMgr; only the flag is kept here, so
                            // CreateDefectInfo can choose a screen-based defect info.
                            isWebDocumenterEngineInitialized = true;
                            break;

                        default:
                            // Any other system type, such as UNKNOWN, aborts initialization with
                            // an exception after the new MultiRecorderEngine has already been
                            // stored in RecorderMgr.
                            throw new Exception("Recorder engine for RecordingSystemType " + recordingData.RecordingSystemType.GetTypeCode() + "is not implemented.");
                    }
                }
            }

            IDefectInfo defectInfo = CreateDefectInfo(universalRecorderEngine, sapRecorderEngine, isWebDocumenterEngineInitialized);
            // The manual-actions engine is added after every other engine in the list, because its
            // defect info is built from them.
            CreateAndAddManualActionsRecorderEngine(defectInfo, multiRecorderEngine);

            RecorderMgr.getInstance().UniversalRecorder = universalRecorderEngine;
            // Validation runs last, once every engine, including the manual one, has been added.
            RecorderMgr.getInstance().MultiRecorderEngine.ValidateRecordingEngines();
        }

        private void CreateAndAddManualActionsRecorderEngine(IDefectInfo defectInfo, MultiRecorderEngine multiRecorderEngine)
        {
            // The handler comes from the container and is stored in RecorderMgr, where
            // AddManualInstruction and CreateDefect look it up.
            IManualRecorderHandler manualRecorderHandler = IocContainer.Container.Resolve<IManualRecorderHandler>();
            manualRecorderHandler.InitializeDefectInfo(defectInfo);
            // Registered through its IRecorderEngine view, so the multi-engine drives it alongside
            // the recording engines.
            multiRecorderEngine.AddRecorderEngine(manualRecorderHandler as IRecorderEngine);
            RecorderMgr.getInstance().ManualActionsHandler = manualRecorderHandler;
        }

        /// <summary>
        /// Defect info uses recording engines for gathering data.
        /// The RecorderMgr should be initialized before trying to get this instance
        /// </summary>
        private IDefectInfo CreateDefectInfo(UniversalRecorderEngine universalRecorderEngine, ISAPRecorderEngine sapRecorderEngine, bool isWebDocumenterEngineInitialized)
        {
            // Precedence: universal and SAP give a combined info, universal alone gives the
            // universal info, SAP alone gives the SAP engine itself, web only gives a universal
            // info on the recorded screen, and no engine gives one on a new ScreenHolder.
            IDefectInfo defectInfo;
            if (universalRecorderEngine != null)
            {
                IDefectInfo universalDefectInfo = new UniversalDefectInfo(UniversalRecorderSettings.RecordedScreenHolder);
                if (sapRecorderEngine != null)
                {
                    // The SAP engine is cast to IDefectInfo, so the engine returned by
                    // InitializedSapRecorderEngine must implement that interface; otherwise the
                    // cast throws.
                    defectInfo = new SapAndUniversalDefectInfo((IDefectInfo)sapRecorderEngine, universalDefectInfo);
                }
                else
                {
                    defectInfo = universalDefectInfo;
                }
            }
            else if (sapRecorderEngine != null)
            {
                defectInfo = (IDefectInfo)sapRecorderEngine;
            }
            else if (isWebDocumenterEngineInitialized)
            {
                defectInfo = new UniversalDefectInfo(UniversalRecorderSettings.RecordedScreenHolder);
            }
            else
            {
                // With no engines, a new ScreenHolder is used rather than the recorded screen
                // holder from the settings.
                defectInfo = new UniversalDefectInfo(new ScreenHolder());
            }
            return defectInfo;
        }

        /// <summary>
        /// Derives the three recording flags from the list and stores AppSettings only when one of
        /// them differs from the stored value; a null list leaves settings untouched, while an
        /// empty list resets all three to false.
        /// </summary>
        public void UpdateAppSettings(List<RecordingData> recordingDataList)
        {
            Logger.Debug("updateAppSettings()");
            bool isRecordOtherApplications = false;
            bool isRecordERP = false;
            bool isRecordWeb = false;
            if (recordingDataList != null && recordingDataList.Count > 0)
            {
                foreach (RecordingData recordingData in recordingDataList)
                {
                    switch (recordingData.RecordingSystemType)
                    {
                        case RecordingSystemType.SAP:
                            // SAP, UNKNOWN and UNREGISTERED_APPLICATION entries only ever switch
                            // ERP recording on; no entry switches it back off.
                            isRecordERP = true;
                            break;

                        case RecordingSystemType.UNKNOWN:
                            isRecordERP = true;
                            break;

                        case RecordingSystemType.UNIVERSAL_DOCUMENTER:
                            // Data must be a UniversalRecorderBlackWhiteState here; the explicit
                            // cast throws otherwise.
                            UniversalRecorderBlackWhiteState udState = (UniversalRecorderBlackWhiteState)recordingData.Data;
                            // Example: RecordStatus On and not paused gives ERP true and
                            // other-applications true; a non-OFF status other than On gives ERP
                            // true and other-applications false; OFF or paused leaves ERP as it
                            // was and sets other-applications to !IsPaused, so OFF and unpaused
                            // gives true.
                            if (udState.RecordStatus != UniversalRecorderStatus.OFF && recordingData.IsPaused == false)
                            {
                                isRecordERP = true;
                                // isRecordOtherApplications is assigned rather than OR-ed, so with
                                // several UD entries the last one decides it.
                                isRecordOtherApplications = udState.RecordStatus == UniversalRecorderStatus.On;
                            }
                            else
                            {
                                isRecordOtherApplications = !recordingData.IsPaused;
                            }
                            break;

                        case RecordingSystemType.UNREGISTERED_APPLICATION:
                            isRecordERP = true;
                            break;

                        case RecordingSystemType.WEB_RECORDER:
                            // With a SAP entry anywhere in the list, web recording follows only
                            // the pause flag. Example: [SAP, WEB_RECORDER unpaused] gives
                            // RecordErp true and RecordWeb true.
                            bool isMultiRecorder = recordingDataList.Any(x => x.RecordingSystemType == RecordingSystemType.SAP);
                            if (isMultiRecorder)
                            {
                                isRecordWeb = !recordingData.IsPaused;
                            }
                            else
                            {
                                // Without a SAP entry, Data must be a WebRecorderBlackWhiteState;
                                // web is recorded only when its status is not Off and the entry is
                                // not paused.
                                WebRecorderBlackWhiteState webDocumenterState = (WebRecorderBlackWhiteState)recordingData.Data;
                                if (webDocumenterState.RecordStatus != WebDocumenterStatus.Off && recordingData.IsPaused == false)
                                {
                                    isRecordWeb = true;
                                }
                            }
                            break;
                    }
                }
            }

            if (recordingDataList != null)
            {
                // Comparing first avoids calling storeSettings when nothing changed.
                if (AppSettings.getInstance().RecordOtherApplications != isRecordOtherApplications ||
                    AppSettings.getInstance().RecordErp != isRecordERP ||
                    AppSettings.getInstance().RecordWeb != isRecordWeb)
                {
                    AppSettings.getInstance().RecordOtherApplications = isRecordOtherApplications;
                    AppSettings.getInstance().RecordErp = isRecordERP;
                    AppSettings.getInstance().RecordWeb = isRecordWeb;
                    AppSettings.getInstance().storeSettings();
                }
            }
        }

        /// <summary>
        /// Warns about display scaling only when the web documenter is enabled, web is being
        /// recorded and the statistics flag ZoomMessageDisplayed is set.
        /// </summary>
        public void ShowMessageDisplaySettingsWebRecording()
        {
            if (PlayerAppContext.GetInstance().IsWebDocumenterEnabled)
            {
                if (RecorderMgr.getInstance().IsRecordingWeb() && StatisticsMgr.getInstance().Stats.ZoomMessageDisplayed)
                {
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.WarningDisplaySettingsSize, CyvovelStrings.DisplaySettingsMoreThen100));
                }
            }
        }

        public void OpenWebPageForCancel()
        {
            // Only site-launched legacy recordings open a follow-up page; any other launch or
            // recording type opens nothing.
            if (LaunchByHelper.IsSite(PlayerAppContext.GetInstance().LaunchBy) && PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelLegacyRecording)
            {
                // Branches are checked in this order, so a mode matching the first test never
                // reaches the requirement or append pages.
                if (LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode) 
                    || LaunchModeHelper.IsUnitTestMode(PlayerAppContext.GetInstance().LaunchMode)
                    || LaunchModeHelper.IsAdHocTestMode(PlayerAppContext.GetInstance().LaunchMode))
                {
                    BrowserConnector.getInstance().openTaskPage(0);
                }
                else if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.RECORDER_FROM_REQUIREMENT)
                {
                    BrowserConnector.getInstance().openRequirementPage();
                }
                else if (LaunchModeHelper.IsAppendMode(PlayerAppContext.GetInstance().LaunchMode))
                {
                    // In append mode the page of the scenario being appended to is opened, by its
                    // id.
                    int appendingScenarioId = PlayerAppContext.GetInstance().ModelSpecificRecording.AppendingScenarioId;
                    BrowserConnector.getInstance().openCallingScenarioPage(appendingScenarioId);
                }
            }
        }

        /// <summary>
        /// Maps the engine type that failed to start to a status: SAP gives SAP_FAILED, UNKNOWN
        /// gives ADVANCE_BROWSER_RECORDER_CONNECTION_ERROR, and any other type gives
        /// RECORDER_ENGINE_INIT_ERROR.
        /// </summary>
        public StartRecordingStatus GetRecordingStatus(RecordingSystemType recordingSystemType)
        {
            if (recordingSystemType == RecordingSystemType.SAP)
                return StartRecordingStatus.SAP_FAILED;
            else if (recordingSystemType == RecordingSystemType.UNKNOWN)
                return StartRecordingStatus.ADVANCE_BROWSER_RECORDER_CONNECTION_ERROR;    
            return StartRecordingStatus.RECORDER_ENGINE_INIT_ERROR;

        }
        public string GetVersion()
        {
            // The application name is built from a localized format string and the corporate name
            // before the version lookup.
            return StartupUtil.GetVersion(string.Format(CyvovelStrings.CYVOVEL_TestPlayer_Application, CorporateFinals.CORPORATE_NAME));
        }

        /// <summary>
        ///  Should be called when the defect button is clicked. Creating defect should be handled regardless of the recording engines
        /// </summary>
        public void CreateDefect()
        {
            // Needs ManualActionsHandler from InitRecorderEngines; the defect is tied to the
            // current model-specific recording, and the two nulls are passed for its other
            // arguments.
            RecorderMgr.getInstance().ManualActionsHandler.ReportDefect(GuiCommentContext.STANDALONE_RECORDER, null, null, PlayerAppContext.GetInstance().ModelSpecificRecording, DateUtils.CurrentTimeMillis(), DateUtils.CurrentDateDebug4Java());
        }

        public void StartSeamlessRecorder()
        {
            // The three selections come from the active GuiRunner's context, so a runner must be
            // active when this is called.
            SeamlessMgr.Start(GuiRunner.ActiveRunner.Context.IsErpRecordingSelected, GuiRunner.ActiveRunner.Context.IsUdRecordingSelected , GuiRunner.ActiveRunner.Context.IsWebRecordingSelected);
        }

        public void ResumeUDRecording(bool isRecordWeb)
        {
            RecorderMgr.getInstance().ResumeUDRecording(isRecordWeb);
        }

        public void PauseUDRecording()
        {
            RecorderMgr.getInstance().PauseUDRecording();
        }

        public void ResumeWebRecording()
        {
            RecorderMgr.getInstance().ResumeWebRecording();
        }

        public void PauseWebRecordingFromRecordingInProgress()
        {
            RecorderMgr.getInstance().PauseWebRecordingFromRecordingInProgress();
        }

        public void PauseSapRecording()
        {
            RecorderMgr.getInstance().PauseSapRecording();
        }

        public void ResumeSapRecording()
        {
            RecorderMgr.getInstance().ResumeSapRecording();
        }
        
        /// <summary>
        /// Same conditions as ShowMessageDisplaySettingsWebRecording, but the message is passed
        /// through string.Format with no arguments and the box gets a Close button.
        /// </summary>
        public void WebRecorderDisplaySettingsZoomMessage()
        {
            if (PlayerAppContext.GetInstance().IsWebDocumenterEnabled)
            {
                if (RecorderMgr.getInstance().IsRecordingWeb() && StatisticsMgr.getInstance().Stats.ZoomMessageDisplayed)
                {
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.WarningDisplaySettingsSize, string.Format(CyvovelStrings.DisplaySettingsMoreThen100, new object[0]), CyvovelStrings.Close));
                }
            }
        }

        public SynchronizationParams GetSynchronizationParams()
        {
            return SynchronizationParams;
        }

        public void SetSynchronizationParams(SynchronizationParams synchronizationParams)
        {
            SynchronizationParams = synchronizationParams;
        }

        public RecordingStage GetRecordingStage()
        {
            return RecordingStage;
        }

        public void SetRecordingStage(RecordingStage recordingStage)
        {
            RecordingStage = recordingStage;
        }

        public string GetSynchronizedObjectName()
        {
            return SynchronizedObjectName;
        }

        public bool IsWebRecorderRecorded()
        {
            // Reads the engine created by InitRecorderEngines, so it cannot be called before
            // engines are initialized.
            return RecorderMgr.getInstance().MultiRecorderEngine.IsWebRecorderRecorded();
        }

        /// <summary>
        /// Chooses a localized label from the launch mode: transports, blueprints for both import
        /// and export, change requests, or sync; any other mode gives an empty string.
        /// </summary>
        public string SynchronizedObjectName
        {
            get
            {
                if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.IMPORT_TRANSPORTS)
                {
                    return CyvovelStrings.Transports;
                }
                if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.IMPORT_BLUEPRINTS ||
                    PlayerAppContext.GetInstance().LaunchMode == LaunchMode.EXPORT_BLUEPRINTS)
                {
                    return CyvovelStrings.Blueprints;
                }
                if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.IMPORT_CHANGE_REQUESTS)
                {
                    return CyvovelStrings.ChangeRequests;
                }
                if (PlayerAppContext.GetInstance().LaunchMode == LaunchMode.SYNC_ACC)
                {
                    return CyvovelStrings.SyncAcc;
                }
                return "";
            }

        }


        #region Web Spy Mode
        /// <summary>
        /// Activates Chrome Web Spy Mode.
        /// </summary>

        public bool HandleSpy()
        {
            // The result comes straight from RecorderMgr; captured elements come back later
            // through HandleSpyElementCaptured.
            return RecorderMgr.getInstance().HandleSpy();
        }

        /// <summary>
        /// This is the response from webdocumenter client when SPY mode is activated.
        /// </summary>
        /// <param name="webRawEvent">the event generated by the flow in the web document.</param>
        public void HandleSpyElementCaptured(object sender, WebRawEvent webRawEvent)
        {
            // Runs on the helper's event, subscribed in the constructor; the raw event is handed
            // to the UI unchanged so it can show the spy instruction configuration.
            Messenger.Default.Send(new DisplaySpyInstructionConfigurationEvent(webRawEvent));
        }

        public void SendSpyRawEventToQueue(SpyRawEvent spyRawEvent)
        {
            // Hands the spy event to RecorderMgr, which queues it.
            RecorderMgr.getInstance().SendSpyRawEventToQueue(spyRawEvent);
              
        }

        public void StopSpy()
        {
            RecorderMgr.getInstance().StopSpy();
        }



        #endregion

        public ChromeExtensionStatus validateChromeExtensionStatus()
        {
            // Returns RecorderMgr's status; the start methods check the extension through
            // chromeEventHandlerHelper instead.
            return  RecorderMgr.getInstance().validateChromeExtensionStatus();
        }

    }
}
