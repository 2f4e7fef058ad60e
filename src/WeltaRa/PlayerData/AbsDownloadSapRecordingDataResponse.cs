/*
 * Adds SAP-specific fields to the recording-download response: a minimal ABAP recorder version,
 * recorder flags, a requirement id, and a list of SapRecorderOption entries. It also carries
 * CrowdSapMessageData items, each identifying a message by transaction, program, screen, message
 * id and number, with an object type, result format and heuristic type code.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class CrowdSapMessageData
    {
        public int id;
        public string activityTxn;
        public string activityProg;
        public string activityScreen;
        public string msgId;
        public string msgNumber;
        public string objectType;
        public string actualResultFormat;
        public int heuristicType;
    }

    [Serializable]
    public abstract class AbsDownloadSapRecordingDataResponse : AbsDownloadRecordingBaseResponse
    {
        public string abapRecorderMinimalVersion;
        public bool guiRecorderEnabled;
        public bool saveRecordingParameters;
        [XmlArray("crowdSapMessagesDataList")]
        [XmlArrayItem("crowdSapMessageData")]
        public List<CrowdSapMessageData> crowdSapMessagesDataList;
        public int requirementId;
        /// <summary>
        /// Starts as an empty list, unlike the other lists in this hierarchy; its items are read
        /// from sapRecorderOption elements inside sapRecorderOptions.
        /// </summary>
        [XmlArray("sapRecorderOptions")]
        [XmlArrayItem("sapRecorderOption")]
        public List<SapRecorderOption> SapRecorderOptions = new List<SapRecorderOption>();
    }
}
