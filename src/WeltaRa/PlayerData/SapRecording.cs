/*
 * Model types for a recording session. SapRecording and OracleRecording are system-specific parts,
 * each exposing its concrete messages handler through a RecordingMessagesHandler property typed as
 * IRecordingMessagesHandler. IModelSpecificRecording is an abstract base for
 * CyvovelLegacyRecording and CyvovelTMRecording, which supply a name and description through
 * GetName and GetDescription. SynchronizationParams and SystemAndLastSynchDate hold per-system
 * last synchronization dates as strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// One recorder option with an id, name, enabled flag and free-form data string; lists of these
    /// arrive on AbsDownloadSapRecordingDataResponse.SapRecorderOptions.
    /// </summary>
    public class SapRecorderOption
    {
        public int id;
        public string name;
        public bool enabled;
        public string data;
    }

    public class SapRecording : ISystemSpecificRecording
    {
        public string AbapRecorderMinimalVersion;
        public bool GuiRecorderEnabled;
        public bool ScreenshotUploadEnabled;
        public bool SaveRecordingParameters;
        public List<SapRecorderOption> SapRecorderOptions;
        public SapRecordingMessagesHandler SapRecordingMessagesHandler { get; set; }

        /// <summary>
        /// Returns the same object as SapRecordingMessagesHandler, typed as the interface, so it is
        /// null until that property is set.
        /// </summary>
        public IRecordingMessagesHandler RecordingMessagesHandler
        {
            get { return SapRecordingMessagesHandler; }
        }
    }

    public class OracleRecording : ISystemSpecificRecording
    {
        public List<WebSite.WebApplicationDetails> OracleApplicationDetails { get; set; }
        public OracleRecordingMessagesHandler OracleRecordingMessagesHandler { get; set; }
        public IRecordingMessagesHandler RecordingMessagesHandler
        {
            get { return OracleRecordingMessagesHandler; }
        }
    }

    /// <summary>
    /// isAppending can only be set by the constructor, so whether a recording appends is fixed for
    /// the object's life. AppendingScenarioId is independent and can be set at any time.
    /// </summary>
    public abstract class IModelSpecificRecording
    {
        protected string name;
        protected string description;
        protected bool isAppending;
        public abstract string GetName();
        public abstract string GetDescription();
        public IModelSpecificRecording(bool isAppending)
        {
            this.isAppending = isAppending;
        }

        public bool IsAppending()
        {
            return isAppending;
        }

        public int AppendingScenarioId { get; set; }
        /// <summary>
        /// Abstract, so each subclass must declare the property; both subclasses here do so as a
        /// plain auto-property.
        /// </summary>
        public abstract bool IsDynamicScriptSapUserParameters { get; set; }
    }

    public class CyvovelLegacyRecording : IModelSpecificRecording
    {
        public string ScenarioName { get; set; }
        public string ScenarioDesc { get; set; }
        public bool unifyManualStep { get; set; }
        public CyvovelLegacyRecording(bool isAppending) : base(isAppending)
        {}

        public override bool IsDynamicScriptSapUserParameters { get; set; }

        /// <summary>
        /// Returns ScenarioName as set, or null if it was never assigned.
        /// </summary>
        public override string GetName()
        {
            return ScenarioName;
        }

        public override string GetDescription()
        {
            return ScenarioDesc;
        }
    }

    public class CyvovelTMRecording : IModelSpecificRecording
    {
        public int TechnicalTmTestId { get; set; }
        public int TmTestId { get; set; }
        public int TmStepId { get; set; }
        public string TmCycleName { get; set; }
        public int? TmCycleId { get; set; }
        public string TmTestName { get; set; }
        public string TmTestDescription { get; set; }
        public string TmStepDescription { get; set; }
        public string TmStepExpectedResults { get; set; }
        public string TmStepGuidelines { get; set; }
        public string TmStepTransaction { get; set; }
        public string CurrentUserName { get; set; }
        public int TmStepOrderIndex { get; set; }
        public List<TestData> TestDataList { get; set; }
        public string TmStepInputData { get; set; }
        public List<TmTestStepData> PreviousTmTestStepDataList { get; set; }
        public List<TmAttachmentData> TmAttachmentDataList { get; set; }
        public bool IsScripted { get; set; }
        public bool unifyManualStep { get; set; }
        public bool IsQcProject { get; set; }
        public bool TesterOnlySignAndRegulated { get; set; }
        public bool ExternalUser { get; set; }

        public CyvovelTMRecording(bool isAppending) : base(isAppending)
		{}

        public override string GetName()
        {
            return TmTestName;
        }

        /// <summary>
        /// Numbers the step when an order index is set: TmStepOrderIndex 3 with TmStepDescription
        /// "Post" gives "3. Post". At 0 or below it falls back to the test description. A null step
        /// description still yields "3. ", because concatenation treats null as empty.
        /// </summary>
        public override string GetDescription()
        {
            if(TmStepOrderIndex > 0){
                return TmStepOrderIndex + ". " + TmStepDescription;
            }
            return TmTestDescription;
        }

        public override bool IsDynamicScriptSapUserParameters { get; set; }
    }

    public class SystemAndLastSynchDate
    {
        public string System { get; set; }
        public string LastSynchDate { get; set; }
    }

    public class SynchronizationParams
    {
        public string LastSynchDate { get; set; }

        /// <summary>
        /// Defaults to true, so a new SynchronizationParams counts as an import unless IsImport is
        /// cleared.
        /// </summary>
        private bool isImport = true;
        public bool IsImport
        {
            get { return isImport; }
            set { isImport = value; }
        }
       /// <summary>
       /// Null until assigned, since it has no initializer.
       /// </summary>
       public List<SystemAndLastSynchDate> systemsAndLastSynchDates { get; set; }
    }
}
