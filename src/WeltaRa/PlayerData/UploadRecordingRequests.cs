/*
 * Upload requests that send a finished recording, logs or statistics. UploadRecordingBaseRequest
 * holds scenario, timing, result and folder fields, and UploadMultiRecordingRequest adds the
 * recording entries and pause and resume timestamps. FinishPlaybackRequest builds on both, so it
 * carries every field of the chain. The recording requests read an UploadRecordingResponse; the
 * log and statistics requests read a PlayerEmptyResponse.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public abstract class UploadRecordingBaseRequest : PlayerUploadBaseRequest
    {
        public string scenarioName;
        public string scenarioDesc;
        public string startTime;
        public string endTime;
        public string testResult;
        public string comment;
        public DateTime? signatureDate;
        public string actualResult;
        public string qcUserName;
        public string qcFolderId;
        public int pausedStepIndex;
        public string qcInstantTestFolderId;
        public int externalApplicationRunId;
        public override bool IsUploadRequest { get { return true; } }
    }

    /// <summary>
    /// Inherits the recording entry list and timestamps and adds playback fields such as
    /// correlation values, paused state, a data set id and json.
    /// </summary>
    [Serializable]
    public class FinishPlaybackRequest : UploadMultiRecordingRequest
    {
        [Obsolete("Html is the old way of sending this data, we should send json instead")]
        public string html;

        public bool createScenario;
        public string correlationValues;
        public string pausedParamsXml;
        public string pausedInstructionUid;
        public int dataSetId;
        public string json;

        public override Type ResponseType
        {
            get { return typeof(UploadRecordingResponse); }
        }
    }

    [Serializable]
    public class UploadMultiRecordingRequest : UploadRecordingBaseRequest
    {
        [XmlArray("recordingDataEntryList")]
        [XmlArrayItem("recordingDataEntry")]
        public List<RecordingDataEntry> recordingDataList;
        public bool append;
        public string screenshotGroupId;
        public int stepIdToBreak;
        public bool troubleshootingMode;
        /// <summary>
        /// Pause and resume times are kept as raw long values in two separate lists, each with its
        /// own wrapper and item element names.
        /// </summary>
        [XmlArray("pauseTimestampsEntryList")]
        [XmlArrayItem("pauseTimestampEntry")]
        public List<long> pauseTimestampsList;
        [XmlArray("resumeTimestampsEntryList")]
        [XmlArrayItem("resumeTimestampEntry")]
        public List<long> resumeTimestampsList;

        public override Type ResponseType
        {
            get { return typeof(UploadRecordingResponse); }
        }
    }

    [Serializable]
    public class UploadLogRequest : PlayerUploadBaseRequest
    {
        public bool skipUpdateTerminated;
        public string logBase64;
        public string recorderLogBase64;
        public string playerLogicLogBase64;
        public string recorderDataBase64;
        public string javaLogBase64;
        /// <summary>
        /// Each entry is a base64 string, serialized as a paramFileData element inside
        /// paramFilesList.
        /// </summary>
        [XmlArray("paramFilesList")]
        [XmlArrayItem("paramFileData")]
        public List<string> paramFilesDataBase64;

        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }

    [Serializable]
    public class UploadStatisticsRequest : PlayerUploadBaseRequest
    {
        public string statsXml;

        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }
}
