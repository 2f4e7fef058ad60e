/*
 * Wires the player's start-up parts together and drives one launch from start to exit. The
 * constructor hands one PlayerLogManager to both the initializer and the closer. It also hands one
 * updater to the initializer and to the close step, so an offline upgrade found at start-up can be
 * installed at exit.
 */
using System;
using WeltaRa.Config;
using WeltaRa.Statistics;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player
{
    public class PlayerMain
    {
        private const string PlayerProductName = " Test Player";
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ClickonceApplicationUpdater clickonceUpdater;        
        private readonly ApplicationInitializer appInitializer;
        private readonly ApplicationCloser appCloser;
        private readonly ApplicationRunner appRunner;
        private bool tamperedJavaCheck;

        public PlayerMain()
        {
            clickonceUpdater = new ClickonceApplicationUpdater(CorporateFinals.CORPORATE_NAME + PlayerProductName);
			PlayerLogManager logManager = new PlayerLogManager();
			appInitializer  = new ApplicationInitializer(logManager, clickonceUpdater);
            appCloser = new ApplicationCloser(logManager);
            appRunner = new ApplicationRunner(appCloser, appInitializer);
        }

        [STAThread]
        public void Init()
        {
            // Stays null if Initialize throws; CloseApplication then skips finishing a run.
            AppInitializationResult initResult = null;
            try
            {
                initResult = appInitializer.Initialize();
                if (initResult.IsInitialized)
                {
                    appRunner.RunApplicationContinuously(initResult.ProgramArgs);
                }
                else
                {
                    Logger.Error("Application did not initialized correctly.");
                }
            }
            catch (Exception e)
            {
                // Exceptions from initialization or from any run are caught here, so
                // CloseApplication below is always reached.
                HandleInitializationException(e);
            }

            appCloser.CloseApplication(initResult, clickonceUpdater);
        }

        private void HandleInitializationException(Exception e)
        {
            // The abnormal-stop flag goes into the run statistics, which the closer may upload.
            StatisticsMgr.getInstance().Stats.StoppedAbnormally = true;
            Logger.ErrorException("error occured during app-init: " + e.Message, e);
        }
    }
}
