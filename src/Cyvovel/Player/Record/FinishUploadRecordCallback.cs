/*
 * Handles the server response to a recording upload the same way as a finished test: casts to
 * UploadRecordingResponse, defaults missing ids to 0, updates statistics and calls OnSaveFinished.
 * Success is judged only by a positive scenario id. A null response or a scenario id of 0 is
 * logged as a failed upload, yet the callback is still called.
 */
using WeltaRa.Data;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using WeltaRa.WebSite.ResponseXml;
using Cyvovel.Player.Defect;
using Cyvovel.Player.Runner;
using TelraVan;
using WeltaRa.Utils;
using NLog;

namespace Cyvovel.Player.Record
{
    public class FinishUploadRecordCallback : IWebSiteCallback
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private GuiRunner guiRunner;        

        public FinishUploadRecordCallback(GuiRunner runner)
        {
            this.guiRunner = runner;
        }

        public void onServerResponseReady(AppBaseResponse playerResp)
        {
            UploadRecordingResponse resp = (UploadRecordingResponse)playerResp;
            int ticketId = (resp != null) ? resp.ticketId : 0;
            int scenarioId = (resp != null) ? resp.scenarioId : 0;
            int taskId = (resp != null) ? resp.taskId : 0;
            
            // A null response gives scenarioId 0 and so takes the error branch.
            if (scenarioId > 0)
            {
                logger.Info("test senario was uploaded successfully, testScenarioId=" + scenarioId + ", ticketId = " + ticketId);
            }
            else
            {
                logger.Error("test scenario upload was failed. ticketId = " + ticketId);
            }
            guiRunner.StatisticsMgr.Stats.RecorderPerformanceStatistics.updateScenarioUploaded();
            guiRunner.GuiRunnerCallback.OnSaveFinished(this.guiRunner.Context, ticketId, scenarioId, taskId);
        }
    }
}
