/*
 * Defines the XML-serializable payload shared by the recording-download responses. At its centre
 * is an abstract response extending InitInformationResponse, with scenario, task, project and
 * test-management fields, feature flags, and three item types it carries in lists. TestData,
 * TmTestStepData and TmAttachmentData are plain property bags that XmlSerializer fills.
 * TmAttachmentData keeps its timestamps and link kind as raw numbers and converts them on every
 * read through get-only properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class TestData
    {
        public string dataObject { get; set; }
        public string value { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int orderIndex { get; set; }
    }

    [Serializable]
    public class TmTestStepData
    {
        public int orderIndex { get; set; }
        public string description { get; set; }
        public string actualResults { get; set; }
        public int lastExecutionId { get; set; }
        public string testerFullName { get; set; }
        public DateTime lastTestDate { get; set; }
    }

    [Serializable]
    public class TmAttachmentData
    {
        public int order { get; set; }
        public string createdBy { get; set; }
        public long createdAt { get; set; }
        public int linkType { get; set; }
        public string editedBy { get; set; }
        public long editedAt { get; set; }
        public string link { get; set; }
        public string linkText { get; set; }
        public string description { get; set; }
        public string guid { get; set; }
        public int projectId { get; set; }

        /// <summary>
        /// Get-only, so XmlSerializer skips it and only the raw createdAt long travels in the XML.
        /// The conversion through DateUtils.GetDotNetDateTime runs on every read, and EditedAt
        /// below works the same way.
        /// </summary>
        public DateTime CreatedAt
        {
            get
            {
                return Utils.DateUtils.GetDotNetDateTime(createdAt);
            }
        }

        public DateTime EditedAt
        {
            get
            {
                return Utils.DateUtils.GetDotNetDateTime(editedAt);
            }
        }

        /// <summary>
        /// Casts the raw int without checking it: 0 gives FILE_ATTACHMENT_LINK_TYPE and 1 gives
        /// URL_LINK_LINK_TYPE. Any other number yields an enum value with no named member rather
        /// than an exception.
        /// </summary>
        public LinkType LinkTypeValue
        {
            get
            {
                return (LinkType)linkType;
            }
        }

        /// <summary>
        /// Member order sets the numeric values that the linkType cast relies on, so reordering or
        /// inserting members changes how received data is read.
        /// </summary>
        public enum LinkType
        {
            FILE_ATTACHMENT_LINK_TYPE,
            URL_LINK_LINK_TYPE
        }
    }

    /// <summary>
    /// Abstract base for the recording-download responses; derived types such as
    /// AbsDownloadSapRecordingDataResponse add system-specific fields on top of these.
    /// </summary>
    [Serializable]
    public abstract class AbsDownloadRecordingBaseResponse : InitInformationResponse
    {
        public string scenarioName;
        public string scenarioDesc;
        public int scenarioId;
        public bool screenshotUploadEnabled;
        public int taskId;
        public bool collaborativeTestingEnabled;
        public int projectId;

        public int technicalTmTestId;
        public int tmTestId;
        public int tmStepId;
        public string tmCycleName;
        /// <summary>
        /// Nullable, unlike the other tm ids, so an absent cycle id stays distinguishable from 0.
        /// </summary>
        public int? tmCycleId;
        public string tmTestName;
        public string tmTestDescription;
        public string tmStepDescription;
        public string tmStepExpectedResults;
        public string tmStepGuidelines;
        public string tmStepTransaction;
        public string currentUserName;
        public int tmStepOrderIndex;
        public bool unifyManualStep;

        /// <summary>
        /// The XML element name differs from the field name. Renaming the field is harmless, but
        /// changing ElementName changes which element is read.
        /// </summary>
        [XmlElement(ElementName = "webDocumenterActivationFlag")]
        public bool webDocumenterEnabled;
        public bool oracleJavaUtbEnabled;

        /// <summary>
        /// Read from webPlayerActivationFlag rather than from an element named after the field.
        /// </summary>
        [XmlElement(ElementName = "webPlayerActivationFlag")]
        public bool webPlayerEnabled;

        public bool webDocumenterOnForOracle;
        public bool universalRecorderEnabled;
        public bool qcProject;
        public bool dynamicScriptSapUserParameters;
        public bool exitTransactionBeforeRecordingEnd;
        public bool testerOnlySignAndRegulated;
        public bool externalUser;

        /// <summary>
        /// Also mapped to an element whose name differs from the field, which itself begins with a
        /// capital letter.
        /// </summary>
        [XmlElement(ElementName = "webHtmlByteSizeLimit")]
        public int WebHtmlByteSizeLimit;

        /// <summary>
        /// Items are read from testData elements nested inside a testDataList wrapper. The list has
        /// no initializer, so it is null on a freshly constructed object.
        /// </summary>
        [XmlArray("testDataList")]
        [XmlArrayItem("testData")]
        public List<TestData> testDataList;
        public string inputData;

        [XmlArray("tmTestStepDataList")]
        [XmlArrayItem("tmTestStepData")]
        public List<TmTestStepData> tmTestStepDataList;

        [XmlArray("tmAttachmentDataList")]
        [XmlArrayItem("tmAttachmentData")]
        public List<TmAttachmentData> tmAttachmentDataList;

        public bool scripted;
    }
}
