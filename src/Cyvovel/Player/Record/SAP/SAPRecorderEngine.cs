/*
 * Records a SAP GUI session for the player and packages the result. Init must run first: it
 * resolves the connector, recorder manager and listener from the IoC container, copies the SAP
 * recording options onto them and subscribes to SAP messages. StartRecording or RestartRecording
 * then drives the recorder manager, and StopRecording, CancelRecording and ShutDown end it, with
 * the isRecorderStarted flag deciding whether a stop does any work. Afterwards
 * FillRecordingDataEntryList and FillUploadLogRequest read the trace, GUI recording, log and
 * parameter files into the upload objects, and the defect overrides capture screenshots and the
 * current transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using WeltaRa.Utils;
using WeltaRa.Utils.win;
using Cyvovel.Player.Data;
using Cyvovel.Player.Interfaces;
using Cyvovel.Player.SapGui;
using Cyvovel.Player.WebSite;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Recorder.Manual;
using EvleVio.Localization;

namespace Cyvovel.Player.Record.SAP
{
    public class SAPRecorderEngine : IDefectInfo, IRecorderEngine, ISAPRecorderEngine
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Guards Init so that only the first call takes effect; later calls, even with different
        /// domains, are ignored and keep the first services and options.
        /// </summary>
        private bool isAlreadyInitialized = false;
        private ISapGuiComConnectorService sapConnectorService;
        private ISapListener sapListener;
        private ISapGuiRecorderManager sapGuiRecorderManager;
        private SapRecordingMessagesHandler SapRecordingMessagesHandler { get; set; }
        /// <summary>
        /// True from a start or restart until a stop or shutdown; StopRecording and CancelRecording
        /// do nothing but log while it is false.
        /// </summary>
        private bool isRecorderStarted = false;
        /// <summary>
        /// Optional; StartRecording registers the session window with it only when it is not null.
        /// </summary>
        private IRecordersDomains recordersDomains = null;

        public ISapGuiComConnectorService SapConnectorService
        {
            get { return sapConnectorService; }
            set { sapConnectorService = value; }
        }

        public ISapListener SapListener
        {
            get { return sapListener; }
            set { sapListener = value; }
        }

        public Logger Logger
        {
            get { return logger; }
        }
        
        #region "interface functions"
        public void Init(IRecordersDomains recorderDomains)
        {
            // Registering the handlers once also prevents the listener from receiving duplicate
            // subscriptions, which would otherwise run each message handler twice.
            if (!isAlreadyInitialized)
            {
                logger.Trace("Begin Init");
                isAlreadyInitialized = true;
                this.sapConnectorService = IocContainer.Container.Resolve<ISapGuiComConnectorService>();
                this.sapGuiRecorderManager = IocContainer.Container.Resolve<ISapGuiRecorderManager>();
                this.sapListener = IocContainer.Container.Resolve<ISapListener>();
                // Without system-specific recording parameters, the GUI recorder, screenshot and
                // save-parameter settings keep whatever defaults the resolved services have.
                if (PlayerAppContext.GetInstance().SystemSpecificRecording != null) 
                {
                    SapRecording sapRecParams = (SapRecording)PlayerAppContext.GetInstance().SystemSpecificRecording;
                    this.sapConnectorService.EnableGuiRecorder = sapRecParams.GuiRecorderEnabled;
                    this.sapConnectorService.SapRecorderOptions = sapRecParams.SapRecorderOptions;
                    // Screenshots require both the GUI recorder and screenshot upload to be
                    // enabled; for example, GuiRecorderEnabled=false with
                    // ScreenshotUploadEnabled=true still gives false.
                    this.sapGuiRecorderManager.EnableScreenshot = (this.sapConnectorService.EnableGuiRecorder && sapRecParams.ScreenshotUploadEnabled);
                    this.sapGuiRecorderManager.SaveRecordingParameters = sapRecParams.SaveRecordingParameters;
                    StatisticsMgr.getInstance().Stats.RecorderMinimalVersion = sapRecParams.AbapRecorderMinimalVersion;

                    // The messages handler is stored and fed only when the shared recording
                    // context has one, so SapRecordingMessagesHandler stays null otherwise and
                    // FillRecordingDataEntryList then skips its message list.
                    if (PlayerAppContext.GetInstance().SystemSpecificRecording.RecordingMessagesHandler != null)
                    {
                        this.SapRecordingMessagesHandler = sapRecParams.SapRecordingMessagesHandler;
                        this.sapListener.OnSapMessageReceived += sapStepRunner_OnSapMessageReceived;
                    }

                    this.sapListener.UpdateSapRecorderOptions(sapRecParams.SapRecorderOptions);
                }
                this.sapConnectorService.WriteXmlToLog = PlayerWebSiteFacade.GetInstance().GetIsWriteXmlToLogRequest();
                // When screenshots are off, the web site facade is told at once that screenshot
                // work is finished.
                if (!this.sapGuiRecorderManager.EnableScreenshot)
                {
                    PlayerWebSiteFacade.GetInstance().UpdateScreenshotFinished();
                }

                // Subscribed regardless of the options, so every SAP message can trigger a
                // screenshot recapture in the recorder manager.
                this.sapListener.OnSapMessageReceived += sapStepRunner_OnSapMessageReceivedRecaptureScreenshot;
                
                recordersDomains = recorderDomains;

                logger.Info("Init. EnableGuiRecorder=" + this.sapConnectorService.EnableGuiRecorder +
                    " EnableScreenshot=" + this.sapGuiRecorderManager.EnableScreenshot +
                    " SaveRecordingParameters=" + this.sapGuiRecorderManager.SaveRecordingParameters +
                    " WriteXmlToLog=" + this.sapConnectorService.WriteXmlToLog);
            }
        }

       
        /// <summary>
        /// Precondition for all four Register methods: sapListener must already be set by Init or
        /// the SapListener setter, or adding the handler throws on null.
        /// </summary>
        public void RegisterStartProcessing(EventHandler<EventArgs> eventHandler)
        {
            this.sapListener.StartProcessing += eventHandler;
        }

        public void RegisterEndProcessing(EventHandler<EventArgs> eventHandler)
        {
            this.sapListener.EndProcessing += eventHandler;
        }

        public void RegisterCurrentRecordedScreenChange(EventHandler<ScreenChangedEventArgs> eventHandler)
        {
            this.sapListener.OnSapChange += eventHandler;
        }

        public void RegisterUnexpectedRecordingTermination(EventHandler<TerminateEventArgs> eventHandler)
        {
            this.sapListener.CurrentSessionDestroyed += eventHandler;
        }

        public void StartRecording()
        {
            // The flag is set before the manager starts, so a later StopRecording still attempts
            // to end the recording even if this start fails partway.
            isRecorderStarted = true;
            this.sapGuiRecorderManager.StartRecording(sapListener);
            // The handle of the current SAP session window is used to describe the window added to
            // the recorder domains.
            IntPtr HWND = (IntPtr)(this.sapConnectorService.GetCurrentSessionWindowHandle());

            if(recordersDomains != null)
            {
                recordersDomains.AddToDomain(this, WindowInfo.GetWindowInfo(HWND));
            }
        }

        public void RestartRecording()
        {
            // The flag is raised before validation and dropped again on failure, so a failed
            // restart leaves the engine in the stopped state before the exception reaches the
            // caller.
            isRecorderStarted = true;
            // Parameter files from the earlier recording are deleted first so they are not mixed
            // into the new one.
            deleteParametersFiles();

            // Start and validate recorder
            if (this.sapGuiRecorderManager.StartAndValidateRecording())
            {
                logger.Info("Restart recording SAP session succeded.");
                SapInstructionPlayerUtil.ActivateSapWindow(this.sapConnectorService);
            }
            else
            {
                isRecorderStarted = false;
                throw new StartRecordingException("Failed to restart recording SAP session.", RecordingSystemType.SAP);
            }
        }

        public void StopRecording(bool keepRecord)
        {
            logger.Info("StopRecording: keepRecord=" + keepRecord);
            if (isRecorderStarted)
            {
                try
                {
                    // Errors while ending the recording are only logged, and the flag is cleared
                    // anyway, so a failed stop is not retried by a later Stop or Cancel call.
                    sapGuiRecorderManager.RunRecordingEnd(true);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Failed to stop recording.", ex);
                }
                isRecorderStarted = false;
            }
            else
            {
                logger.Debug("engine is already stopped.");
            }
        }

        public void FillUploadLogRequest(UploadLogRequest uploadLogRequest)
        {
            logger.Info("Start FillUploadLogRequest() AbapRecorderLogFilePath=" + sapGuiRecorderManager.AbapRecorderLogFilePath +
                                                  " RecorderFormatsFilePath=" + sapGuiRecorderManager.RecorderFormatsFilePath);
            // Both files are always encoded; the paths come from the recorder manager as they
            // stand at upload time.
            uploadLogRequest.recorderLogBase64 = IOUtil.convertFileToBase64(sapGuiRecorderManager.AbapRecorderLogFilePath);
            uploadLogRequest.recorderDataBase64 = IOUtil.convertFileToBase64(sapGuiRecorderManager.RecorderFormatsFilePath);
            // paramFilesDataBase64 is replaced by a new list only when the trace parameter
            // directory exists; otherwise the request's existing value is left untouched.
            if (sapGuiRecorderManager.TraceParamsDirectory != null && Directory.Exists(sapGuiRecorderManager.TraceParamsDirectory))
            {
                string[] files = Directory.GetFiles(sapGuiRecorderManager.TraceParamsDirectory);
                uploadLogRequest.paramFilesDataBase64 = new List<string>();
                foreach (string file in files)
                {
                    string fileInBase = IOUtil.convertFileToBase64(file);
                    uploadLogRequest.paramFilesDataBase64.Add( fileInBase );
                }
            }
            logger.Info("End FillUploadLogRequest()");
        }

        public void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList)
        {
            logger.Debug("Start FillRecordingDataEntryList()");
            // An invalid recording, meaning no transaction was entered, adds no entry at all, so
            // the caller's list is unchanged.
            if (!GetRecordingValidity().IsValid)
            {
                logger.Warn("Record is not valid. RecordingDataEntry (trace and gui.xml) will not be uploaded.");
                return;
            }

            RecordingDataEntry recordingDataEntry = new RecordingDataEntry();
            recordingDataEntry.recSysType = RecordingSystemType.SAP;
            string traceFilePath = PlayerDirectories.getInstance().TraceFilePath.LongPath;
            string recordingFilePath = sapGuiRecorderManager.RecorderFilePath;

            GuiSessionStatus sessionStatus = sapConnectorService.GetSessionStatus();
            recordingDataEntry.sessionStatus = sessionStatus.ToString();
            recordingDataEntry.env = sapConnectorService.GetEnvironmentDetails();

            logger.Info("read trace & recording data from files, put it in recordingDataEntry. traceFilePath=" + traceFilePath + " recorderFilePath=" + recordingFilePath);
            // When the work process changed during recording, traceXml is left unset because a
            // scenario cannot be built from that trace; the flag itself is still sent.
            recordingDataEntry.workProcessChanged = AbapRecorderLogUtils.getInstance().IsWpChanged;
            if (traceFilePath != null)
            {
                if(!recordingDataEntry.workProcessChanged)
                {
                    recordingDataEntry.traceXml = IOUtil.ReadUtf8FileSafe(traceFilePath, "trace");
                }
                else
                {
                    logger.Fatal("The work process of the trace file was changed, the scenario cannot be created based on this trace");
                }
            }
            // An empty or null recorder file path leaves guiRecordXml unset instead of attempting
            // to read it.
            if (!String.IsNullOrEmpty(recordingFilePath))
                recordingDataEntry.guiRecordXml = IOUtil.ReadUtf8FileSafe(recordingFilePath, "gui-record");
            logger.Info("finish read trace & recording data from files");
            if (SapRecordingMessagesHandler != null)
            {
                recordingDataEntry.addedActualResultsSapMessageList = SapRecordingMessagesHandler.GetAddedActualResultsFromNonRelevantSapMessages();
            }
            recordingDataEntryList.Add(recordingDataEntry);
            logger.Info("End FillRecordingDataEntryList()");
        }

        public void CancelRecording()
        {
            logger.Info("CancelRecording(). isRecorderStarted=" + isRecorderStarted);
            if (isRecorderStarted)
            {
                // Cancelling reuses StopRecording with keepRecord false and is a no-op when
                // nothing has been started.
                StopRecording(false);
            }
            logger.Info("End CancelRecording().");
        }

        public void FocusRecordedWindow()
        {
            SapInstructionPlayerUtil.ActivateSapWindow(this.sapConnectorService);
        }

        public RecordingValidity GetRecordingValidity()
        {
            RecordingValidity recValidity;
            // Validity depends only on whether the recorder manager saw a transaction being
            // entered; the invalid result carries one localized message.
            if (sapGuiRecorderManager.isEnteredTransaction())
            {
                recValidity = RecordingValidity.createValid();
                logger.Info("GetRecordingValidity(). record is valid");
            }
            else
            {
                var msg = new List<String>();
                msg.Add(CyvovelStrings.NoTransactionsWereRecordedDot);
                recValidity = RecordingValidity.createInvalid(msg);
                logger.Warn("GetRecordingValidity(). record is not valid. No Transactions Were Recorded.");
            }
            return recValidity;
        }

        public string GetCurrentRecordedScreenDesc()
        {
            return sapGuiRecorderManager.GetCurrentRecordedScreenDesc();
        }

        public void ShutDown()
        {
            logger.Debug("Start ShutDown()");
            // The recorder is shut down with the same listener it was started with, and the
            // started flag is cleared after the shutdown returns.
            this.sapGuiRecorderManager.ShutdownRecorder(sapListener);
            this.isRecorderStarted = false;
            logger.Info("Finished ShutDown()");
        }

        #endregion


        /// <summary>
        /// Captures a screenshot through the recorder manager under the defect file name from the
        /// base class, then increments the defect screenshot counter and returns the captured file
        /// path.
        /// </summary>
        public override string CaptureFromDefect()
        {
            string screenshotFile = this.sapGuiRecorderManager.CaptureFromDefect(GetDefectFilename());
            this.IncreaseDefectScreenshotCounter();

            return screenshotFile;
        }

        /// <summary>
        /// The defect description is the transaction currently known to the recorder manager.
        /// </summary>
        public override string GetDefectDescription()
        {
            return this.sapGuiRecorderManager.GetTransaction();
        }

        #region private methods
        private void deleteParametersFiles()
        {
            this.sapGuiRecorderManager.DeleteParametersFiles();
        }

        /// <summary>
        /// Subscribed only when Init found a messages handler, so SapRecordingMessagesHandler is
        /// not null whenever this runs.
        /// </summary>
        void sapStepRunner_OnSapMessageReceived(object sender, SapMessageEventArgs e)
        {
            this.SapRecordingMessagesHandler.AddMessage(e.SapMessage);
        }

        void sapStepRunner_OnSapMessageReceivedRecaptureScreenshot(object sender, SapMessageEventArgs e)
        {
            this.sapGuiRecorderManager.OnSapMessageReceivedRecaptureScreenshot(e.SapMessage);
        }
        #endregion

        public bool IsDuringFocusRecordedWindow { get; private set; }

    }
}
