/*
 * Shuts the player down after start-up or after the last run, then ends the process.
 * CloseApplication wraps the shutdown in the terminate file. It finishes the run only when
 * start-up got past the argument and server checks, lets the updater install a pending offline
 * upgrade, and then exits. FinishedCurrentRun is also called between chained runs with isLastRun
 * false. It stops recording, waits for outstanding web requests, uploads statistics when the site
 * asks for them, and uploads the log.
 */
using System;
using Cyvovel.Player.Data;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player
{
    public class ApplicationCloser
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly PlayerLogManager logManager;

        public ApplicationCloser(PlayerLogManager logManager)
        {
            this.logManager = logManager;
        }

        /// <summary>
        /// initResult is null when Initialize threw before returning. The process exits with code 0
        /// whatever the outcome.
        /// </summary>
        public void CloseApplication(AppInitializationResult initResult, ClickonceApplicationUpdater clickonceUpdater)
        {        
            WeltaRa.Config.PlayerDirectories.getInstance().createTerminateFile();
            if (initResult != null)
            {
                // A result that stopped at the update check or the already-running check still has
                // both flags set, so its run is finished here too.
                if (initResult.IsServerConnectionValid && initResult.ProgramArgs.AreAllArgumentsValid)
                {
                    FinishedCurrentRun(true);
                    // Runs after FinishedCurrentRun, so the screenshot groups are flushed only
                    // once recording has stopped.
                    Player.Screenshot.GlobalScreenshotQueue.BlockingQueue.finishAllGroups();
                }
                else
                {
                    logger.Info("Player exiting because arguments are not valid for launch");
                    // A seamless launch still reports failure so the caller learns the run never
                    // started. Arguments that are not valid stop the start before a run is active.
                    if (initResult.ProgramArgs.IsSeamless && Runner.GuiRunner.ActiveRunner != null)
                    {
                        Runner.Seamless.SeamlessMgr.ReportRunFailed();
                    }
                }
            }

            clickonceUpdater.UpdateBeforeExitApplication();
            WeltaRa.Config.PlayerDirectories.getInstance().closeTerminateFile();
            logger.Info("Exiting ...");
            Environment.Exit(0);
        }

        public void FinishedCurrentRun(bool isLastRun)
        {
            StopRecording();
            // Waiting here lets the runner requests complete before statistics and the log are
            // uploaded.
            PlayerWebSiteFacade.GetInstance().WaitForAllRunnersAsyncRequests();
            if (PlayerWebSiteFacade.ShouldUploadPlayerStatistics())
            {
                UploadStatistics();
                WriteRecorderStatisticsToLog();
            }

            logManager.UploadLog(isLastRun);
        }

        private void StopRecording()
        {
            // Any failure is logged and swallowed, so the rest of the shutdown still runs.
            try
            {
                if (Record.RecorderMgr.getInstance().ScreenshotHandler != null)
                {
                    Record.RecorderMgr.getInstance().ScreenshotHandler.FinishUpload();
                }

                if (Record.RecorderMgr.getInstance().MultiRecorderEngine != null)
                {
                    Record.RecorderMgr.getInstance().StopRecording(false);
                    Record.RecorderMgr.getInstance().MultiRecorderEngine.ShutDown();
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error occured during safety finish of screenshot " + e.Message, e);
            }
        }

        private void WriteRecorderStatisticsToLog()
        {
            // The statistics are formatted only when debug logging is on. A failure only logs an
            // error.
            if (logger.IsDebugEnabled)
            {
                try
                {
                    logger.Debug(WeltaRa.Statistics.StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.ToString());
                }
                catch (Exception e)
                {
                    logger.ErrorException("Error writing recorder performance statistics to log.", e);
                }
            }
        }

        private void UploadStatistics()
        {
            // Statistics are built and uploaded only in SAP player, recorder or unit-test launch
            // mode; other modes upload nothing here.
            if (WeltaRa.Data.Enums.LaunchModeHelper.IsSapPlayer(TelraVan.PlayerAppContext.GetInstance().LaunchMode)
                || WeltaRa.Data.Enums.LaunchModeHelper.IsRecorder(TelraVan.PlayerAppContext.GetInstance().LaunchMode)
                || WeltaRa.Data.Enums.LaunchModeHelper.IsUnitTestMode(TelraVan.PlayerAppContext.GetInstance().LaunchMode))
            {
                Player.Runner.GuiRunner.InitializeRecorderStatistics();
                var statsXml = StatisticsXmlWriter.getRunStatisticsXml(WeltaRa.Statistics.StatisticsMgr.getInstance().Stats, TelraVan.PlayerAppContext.GetInstance().Test);
                PlayerWebSiteFacade.GetInstance().UploadPlayerStatistics(PlayerWebSiteFacade.GetInstance().GetUid(), statsXml);
            }
        }
    }
}
