/*
 * Passes SAP GUI scripting notifications on to the player. InitListeners attaches handlers to the
 * connector's application and session listeners, and each handler re-raises a matching .NET event,
 * logging any exception a subscriber throws. A server round trip runs StartRequest and then
 * EndRequest. StartRequest raises BeforeSapChange, may capture a screenshot and stamps the
 * runner's start time. EndRequest raises OnSapChange, may capture again, forwards a status-bar
 * message and adds the elapsed time to the current step. IsDuringRun suppresses the two
 * screen-change events, and the account option set through UpdateSapRecorderOptions feeds the
 * screenshot decision.
 */
using System;
using System.Collections.Generic;
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using Cyvovel.Player.Gui;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using TelraVan.Interfaces.Recorder;
using SapGuiConnector;
using EvleVio.Localization;
using Cyvovel.Player.SapGui;

namespace Cyvovel.Player.SapGui{
    public class SapListener : ISapListener{
        private readonly ISapGuiComConnectorService sapConnectorService;
        private readonly SapStepRunner runner;
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;
        private readonly IPlayerSettingsProvider playerSettingsProvider;
        /// <summary>
        /// Set to true by UpdateSapRecorderOptions when the account enables grid screenshots.
        /// Nothing in this class sets it back to false.
        /// </summary>
        private bool isAccountCaptureGridScreenshots;
       
        public event EventHandler<ScreenChangedEventArgs> OnSapChange;
        public event EventHandler<EventArgs> BeforeSapChange;
        public event EventHandler<TerminateEventArgs> CurrentSessionDestroyed;
        public event EventHandler<EventArgs> NotCurrentSessionDestroyed;
        public event EventHandler<EventArgs> SessionCreated;
        public event EventHandler<EventArgs> StartProcessing;
        public event EventHandler<EventArgs> EndProcessing;
        public event EventHandler<SapMessageEventArgs> OnSapMessageReceived;
        /// <summary>
        /// When true, BeforeSapChange and OnSapChange are not raised. The session, processing and
        /// message events are still raised.
        /// </summary>
        public bool IsDuringRun { get; set; }
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public SapListener(ISapGuiComConnectorService sapConnectorService, SapStepRunner runner, ISapGuiRecorderManager sapGuiRecorderManager, IPlayerSettingsProvider playerSettingsProvider){
            this.sapConnectorService = sapConnectorService;
            this.runner = runner;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
            this.playerSettingsProvider = playerSettingsProvider;
        }

        /// <summary>
        /// Either listener may be null, and then its events are not hooked. Each call adds the
        /// handlers again, so calling twice makes every notification run twice.
        /// </summary>
        public void InitListeners() {
            ApplicationListener applicationListener = sapConnectorService.GetApplicationListener();
            if (applicationListener != null){
                logger.Info("initializing SAP app listener");
                applicationListener.CreateSession +=  Listener_CreateSession;
                applicationListener.DestroySession += Listener_DestroySession;
            }

            SessionListener sessionListener = sapConnectorService.GetSessionListener();
            if (sessionListener != null){
                logger.Info("initializing SAP session listener");
                sessionListener.EndRequest += Listener_EndRequest;
                sessionListener.StartRequest += Listener_StartRequest;
                sessionListener.Change += Listener_Change;
                sessionListener.StartProcessing += sessionListener_StartProcessing;
                sessionListener.EndProcessing += sessionListener_EndProcessing;
            }
        }

        /// <summary>
        /// Subscriber exceptions are logged and not rethrown, so they never reach the connector's
        /// listener.
        /// </summary>
        private void sessionListener_StartProcessing(){
            try{
                if (StartProcessing != null){
                    StartProcessing(this, EventArgs.Empty);
                }
            }
            catch (Exception e){
                logger.ErrorException("error in event handler", e);
            }
        }

        private void sessionListener_EndProcessing(){
            try{
                if (EndProcessing != null){
                    if (logger.IsDebugEnabled){
                        logger.Debug("Before sessionListener end processing");
                    }
                    EndProcessing(this, EventArgs.Empty);
                    if (logger.IsDebugEnabled){
                        logger.Debug("After sessionListener end processing");
                    }
                }
            }
            catch (Exception e){
                logger.ErrorException("error in event handler", e);
            }
        }

        /// <summary>
        /// Runs for any SAP session. The statistics flag is set for every session. Only the current
        /// session marks the connector status as Destroyed and raises CurrentSessionDestroyed with
        /// a localized reason. Any other session raises NotCurrentSessionDestroyed instead.
        /// </summary>
        private void Listener_DestroySession(bool isCurrentSession) {
            try{
                LocalizationUtils.FixCurrentUiCulture();
                logger.Info("SAP session was destroyed. isCurrentSession=" + isCurrentSession);
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.SapSessionDestroyed = true;
                if (isCurrentSession) {
                    sapConnectorService.SessionStatus = GuiSessionStatus.Destroyed;
                }
                if (isCurrentSession) {
                    if (CurrentSessionDestroyed != null) {
                        CurrentSessionDestroyed(this, new TerminateEventArgs(CyvovelStrings.TheSAPSessionWasClosedDot));
                    }
                }
                else {
                    if (NotCurrentSessionDestroyed != null) {
                        NotCurrentSessionDestroyed(this, EventArgs.Empty);
                    }
                }
            }catch (Exception e){
                logger.ErrorException("error in event handler", e);
            }
        }

        private void Listener_CreateSession() {
            try{
                logger.Info("SAP session was created");
                if (SessionCreated != null) {
                    SessionCreated(this, EventArgs.Empty);
                }
            }
            catch (Exception e){
                logger.ErrorException("error in event handler", e);
            }
        }

        private void Listener_Change() {}

        private void Listener_StartRequest() {
            // it is important to raise before sap change event only in the beginning of the request
            // because the event is handled in SapInstructionRunner.clearSapActivityDataBeforeSapRequest method
            // and it should be called before any other calls from StartRequest event.
            raiseBeforeSapChangeEvent(EventArgs.Empty);
            if (ShouldCaptureScreenshots()){
                this.sapGuiRecorderManager.CaptureFromStartRequest();
            }

            // Marks the start of the server wait. updateSapDuration measures from this value at
            // EndRequest and then resets it.
            runner.SapEventStartTime = PlayerNavigator.GetInstance().GetCurrentTime();
            if (logger.IsDebugEnabled){
                logger.Debug("Waiting for SAP server");
            }
        }

        private bool ShouldCaptureScreenshots(){
            // Settings are read on every call and the result is logged at Info level, so each
            // request start and end writes a line.
            var settings = playerSettingsProvider.GetSettings();
            var skipGridScreenshotsStrategy = settings.SkipGridScreenshotsStrategy;
            var captureGridScreenshots = CyvovelStrings.EvidenceCaptureGridScreenshots.Equals(skipGridScreenshotsStrategy);
            var useAccountDefault = CyvovelStrings.EvidenceUseAccountDefaultForSkipCaptureGridScreenshots.Equals(skipGridScreenshotsStrategy);
            // && binds tighter than ||. Screenshots are captured when the recorder already
            // captures, when the strategy is the capture-grid value, or when the strategy is the
            // account-default value and the account option is on. Example: with the
            // account-default strategy, the account option off and the recorder flag false, the
            // result is false.
            var captureScreenshots = ( this.sapGuiRecorderManager.IsCaptureScreenshots || captureGridScreenshots || useAccountDefault && this.isAccountCaptureGridScreenshots);
            logger.Info("ShouldCaptureScreenshots = " + captureScreenshots);
            return captureScreenshots;
        }

        private void raiseBeforeSapChangeEvent(EventArgs eventArgs){
            try{
	            if (!this.IsDuringRun && BeforeSapChange != null){
		            // The runner, not this listener, is passed as the sender. OnSapChange and
		            // OnSapMessageReceived do the same.
		            BeforeSapChange(this.runner, EventArgs.Empty);
	            }
            }
            catch (Exception e){
                logger.ErrorException("error in event handler", e);
            }
        }

        private void Listener_EndRequest() {
            raiseSapChangeEvent(EventArgs.Empty);
            if (ShouldCaptureScreenshots()){
                this.sapGuiRecorderManager.CaptureFromEndRequest();
            }

            RaiseSapMessageReceivedEvent();

	        updateSapDuration();
        }

        /// <summary>
        /// Acts only in SAP player launch mode, only while a start time is pending and only when
        /// there is a current step. DateTime.MinValue means no start is pending. Resetting to it
        /// after adding the time means a second EndRequest without a new StartRequest adds nothing.
        /// Example: if GetDifference returns 1200, the step's SapDuration grows by 1200.
        /// </summary>
        private void updateSapDuration(){
            if (LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode)){
                if (runner.SapEventStartTime != DateTime.MinValue && PlayerNavigator.GetInstance().CurrentStep != null){
                    DateTime currentTime = PlayerNavigator.GetInstance().GetCurrentTime();
                    long difference = PlayerNavigator.GetInstance().GetDifference(runner.SapEventStartTime, currentTime);
                    PlayerNavigator.GetInstance().CurrentStep.Stats.SapDuration += difference;
                    runner.SapEventStartTime = DateTime.MinValue;
                }
            }
        }

        private void raiseSapChangeEvent(EventArgs eventArgs){
            try{
                // The entered-transaction flag is refreshed even when IsDuringRun suppresses the
                // event below.
                this.sapGuiRecorderManager.UpdateEnteredTxnFlag();
                if (!IsDuringRun && OnSapChange != null){
                    // The screen description is read from the recorder manager at the moment the
                    // event is raised.
                    OnSapChange(runner, new ScreenChangedEventArgs(sapGuiRecorderManager.GetCurrentRecordedScreenDesc()));
                }
            }
            catch (Exception e){
                logger.ErrorException("error in event handler", e);
            }
        }

        private void RaiseSapMessageReceivedEvent() {
            try {
                // Null unless the status bar shows a success or information message (INFO), so only those
                // reach subscribers.
                SapMessage sapMessage = runner.GetSapMessageFromEndRequest();
                if (OnSapMessageReceived != null && sapMessage != null)
                    OnSapMessageReceived(this.runner, new SapMessageEventArgs(sapMessage));
            }
            catch (Exception e) {
                logger.ErrorException("error in event handler", e);
            }
        }

        /// <summary>
        /// Clears only four events. BeforeSapChange, NotCurrentSessionDestroyed, SessionCreated and
        /// OnSapMessageReceived keep their subscribers.
        /// </summary>
        public void UnRegisterAllEvents() {
            StartProcessing = null;
            EndProcessing = null;
            OnSapChange = null;
            CurrentSessionDestroyed = null;
        }

        public void UpdateSapRecorderOptions(List<SapRecorderOption> options) {
            options.ForEach(sapRecorderOption => {
                // The name must match exactly, including case. An option that is present but
                // disabled leaves the flag as it was.
                if ("capture_grid_screenshots".Equals(sapRecorderOption.name)&& sapRecorderOption.enabled){
                    isAccountCaptureGridScreenshots = true;
                }
            });
        }
    }
}
