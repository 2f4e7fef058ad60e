/*
 * Reply named by UploadMultiRecordingRequest and FinishPlaybackRequest, giving ticket, scenario,
 * task and test run ids plus a nextUid string.
 */
using System;
using WeltaRa.PlayerData;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class UploadRecordingResponse : PlayerBaseResponse
    {
        public int ticketId { get; set; }
        public int scenarioId { get; set; }
        public int taskId { get; set; }
        public int testRunId { get; set; }
        public string nextUid { get; set; }
    }
}
