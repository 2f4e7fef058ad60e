/*
 * Handles the server response after a test is saved. A non-null response must be an
 * UploadRecordingResponse, since the cast throws otherwise. A null response maps ticket, scenario
 * and task ids to 0. Either way, the upload statistic is updated and the runner's callback is told
 * the save finished, with the runner's context and those ids.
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
    public class FinishTestCallback : IWebSiteCallback
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private GuiRunner guiRunner;

        public FinishTestCallback(GuiRunner runner)
        {
            this.guiRunner = runner;
        }
    
        public void onServerResponseReady(AppBaseResponse playerResp)
        {
            UploadRecordingResponse resp = (UploadRecordingResponse)playerResp;
            // Zero stands for every id when no response arrived.
            int ticketId = (resp != null) ? resp.ticketId : 0;
            int scenarioId = (resp != null) ? resp.scenarioId : 0;
            int taskId = (resp != null) ? resp.taskId : 0;
            if (resp != null)
            {
                logger.Info("test execution details: ticketId = " + resp.ticketId + ", testScenarioId = " + resp.scenarioId);
            }
            guiRunner.StatisticsMgr.Stats.RecorderPerformanceStatistics.updateScenarioUploaded();
            guiRunner.GuiRunnerCallback.OnSaveFinished(this.guiRunner.Context, ticketId, scenarioId, taskId);
        }
    }
}
