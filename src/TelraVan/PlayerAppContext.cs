/*
 * Keeps one process-wide set of player settings and run state that any part of the program can
 * reach through GetInstance. The instance is created lazily with double-checked locking on a
 * private lock object. ClearInstance drops it, so the next GetInstance builds a fresh one with the
 * constructor defaults. Almost every member is a plain auto-property that callers read and write
 * directly, with no locking. Only IsWebDocumenterEnabledForOracle does more: each assignment
 * raises a change event.
 */
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.Recorder;
using System;
using System.Collections.Generic;

namespace TelraVan
{
    /// <summary>
    /// Holding all the player context in one place.
    /// </summary>
    public class PlayerAppContext
    {
        /// <summary>
        /// raised by teh event IsWebDocumenterEnabledForOracle when the value gets changed.
        /// </summary>
        public event EventHandler<WebDocumenterEnabledForOracleChangedEventArgs> IsWebDocumenterEnabledForOracleChanged;


        /// <summary>
        /// Private, so a context can only be obtained through GetInstance. Properties not set here
        /// start at their type defaults: false, 0, or null. For example, PausedUserParams and
        /// SapUserParametersDic stay null until a caller assigns them.
        /// </summary>
        private PlayerAppContext()
        {
            this.LaunchMode = LaunchMode.Recording;
            this.LaunchBy = LaunchBy.Other;
            this.IsAutomaticallyFillValues = true;
            this.ResumeData = new ResumePlayData();
        }

        public static PlayerAppContext GetInstance()
        {
            // The unlocked check avoids taking the lock once an instance exists. The second check
            // inside the lock stops two threads that both saw null from each creating an instance.
            if (instance == null)
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new PlayerAppContext();
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// Callers that already hold the old instance keep using it, including its settings and
        /// event subscribers. Only later GetInstance calls see the new object.
        /// </summary>
        public static void ClearInstance()
        {
            lock (SyncRoot)
            {
                instance = null;
            }
        }

        public LaunchMode LaunchMode { get; set; }

        public LaunchBy LaunchBy { get; set; }

        public bool IsSeamless { get; set; }

        public Boolean IsAutomaticallyFillValues { get; set; }

        public bool IsManualMode { get; set; }

        public bool IsTransactionRunMode { get; set; }

        public bool IsAutoIgnoreExpectedInstructions { get; set; }

        public bool IsResumeMode { get; set; }

        public Int32 ProjectId { get; set; }

        public WeltaRa.PlayerData.Test Test { get; set; }

        public List<PlayableScriptUserParameter> PausedUserParams { get; set; }

        public Dictionary<String, List<PlaybackSapUserParameterModel>> SapUserParametersDic { get; set; }

        public ResumePlayData ResumeData { get; set; }

        public bool IsPauseMode { get; set; }

        public bool IsCollaborativeTestingEnabled { get; set; }

        public bool IsUniversalRecorderEnabled { get; set; }

        public bool IsWebDocumenterEnabled { get; set; }

        public bool IsOracleJavaUtbEnabled { get; set; }

        public bool IsWebPlayerEnabled { get; set; }

        public bool IsRecoveryFilesExist { get; set; }

        public bool IsExitTransactionBeforeRecordingEnd { get; set; }

        public IModelSpecificRecording ModelSpecificRecording { get; set; }

        public ISystemSpecificRecording SystemSpecificRecording { get; set; }

        public String PlayerUid { get; set; }

        public String SapEnviorementDetails { get; set; }

        public int QcExternalApplicationRunId { get; set; }

        public UserFormatsData CurrentUserFormats { get; set; }

        private bool _isWebDocumentorEnabledForOracle;
        /// <summary>
        /// Handlers subscribed to this instance are lost after ClearInstance, because the event
        /// belongs to the old object.
        /// </summary>
        public bool IsWebDocumenterEnabledForOracle
        {
            get
            {
                return this._isWebDocumentorEnabledForOracle;
            }
            set
            {
                // The field is stored before the event is raised, so handlers that read the
                // property see the new value.
                this._isWebDocumentorEnabledForOracle = value;
                // The event is raised on every assignment, even when the value does not change;
                // with no subscribers nothing is called.
                if (this.IsWebDocumenterEnabledForOracleChanged!=null)
                {
                    this.IsWebDocumenterEnabledForOracleChanged(this, new WebDocumenterEnabledForOracleChangedEventArgs(value));
                }
                
            }
        }

        public Guid PlayerInstanceGuid { get; set; }

        public bool IsRecorderTroubleshootMode { get; set; }
        public bool tamperedJavaCheck { get; set; }
        public IJavaCheck javaCheckManager { get; set; }

        public int InstructionDelayMilliseconds { get; set; }

        public int StepDelayMilliseconds { get; set; }

        public int stepIdToBreak { get; set; }
        public bool passwordPlayback { get; set; }

        public WebRecordingMessagesHandler WebRecordingMessagesHandler{get;set;}

        private static readonly object SyncRoot = new object();

        private static PlayerAppContext instance;
    }
}
