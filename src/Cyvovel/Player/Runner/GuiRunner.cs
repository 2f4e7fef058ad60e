using System;
using NLog;
using WeltaRa.Api.Ifc;
using WeltaRa.Api.Impl;
using WeltaRa.Data.Enums;
using WeltaRa.Statistics;
using Cyvovel.Player.Runner.Initializers;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Runner
{
    /// <summary>
    /// One run of the Player: it holds the run's context and the host callback, and hands the run
    /// to the initializer of its launch mode. The runner of the current run is ActiveRunner.
    /// </summary>
    public class GuiRunner
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until the first run is created.
        /// </summary>
        public static GuiRunner ActiveRunner { get; set; }

        public IGuiInitializerContext Context { get; private set; }

        /// <summary>
        /// The host callback, wrapped so that a missing or failing host never stops the run.
        /// </summary>
        public IGuiRunnerCallback GuiRunnerCallback { get; private set; }

        public StatisticsMgr StatisticsMgr
        {
            get { return StatisticsMgr.getInstance(); }
        }

        private IGuiInitializer initializer;

        public GuiRunner(IGuiInitializerContext context, IGuiRunnerCallback runnerCallback)
        {
            Context = context;
            GuiRunnerCallback = new SafeGuiCallbackInvoker(runnerCallback);
        }

        /// <summary>
        /// Makes a new runner the active one and initializes the run by its launch mode. A failed
        /// initialization is reported to the host and thrown on.
        /// </summary>
        public static IGuiInitializerResult Run(IGuiInitializerContext context, IGuiRunnerCallback runnerCallback)
        {
            ActiveRunner = new GuiRunner(context, runnerCallback);
            PlayerWebSiteFacade.GetInstance().InitRunnerToAsyncResults();
            Logger.Info("run started: " + context);
            return ActiveRunner.InitRun();
        }

        private IGuiInitializerResult InitRun()
        {
            initializer = CreateInitializer(Context.LaunchMode);
            try
            {
                return initializer.InitRun(Context);
            }
            catch (Exception)
            {
                GuiRunnerCallback.OnInitFailed(Context);
                throw;
            }
        }

        /// <summary>
        /// Synchronizer modes, unit and ad hoc tests and Oracle recordings have their own
        /// initializers; the player modes (and NONE and JUST_PLAYER, which the start shows in the
        /// player window) play; every other mode records.
        /// </summary>
        private static IGuiInitializer CreateInitializer(LaunchMode launchMode)
        {
            if (launchMode.IsSynchronizerMode())
            {
                return new GuiChangeManagementSynchronizerInitializerr();
            }
            if (launchMode.IsUnitTestMode() || launchMode.IsAdHocTestMode())
            {
                return new GuiUnitTestInitializer();
            }
            if (launchMode.IsOracleRecorder())
            {
                return new GuiOracleRecorderInitializer();
            }
            if (launchMode.IsPlayer() || launchMode == LaunchMode.NONE || launchMode == LaunchMode.JUST_PLAYER)
            {
                return new GuiPlayerInitializer();
            }
            return new GuiRecorderInitializer();
        }

        /// <summary>
        /// Ends the run in the foreground and tells the host that the GUI was closed.
        /// </summary>
        public void TerminateRun()
        {
            Logger.Info("terminate run: " + Context);
            if (initializer != null)
            {
                initializer.TerminateRunForeground();
            }
            GuiRunnerCallback.OnTerminateGui(Context);
        }

        /// <summary>
        /// Completes the statistics uploaded on close with the versions of the machine.
        /// </summary>
        public static void InitializeRecorderStatistics()
        {
            PlayerStatistics stats = StatisticsMgr.getInstance().Stats;
            stats.DotNetFwVersion = Environment.Version.ToString();
            stats.WindowsVersion = Environment.OSVersion.VersionString;
        }
    }
}
