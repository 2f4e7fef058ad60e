/*
 * Starts the application in standard recorder mode. If the task is ready, it downloads the
 * recording data and initializes the recording. It then passes the requested transactions to the
 * recorder logic and closes the browser pages tied to the task, the requirement or the appended
 * legacy scenario, depending on the launch mode. Progress is set to 100 and the recorder
 * initializer is started whether or not data was found.
 */
using Cyvovel.Player.Gui;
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
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Runner.Initializers
{
    public class GuiRecorderInitializer : BaseSapGuiInitializer
    {
        public static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        #region GuiRecorderInitializer

        protected override void InitBySite()
        {
            Logger.Info("--- starting application in recorder mode ---");
            UpdateProgress(60);

            // When the task is not ready, nothing is downloaded, but the recorder still starts.
            if(CheckIfTaskReady())
            {
                DownloadRecordingDataResponse recordingData = RetrieveRecordingData();
                // InitRecording runs before the null check, so it receives null when retrieval
                // failed.
                InitRecording(recordingData);

                if (recordingData != null)
                {
                    IocContainer.Container.Resolve<IRecorderLogic>().SetRequestedTxns(recordingData.requestedTxns);

                    if (recordingData.taskId != 0)
                        BrowserConnector.getInstance().closeTaskPage(recordingData.taskId);

                    // Requirement mode closes the requirement's task page, using the id the facade
                    // holds, in addition to the task page above.
                    if (Context.LaunchMode == LaunchMode.RECORDER_FROM_REQUIREMENT)
                    {
                        BrowserConnector.getInstance().initRequirementTaskId(recordingData.requirementId);
                        BrowserConnector.getInstance().closeTaskPage(WebSite.PlayerWebSiteFacade.GetInstance().RequirementTaskId);
                    }
                    else if (LaunchModeHelper.IsAppendMode(Context.LaunchMode))
                    {
                        IModelSpecificRecording modelSpecificRecording = PlayerAppContext.GetInstance().ModelSpecificRecording;
                        // Only legacy recordings carry an appending scenario id. Other recording
                        // models close no scenario page.
                        if (modelSpecificRecording is CyvovelLegacyRecording legacyRecording)
                        {
                            int appendingScenarioId = legacyRecording.AppendingScenarioId;
                            BrowserConnector.getInstance().closeCallingScenarioPage(appendingScenarioId);
                        }
                    }
                }
            }
            UpdateProgress(100);
            IocContainer.Container.Resolve<IRecorderInitializer>().Start();
        }

        /// <summary>
        /// In instant test mode, data that has a technical test id but no step id yet (tmStepId
        /// below 1) is polled again. There are up to 5 rounds, each a 5-second sleep followed by a
        /// new request, so about 25 seconds. If the step id is still missing after that, or a
        /// request returns null, the result is null.
        /// </summary>
        private DownloadRecordingDataResponse RetrieveRecordingData()
        {
            DownloadRecordingDataResponse recordingData = WebSite.PlayerWebSiteFacade.GetInstance().RetrieveRecordingData();

            if (recordingData != null && Context.LaunchMode.IsInstantTestMode() && recordingData.technicalTmTestId > 0 && recordingData.tmStepId < 1)
            {
                for (int i = 0; i < 5 && recordingData != null && recordingData.tmStepId < 1; recordingData = WebSite.PlayerWebSiteFacade.GetInstance().RetrieveRecordingData(), i++)
                {
                    System.Threading.Thread.Sleep(5000);
                }
                if (recordingData != null && recordingData.tmStepId < 1)
                {
                    recordingData = null;
                }
            }
            return recordingData;
        }

        /// <summary>
        /// Tries the launch cache first. A cache hit is pushed into the facade with
        /// SetInitInformation, and a miss falls back to a normal site request.
        /// </summary>
        private DownloadRecordingDataResponse RetrieveRecordingDataUsingCache()
        {
            DownloadRecordingDataResponse recordingData = LaunchInfoCache.Instance.getRecordingData(Context.LaunchMode, Context.MyTestContext);
            if (recordingData != null)
            {
                WebSite.PlayerWebSiteFacade.GetInstance().SetInitInformation(recordingData);
            }
            else
            {
                recordingData = WebSite.PlayerWebSiteFacade.GetInstance().RetrieveRecordingData();
            }
            return recordingData;
        }

        #endregion

    }
}
