/*
 * Runs the player's start-up sequence and reports in an AppInitializationResult how far it got.
 * Initialize first sets up statistics, logging and application settings, and reads the
 * command-line arguments. It then copies them into the shared PlayerAppContext and into the
 * web-site and browser connectors, which StartApp depends on. After that it sets the proxy, checks
 * for updates, guards against a second instance, picks the resource URL and recovers failed runs.
 * Along the way it sends loading and progress events to the launch window. Each failed check
 * returns early with IsInitialized false, and the caller then closes instead of running.
 */
using Cyvovel.Player.Infrastructure;
using System;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using EvleVio.Localization;
using WeltaRa.Api.Ifc;
using WeltaRa.Browser;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.Statistics;
using WeltaRa.WebSite;
using WeltaRa.WebSite.RequestXml;
using Cyvovel.Player.Defect;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Html;
using Cyvovel.Player.Recovery;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;
using Cyvovel.Player.Runner;
using Cyvovel.Player.Runner.Seamless;

using TelraVan;
using TelraVan.Player;
using CyvovelPlayer.Wpf;
using CyvovelPlayer.Wpf.Events;
using CyvovelPlayer.Wpf.Interfaces;

namespace Cyvovel.Player
{
    public class ApplicationInitializer
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly ClickonceApplicationUpdater clickonceUpdater;
        private readonly PlayerLogManager logManager;
        private ProxyGuiInitializer proxyGuiInitializer;
        public int sectionIdToBreak;
        public ApplicationInitializer(PlayerLogManager logManager, ClickonceApplicationUpdater clickonceUpdater)
        {
            this.logManager = logManager;
            this.clickonceUpdater = clickonceUpdater;
        }

        /// <summary>
        /// The order matters. Statistics start first so the start of initialization is recorded.
        /// LoadSettingsAndProperties must run before StartApp, because StartApp reads IsSeamless
        /// and LaunchMode from PlayerAppContext. For example, an installed update returns with
        /// IsServerConnectionValid true but IsInitialized false, so no run starts.
        /// </summary>
        public AppInitializationResult Initialize()
        {
            var result = new AppInitializationResult();
            InitStatistics();
            InitLog();
            InitApplicationSettings();
            // A fresh GUID for each launch; ReinitializeApplicationForNextRun replaces it for each
            // chained run.
            PlayerAppContext.GetInstance().PlayerInstanceGuid = Guid.NewGuid();
            // Checked before the arguments are read; the recovery step near the end relies on this
            // flag.
            PlayerAppContext.GetInstance().IsRecoveryFilesExist = RecoveryUtils.IsRecoveryFilesExist();
            // The navigation controller is resolved and given the active GUI runner from the
            // container before StartApp shows any window.
            CreateNavigationControllerToSubscribeEvents().InitializeRun(IocContainer.Container.Resolve<IActiveGuiRunner>());
            result.ProgramArgs = new ProgramArgumentsReader().ReadProgramArguments();
            PlayerAppContext.GetInstance().stepIdToBreak = result.ProgramArgs.stepIdToBreak;
            // Arguments that are not valid stop start-up before any settings, windows or
            // connections are set up. IsServerConnectionValid stays false, so the closer skips
            // finishing a run.
            if (!result.ProgramArgs.AreAllArgumentsValid)
            {
                return result;
            }
            LoadSettingsAndProperties(result.ProgramArgs);
            StartApp();
            UpdateLoadingProgress(LoadingTaskType.CHECKING_PROXY_SETTINGS);
            UpdateLaunchWindowToCyvovelWebSite();
            proxyGuiInitializer = IocContainer.Container.Resolve<ProxyGuiInitializer>();
            // If the default proxy cannot be set, start-up stops here with IsInitialized false.
            result.IsServerConnectionValid = proxyGuiInitializer.SetDefaultWebProxy();
            if (!result.IsServerConnectionValid)
            {
                return result;
            }

            UpdateLoadingProgress(LoadingTaskType.CONNECTING_TO_CYVOVEL);
            Messenger.Default.Send<UpdateLaunchProgressBarEvent>(new UpdateLaunchProgressBarEvent(20));
            bool updatedSucceeded = clickonceUpdater.CheckForUpdates();
            UpdateLoadingProgress(LoadingTaskType.CHECKING_FOR_UPDATES);
            // After a successful update, or when another instance is running, start-up returns
            // with IsInitialized false. No run starts and the player closes.
            if (updatedSucceeded || IsApplicationAlreadyRunning())
            {
                return result;
            }


            InitResourcesUrl();
            logger.Info("init application: launchMode = " + result.ProgramArgs.LaunchMode.ToString());
            NotifyIfDotNetVersionIsNotSupported();

            // Recovery runs only when recovery files were found earlier in Initialize. The
            // progress bar then moves to 40.
            if (PlayerAppContext.GetInstance().IsRecoveryFilesExist)
            {
                UpdateLoadingProgress(LoadingTaskType.CHECK_RECOVERY);
                RecoveryUtils.RecoverFailedRuns();
                Messenger.Default.Send<UpdateLaunchProgressBarEvent>(new UpdateLaunchProgressBarEvent(40));
            }

            result.IsInitialized = true;
            return result;
        }

        private void UpdateLoadingProgress(LoadingTaskType loadingTaskType)
        {
            Messenger.Default.Send<UpdateLoadingProgressEvent>(new UpdateLoadingProgressEvent(loadingTaskType));
        }

        /// <summary>
        /// Also called between chained runs; a seamless run starts recording with the selections of
        /// the active runner instead of showing a window. At the first start no run is active and
        /// no recording data is downloaded yet, so nothing starts here: the run's recording is
        /// started through IRecorderLogic.StartSeamlessRecorder after InitRecording.
        /// </summary>
        public void StartApp()
        {
            if (!PlayerAppContext.GetInstance().IsSeamless)
            {
                LaunchApp();
            }
            else if (GuiRunner.ActiveRunner != null)
            {
                SeamlessMgr.Start(GuiRunner.ActiveRunner.Context.IsErpRecordingSelected,
                                  GuiRunner.ActiveRunner.Context.IsUdRecordingSelected,
                                  GuiRunner.ActiveRunner.Context.IsWebRecordingSelected);
            }
        }

        /// <summary>
        /// Shows the player main window for launch mode NONE, JUST_PLAYER or PLAYER, and the
        /// recorder main window for every other mode.
        /// </summary>
        private static void LaunchApp()
        {
            if (IsPlayerMode())
            {
                Messenger.Default.Send<ShowPlayerMainWindowEvent>(new ShowPlayerMainWindowEvent());
            }
            else
            {
                Messenger.Default.Send<ShowRecorderMainWindowEvent>(new ShowRecorderMainWindowEvent());
            }
        }

        private static bool IsPlayerMode()
        {
            return PlayerAppContext.GetInstance().LaunchMode == LaunchMode.NONE ||
                   PlayerAppContext.GetInstance().LaunchMode == LaunchMode.JUST_PLAYER ||
                   PlayerAppContext.GetInstance().LaunchMode == LaunchMode.PLAYER;
        }

        private INavigationController CreateNavigationControllerToSubscribeEvents()
        {
            return IocContainer.Container.Resolve<INavigationController>();
        }

        private void UpdateLaunchWindowToCyvovelWebSite()
        {
            // Moves the launch progress bar to 10 with a connecting message. Later steps move it
            // to 20 and, after recovery, to 40.
            Messenger.Default.Send<UpdateLaunchProgressBarEvent>(
                    new UpdateLaunchProgressBarEvent(
                        10, string.Format(CyvovelStrings.ConnectingTo_CYVOVEL_WebSite, CorporateFinals.CORPORATE_NAME)));
        }

        private bool IsApplicationAlreadyRunning()
        {
            return StartupUtil.IsApplicationAlreadyRunning(
                    true,
                    string.Format(CyvovelStrings.CYVOVEL_TestPlayerApplicationIsAlreadyRunningPle, CorporateFinals.CORPORATE_NAME),
                    string.Format(CyvovelStrings.CYVOVEL_TestPlayerIsRunning, CorporateFinals.CORPORATE_NAME)
                );
        }

        private void InitStatistics()
        {
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateInitStarted();
        }

        private void InitLog()
        {
            // Permissions are tested before the log starts, but the error is written only
            // afterwards, so it reaches the log.
            var hasDirectoryPermissions = PlayerDirectories.getInstance().testDirectoryPermissions();
            logManager.StartLog();
            WriteErrorIfDirectoryHasNoPermissions(hasDirectoryPermissions);
        }

        private void InitAppliactionProperties(ProgramArguments programArgs)
        {
            PlayerAppContext.GetInstance().LaunchMode = programArgs.LaunchMode;
            PlayerAppContext.GetInstance().LaunchBy = programArgs.LaunchBy;
            PlayerAppContext.GetInstance().IsSeamless = programArgs.IsSeamless;
            PlayerAppContext.GetInstance().PlayerUid = programArgs.PlayerUid;
            PlayerAppContext.GetInstance().QcExternalApplicationRunId = programArgs.ExternalApplicationRunId;
            PlayerAppContext.GetInstance().tamperedJavaCheck = programArgs.tamperedJavaCheck;
        }

        private void InitResourcesUrl()
        {
            // Offline mode is assumed for either kind of offline launch, and also when a custom
            // proxy is configured. The flag decides which resource URL ResourceHandler uses.
            bool isOfflineMode = StartupUtil.IsClickonceOfflineLaunch() || StartupUtil.IsNormalOfflineLaunch() || 
                WebSiteConnector.GetInstance().IsConfiguredWithCustomProxy();
            ResourceHandler.getInstance().initResourceUrl(isOfflineMode);
        }

        private void InitBrowserConnectorArguments(ProgramArguments programArgs)
        {
            BrowserConnector.getInstance().initLaunchMode(programArgs.LaunchMode);
            BrowserConnector.getInstance().initServerUrl(programArgs.ServerUrl);
            // The URL builder is created from the same server URL that the connector was given.
            BrowserConnector.getInstance().UrlBuilder = new CyvovelPlayerUrlBuilder(programArgs.ServerUrl);
        }

        private void InitWebSiteArguments(ProgramArguments programArgs)
        {
            WebSiteConnector.GetInstance().InitServerUrl(programArgs.ServerUrl);
            PlayerWebSiteFacade.GetInstance().InitLaunchMode(programArgs.LaunchMode);
            PlayerWebSiteFacade.GetInstance().InitLaunchBy(programArgs.LaunchBy);
            // InitUid is called with true here, and again for each chained run in
            // ApplicationRunner.
            PlayerWebSiteFacade.GetInstance().InitUid(programArgs.PlayerUid, true);            
            PlayerWebSiteFacade.GetInstance().InitParams(new MyTestInitParams()
            {
                qcUserName = programArgs.QcUserName,
                qcFolderPath = programArgs.QcFolderPath,
                qcInstantTestFolderId = programArgs.QcInstantTestFolderId,
                paramName = programArgs.ParamName,
                paramValue = programArgs.ParamValue,
                // An absent run id (-1) stays unset, that is zero.
                externalApplicationRunId = Math.Max(programArgs.ExternalApplicationRunId, 0),
                seamless = programArgs.IsSeamless
            });
        }

        private void InitApplicationSettings()
        {
            // Settings are bound to the user's application-data registry key.
            // SetCompatibleTextRenderingDefault must run before any Windows Forms window is
            // created.
            AppSettings.init(Application.UserAppDataRegistry);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppSettings.SetApplicationVersion(StartupUtil.GetVersion());
        }

        /// <summary>
        /// Runs only after the arguments are validated. It copies them into PlayerAppContext, the
        /// web-site facade, the defects manager and the browser connector, then loads the saved
        /// settings.
        /// </summary>
        private void LoadSettingsAndProperties(ProgramArguments programArgs)
        {
            InitAppliactionProperties(programArgs);
            DeleteOldFilesAsync();
            InitWebSiteArguments(programArgs);
            DefectsMgr.initQcParams(programArgs.ExternalApplicationRunId);
            InitBrowserConnectorArguments(programArgs);
            AppSettings.getInstance().loadSettings();
        }

        private void DeleteOldFilesAsync()
        {
            PlayerDirectories.getInstance().asyncDeleteOldFilesAndFolders();
            // Old terminate files are deleted only when no other player process is running. A
            // running instance keeps its own terminate file until CloseApplication closes it at
            // exit.
            if (StartupUtil.IsProcessRunningAlone())
            {
                PlayerDirectories.getInstance().asyncDeleteOldTerminateFiles();
            }
        }

        private void WriteErrorIfDirectoryHasNoPermissions(bool hasDirectoryPermissions)
        {
            if (!hasDirectoryPermissions)
            {
                logger.Fatal("player root directory has no write permissions. dir is: " 
                    + PlayerDirectories.getInstance().PlayerRootDirectory);
            }
        }

        private void NotifyIfDotNetVersionIsNotSupported()
        {
            // The notifier receives the last popup date by ref and may change it. The returned
            // date is saved to user settings so the next launch sees it.
            var lastDotNetPopupDate = Properties.Settings.Default.DotNetVersionPopupLastDisplayDate;
            MinimalDotNetVersionNotifier minimalDotNetVersionNotifier = new MinimalDotNetVersionNotifier();
            minimalDotNetVersionNotifier.Notify(ref lastDotNetPopupDate);
            Properties.Settings.Default.DotNetVersionPopupLastDisplayDate = lastDotNetPopupDate;
            Properties.Settings.Default.Save();
        }
    }
}
