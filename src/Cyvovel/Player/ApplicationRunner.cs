/*
 * Runs the player once, then keeps running chained runs while the active runner offers a next uid
 * for a CyvovelTM recording and the user agrees. Between runs it reads the next uid, restarts the
 * app, finishes the previous run without marking it last, and points the web-site facade at the
 * new uid. It then rewrites PlayerUid in the shared arguments so the next RunApplication uses it.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using EvleVio.Localization;
using WeltaRa.Api.Impl;
using WeltaRa.Api.Ifc;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using Cyvovel.Player.Runner;
using TelraVan;
using CyvovelPlayer.Wpf.Events;

namespace Cyvovel.Player
{
    public class ApplicationRunner
    {
        private readonly ApplicationCloser applicationCloser;
        private readonly ApplicationInitializer appInitializer;
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public ApplicationRunner(ApplicationCloser applicationCloser, ApplicationInitializer appInitializer)
        {
            this.applicationCloser = applicationCloser;
            this.appInitializer = appInitializer;
        }

        /// <summary>
        /// The first run always happens. The loop ends as soon as no next run is offered or the
        /// user declines.
        /// </summary>
        public void RunApplicationContinuously(ProgramArguments programArgs)
        {
            bool shouldSwitchToNextTest = true;
            while (shouldSwitchToNextTest)
            {
                RunApplication(programArgs);
                shouldSwitchToNextTest = ShouldSwitchToNextRun();
                if (shouldSwitchToNextTest)
                {
                    PrepareNextRun(programArgs);
                }
            }
        }

        private void PrepareNextRun(ProgramArguments programArgs)
        {
            // Read before reinitializing, because ReinitializeApplicationForNextRun clears NextUid
            // on the active runner.
            var nextRunUid = GetNextRunUid();
            ReinitializeApplicationForNextRun(programArgs.PlayerUid, nextRunUid);
            programArgs.PlayerUid = nextRunUid;
        }

        private bool ShouldSwitchToNextRun()
        {
            if (IsNextRunAvailable())
            {
                logger.Info(string.Format("The next run is avaliable {0}. Asking user if he his interested in running the next test", GetNextRunUid()));
                return IsUserIntrestedInContinuingToNextRun();
            }
            return false;
        }

        private string GetNextRunUid()
        {
            return GuiRunner.ActiveRunner.Context.NextUid;
        }

        private void RunApplication(ProgramArguments programArgs)
        {
            // A fresh context with the current time is built for each run from the arguments,
            // whose PlayerUid may have been replaced by PrepareNextRun.
            var context = new GuiInitializerContext()
            {
                LaunchBy = programArgs.LaunchBy,
                LaunchMode = programArgs.LaunchMode,
                Uid = programArgs.PlayerUid,
                StartTime = DateTime.Now,
                IsSeamless = programArgs.IsSeamless
            };

            GuiRunner.Run(context, null);
        }

        private void ReinitializeApplicationForNextRun(string currentRunUid, string nextRunUid)
        {
            var playerContext = PlayerAppContext.GetInstance();
            playerContext.PlayerInstanceGuid = Guid.NewGuid();
            appInitializer.StartApp();



            Messenger.Default.Send<UpdateLaunchProgressBarEvent>(new UpdateLaunchProgressBarEvent(20));
            // Passing isLastRun false uploads the finished run's log as an intermediate one; only
            // CloseApplication passes true.
            applicationCloser.FinishedCurrentRun(false);
            logger.Info("Switch UID for next run from: " + currentRunUid + "  To: " + nextRunUid);
            currentRunUid = nextRunUid;
            // Clearing NextUid means another run is offered only if the new run sets a next uid
            // again.
            GuiRunner.ActiveRunner.Context.NextUid = null;
            WebSite.PlayerWebSiteFacade.GetInstance().InitUid(currentRunUid, true);
        }

        private bool IsUserIntrestedInContinuingToNextRun()
        {
            var dataContext = new OpenCyvovelMessageBoxEvent(
                System.Windows.MessageBoxResult.None,
                null,
                CyvovelStrings.CyvovelMessageBoxForm_PlayerMain_ShouldRunAgain,
                CyvovelStrings.CyvovelMessageBoxOperations_Yes,
                CyvovelStrings.CyvovelMessageBoxOperations_No);
            // Messenger sends synchronously, so any handler has set MessageBoxResult on the event
            // before it is read below.
            Messenger.Default.Send<OpenCyvovelMessageBoxEvent>(dataContext);
            logger.Info("The answer =" + dataContext.MessageBoxResult.ToString());
            // Only OK counts as yes. None, which is the starting value, or any other answer ends
            // the chain.
            return dataContext.MessageBoxResult == System.Windows.MessageBoxResult.OK;
        }

        /// <summary>
        /// Next runs are offered only for CyvovelTM recordings, and ActiveRunner is null-checked
        /// before its Context is read.
        /// </summary>
        private bool IsNextRunAvailable()
        {
            return PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelTMRecording
            && GuiRunner.ActiveRunner != null
            && GuiRunner.ActiveRunner.Context.NextUid != null;
        }
    }
}
