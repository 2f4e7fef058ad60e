/*
 * Items sent inside an upload. RecordingDataEntry holds one recording's system type, trace and GUI
 * record XML as strings, session details, and the SAP messages added as actual results.
 * RecordingSapMessage identifies each such message by transaction, program, screen, message id,
 * number and text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class RecordingSapMessage
    {
        public string activityTxn;
        public string activityProg;
        public string activityScreen;
        public string msgId;
        public string msgNumber;
        public string msgText;
    }

    [Serializable]
    public class RecordingDataEntry
    {
        public RecordingSystemType recSysType;
        public String traceXml;
        public string guiRecordXml;
        public bool workProcessChanged;
        public string sessionStatus;
        public string env;
        /// <summary>
        /// Serialized as addedActualResultsSapMessage elements inside a wrapper of the plural name.
        /// </summary>
        [XmlArray("addedActualResultsSapMessageList")]
        [XmlArrayItem("addedActualResultsSapMessage")]
        public List<RecordingSapMessage> addedActualResultsSapMessageList;
    }
}
