/*
 * Starts the application in oracle recorder mode. InitBySite downloads the oracle recording data
 * from the site and moves the loading progress to 60. When data arrives, it initializes the
 * recording, gives the data to the recorder logic and closes the browser pages tied to the task or
 * the appended scenario, then moves progress to 100. GetSystemSpecificRecording turns the
 * downloaded response into an OracleRecording that carries the application details.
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
using PlayerLogic;
using TelraVan.Player.PlayableScript;
using Cyvovel.Player.Utils;
using Cyvovel.Player.WebSite;
using TelraVan.Interfaces;
using TelraVan.WebRecorder.Context;
using Newtonsoft.Json;
using WeltaRa.Api.Ifc;

namespace Cyvovel.Player.Runner.Initializers
{
    public class GuiOracleRecorderInitializer : BaseGuiInitializer, IGuiInitializer
    {
        public static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only assigned inside InitBySite, and only when recording data was retrieved.
        /// </summary>
        private IRecorderLogic recorderLogic;

        #region GuiOracleRecorderInitializer

        protected override void InitBySite()
        {
            logger.Info("--- starting application in oracle recorder mode InitBySite ---");
            var recordingData = PlayerWebSiteFacade.GetInstance().RetrieveOracleRecordingData();
            UpdateProgress(60);

            // When no data comes back, recording setup and page closing are skipped and progress
            // stays at 60. The recorder initializer below is still started.
            if (recordingData != null)
            {
                InitRecording(recordingData);

                recorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
                recorderLogic.SetOracleRecordingData(recordingData);

                // A taskId of 0 means there is no task page to close.
                if (recordingData.taskId != 0)
                {
                    BrowserConnector.getInstance().closeTaskPage(recordingData.taskId);
                }
                PlayerDirectories.getInstance().initOracleRecorderLog();

                if (Context.LaunchMode == LaunchMode.ORACLE_APPENDER)
                {
                    // This reads ModelSpecificRecording after InitRecording has run for this data.
                    int appendingScenarioId = PlayerAppContext.GetInstance().ModelSpecificRecording.AppendingScenarioId;
                    BrowserConnector.getInstance().closeCallingScenarioPage(appendingScenarioId);
                }
                UpdateProgress(100);
            }
            IocContainer.Container.Resolve<IRecorderInitializer>().Start();
        }

        #endregion

        protected override ISystemSpecificRecording GetSystemSpecificRecording(AbsDownloadRecordingBaseResponse baseRecordingResponse)
        {
            // A direct cast: any response that is not a DownloadOracleRecordingDataResponse throws
            // InvalidCastException here.
            DownloadOracleRecordingDataResponse recordingResponse = (DownloadOracleRecordingDataResponse)baseRecordingResponse;
            return new OracleRecording
            {
                OracleApplicationDetails = recordingResponse.OracleApplicationDetails,               
            };
        }
    }
}
