/*
 * Starts the application in player mode. InitBySite first downloads the playback data, retrying
 * for up to about 50 seconds. It copies the run settings into the app context, installs the
 * playable script and sets up resume mode, recording and the optional web player. Only then does
 * InitializePlayer wire the navigation controller to the script player, initialize and start the
 * player. The order matters because the player reads the script and context values that
 * InitPlaybackData stores. Startup stops with an InitializationException if no data arrives, or if
 * another instance is running while only one is allowed.
 */
using Cyvovel.Player.Infrastructure;
using Cyvovel.Player.Gui;
using System;
using WeltaRa.Browser;
using EvleVio.Localization;
using EvleVio;
using WeltaRa.PlayerData;
using PlayerLogic.Interfaces;
using NLog;
using TelraVan.Interfaces.Player;
using WeltaRa.Statistics;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.Config;
using CyvovelPlayer.Wpf.Interfaces;
using WeltaRa.WebSite;
using CyvovelPlayer.Wpf.Events;
using TelraVan;
using TelraVan.Player;
using GalaSoft.MvvmLight.Messaging;
using PlayerLogic;
using System.Collections.Generic;
using TelraVan.Player.PlayableScript;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;
using System.Threading;
using TelraVan.Interfaces;
using TelraVan.WebRecorder.Context;
using Newtonsoft.Json;

namespace Cyvovel.Player.Runner.Initializers
{
    public class GuiPlayerInitializer : BaseSapGuiInitializer
    {
        public static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both services are resolved when the instance is constructed, so the IoC container must
        /// be configured before this initializer is created.
        /// </summary>
        private readonly IPlayerAppContext playerAppContext = IocContainer.Container.Resolve<IPlayerAppContext>();
        private readonly IPlayerSettingsProvider playerSettingsProvider = IocContainer.Container.Resolve<IPlayerSettingsProvider>();

        #region GuiPlayerInitializer
        protected override void InitBySite()
        {
            logger.Info("--- starting application in player mode ---");

            SetInfoText(CyvovelStrings.DownloadingScenario);
            InitPlaybackData();
            InitializePlayer();
        }

        private void InitializePlayer()
        {
            PlayerNavigator.GetInstance().SetWaitCursor();

            // The navigation controller receives the script player before Initialize runs, and
            // Start is called only after the cursor has been reset.
            var playerInitializer = IocContainer.Container.Resolve<IPlayerInitializer>();
            
            var scriptProvider = IocContainer.Container.Resolve<IScriptProvider>();
            var recorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
            IocContainer.Container.Resolve<INavigationController>().InitializePlayerRun(IocContainer.Container.Resolve<IScriptPlayer>());
            playerInitializer.Initialize();

            // The provider holds the script that InitPlayableScript set from the downloaded data,
            // unless reading from a local JSON file is configured.
            var recordingTypes = scriptProvider.GetScript().RecordingTypes;
            // Recording during playback uses the same recording types as the script being played.
            if (playerSettingsProvider.GetSettings().IsRecordDuringPlay)
            {
                recorderLogic.StartRecordFromPlayer(recordingTypes);
            }

            PlayerNavigator.GetInstance().SetDefaultCursor();
            playerInitializer.Start();
        }

        /// <summary>
        /// The steps run in a fixed order. The app-context flags and the script come first, then
        /// site connection data, SAP parameters and resume state. Recording and the web player are
        /// set up last. The downloaded data is also stored on PlayerNavigator for later use.
        /// </summary>
        private void InitPlaybackData()
        {
            DownloadScriptDataResponse playbackData = GetPlaybackDataFromServer();

            // playbackData may be null after all retries; initialization stops with a clear error
            // in that case.
            if (playbackData == null)
            {
                throw new Record.InitializationException("Playback data could not be retrieved from the server");
            }
            UpdatePlayerLoadingProgress(LoadingTaskType.PREPARING_THE_RUN);

            // Throws and aborts startup when another player instance is running and the data does
            // not enable multiple players.
            NotifyUserIfApplicationAlreadyRunning(playbackData);

            playerAppContext.GetInstance().IsAutoIgnoreExpectedInstructions = playbackData.autoIgnored;
            playerAppContext.GetInstance().IsWebPlayerEnabled = playbackData.webPlayerEnabled;
            playerAppContext.GetInstance().IsExitTransactionBeforeRecordingEnd = playbackData.exitTransactionBeforeRecordingEnd;
            // Delays come from local player settings, not from the downloaded data.
            playerAppContext.GetInstance().InstructionDelayMilliseconds = playerSettingsProvider.GetSettings().InstructionDelayMilliseconds;
            playerAppContext.GetInstance().StepDelayMilliseconds = playerSettingsProvider.GetSettings().StepDelayMilliseconds;
            playerAppContext.GetInstance().passwordPlayback = playbackData.passwordPlayback;

            InitPlayableScript(playbackData);
            PlayerLogic.SiteConnector.SetUid(PlayerWebSiteFacade.GetInstance().GetUid());
            PlayerLogic.SiteConnector.SetSiteUrl(WebSiteConnector.GetInstance().GetSiteUrl());
            InitSapUserParameters(playbackData);

            // Must run after InitPlayableScript and before InitRecording, so resume state and
            // restored parameters are in the context before recording and playback use them.
            SetResumeMode(playbackData);
            UpdateProgress(60);
            InitTest(playbackData);

            StatisticsMgr.getInstance().Stats.AutoIgnore = playbackData.autoIgnored;

            InitRecording(playbackData);
            UpdatePlayerLoadingProgress(LoadingTaskType.DOWNLOADING_SCRIPT);
            ShowMessageDisplaySettingsWebPlay();
            PlayerNavigator.GetInstance().DownloadPlaybackData = playbackData;

            UpdateProgress(90);
            InitWebGuiInitializer(playbackData);
        }

        /// <summary>
        /// Sends the warning only when the web documenter is enabled and the statistics show the
        /// zoom message as displayed. Messenger.Send does not return a user choice here.
        /// </summary>
        public void ShowMessageDisplaySettingsWebPlay()
        {

            if (PlayerAppContext.GetInstance().IsWebDocumenterEnabled && StatisticsMgr.getInstance().Stats.ZoomMessageDisplayed)
            {
                Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.WarningDisplaySettingsSize, CyvovelStrings.DisplaySettingsMoreThen100));
            }
        }

        private void InitSapUserParameters(DownloadScriptDataResponse playbackData)
        {
            // A null or empty parameter list leaves SapUserParametersDic as it already was.
            if (playbackData.sapUserParameters == null || playbackData.sapUserParameters.Count == 0)
                return;

            playerAppContext.GetInstance().SapUserParametersDic = TestXmlParser.convertSapUserParametersListToDictionary(playbackData.sapUserParameters);
        }

        private void InitTest(DownloadScriptDataResponse playbackData)
        {           
        }

        /// <summary>
        /// The web player folders and context are created only when the script contains web
        /// recorder steps.
        /// </summary>
        private void InitWebGuiInitializer(DownloadScriptDataResponse playbackData)
        {
            if (playbackData.RecordingTypes.Contains(RecordingSystemType.WEB_RECORDER))
            {
                GuiWebPlayerInitializer webGuiInitializer = new GuiWebPlayerInitializer();
                webGuiInitializer.InitWebPlayer();
            }
        }

        /// <summary>
        /// On resume, the pause position is stored first. If a previous run result was sent, it is
        /// deserialized into ResumeData and its parameters are added to the play parameters, so
        /// playback continues with the values that run produced. Paused user parameters arrive as a
        /// JSON list.
        /// </summary>
        private void SetResumeMode(DownloadScriptDataResponse playbackData)
        {
            if (IsResumeMode(playbackData))
            {
                var playParameters = IocContainer.Container.Resolve<IPlayParameters>();
                var scriptResultDeserializer = IocContainer.Container.Resolve<IScriptRunResultDeserializer>();
                var resumeData = playerAppContext.GetInstance().ResumeData;
                UpdateAppContextResumeData(playbackData);

                if (!string.IsNullOrEmpty(playbackData.prevExecutionRunResult))
                {
                    resumeData.PrevExecutionRunResult = scriptResultDeserializer.Deserialize(playbackData.prevExecutionRunResult);
                    playParameters.DeserializeAndAddParameters(resumeData.PrevExecutionRunResult.Parameters);
                }

                playerAppContext.GetInstance().PausedUserParams = JsonConvert.DeserializeObject<List<PlayableScriptUserParameter>>(playbackData.pausedUserParams);
            }
        }

        private void UpdateAppContextResumeData(DownloadScriptDataResponse playbackData)
        {
            playerAppContext.GetInstance().IsResumeMode = true;
            playerAppContext.GetInstance().ResumeData.PrevExecutionPausedStepIndex = playbackData.prevExecutionPausedStepIndex;
            playerAppContext.GetInstance().ResumeData.PrevPausedInstructionUid = playbackData.prevPausedInstructionUid;
        }

        private bool IsResumeMode(DownloadScriptDataResponse playbackData)
        {
            // Either a positive paused step index or a non-empty paused instruction uid means
            // resume. For example, index 0 with an empty uid is a fresh run, while index 3
            // resumes.
            return playbackData.prevExecutionPausedStepIndex > 0 || !string.IsNullOrEmpty(playbackData.prevPausedInstructionUid);
        }

        private void InitPlayableScript(DownloadScriptDataResponse playbackData)
        {
            if (ShouldGetScriptFromPlaybackData(playbackData))
            {
                var scriptProvider = IocContainer.Container.Resolve<IScriptProvider>();
                scriptProvider.SetScript(playbackData.playableScript);
                if (ShouldWriteScriptToFile())
                {
                    var localJsonHandler = IocContainer.Container.Resolve<ILocalJsonScriptHandler>();
                    localJsonHandler.WriteJson(playbackData.playableScript);
                }
            }
        }

        private bool ShouldGetScriptFromPlaybackData(DownloadScriptDataResponse playbackData)
        {
            // A configured local JSON source always wins. Otherwise an empty playableScript leaves
            // the provider untouched.
            return !playerSettingsProvider.GetSettings().ReadScriptFromLocalJsonFile && playbackData != null && !string.IsNullOrEmpty(playbackData.playableScript);
        }

        private bool ShouldWriteScriptToFile()
        {
            return playerSettingsProvider.GetSettings().WriteScriptToLocalJsonFile;
        }

        private void NotifyUserIfApplicationAlreadyRunning(DownloadScriptDataResponse playbackData)
        {
            // When multiple players are enabled, the running-instance check is skipped entirely.
            if (playbackData == null || playbackData.multiplePlayerEnabled)
                return;

            var result = StartupUtil.IsApplicationAlreadyRunningBasicCheck(true);

            if (result.IsRunning)
            {
                StartupUtil.ShowApplicationAlreadyRunningMessage(string.Format(CyvovelStrings.CYVOVEL_TestPlayerApplicationIsAlreadyRunningPle, CorporateFinals.CORPORATE_NAME),
                    string.Format(CyvovelStrings.CYVOVEL_TestPlayerIsRunning, CorporateFinals.CORPORATE_NAME), result);
                throw new Record.InitializationException("Multiple players are running and configuration permits only one");
            }
        }

        private DownloadScriptDataResponse GetPlaybackDataFromServer()
        {
            var data = PlayerWebSiteFacade.GetInstance().RetrievePlaybackData();

            // One first call plus up to 10 retries, 5 seconds apart. That makes at most 11
            // requests and about 50 seconds of blocking before null is returned.
            for (int i = 0; data == null && i < 10; i++)
            {
                Thread.Sleep(5000);
                data = PlayerWebSiteFacade.GetInstance().RetrievePlaybackData();
            }

            return data;
        }

        private void UpdatePlayerLoadingProgress(LoadingTaskType loadingTaskType)
        {
            Messenger.Default.Send(new UpdateLoadingProgressEvent(loadingTaskType));
        }


        #endregion

    }
}
