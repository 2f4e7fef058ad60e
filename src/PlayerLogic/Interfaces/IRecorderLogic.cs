/*
 * Contract for a recorder controller. It groups accessors for Oracle recording data, the recording
 * stage and synchronization settings. It also covers the start, stop, save, cancel and terminate
 * lifecycle, pause and resume per recorder engine, and spy event handling.
 */
using System;
using System.Collections.Generic;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using Cyvovel.UniversalDocumenter;
using TelraVan.Recorder;
using TelraVan.WebRecorder.Model;

namespace PlayerLogic.Interfaces
{
    public interface IRecorderLogic
    {
        void SetOracleRecordingData(DownloadOracleRecordingDataResponse OracleRecordingData);
        DownloadOracleRecordingDataResponse GetOracleRecordingData();
        List<WebApplicationDetails> GetOracleAppplicationDetails();

        RecordingStage GetRecordingStage();
        void SetRecordingStage(RecordingStage recordingStage);
        string GetSynchronizedObjectName();
        void SetRequestedTxns(List<Txn> list);
        UniversalRecorderSettings GetUniversalRecorderSettings();
        SynchronizationParams GetSynchronizationParams();
        void SetSynchronizationParams(SynchronizationParams synchronizationParams);

        StartRecordingStatus StartRecord(List<RecordingData> recordingDataList);
        void StopRecord();
        /// <summary>
        /// SaveRecord takes the test result, comment and actual result as text plus an optional
        /// signature date, and returns an int array.
        /// </summary>
        int[] SaveRecord(string testResult, string textComment, string textActualResult, DateTime? signatureDate);
        UploadMultiRecordingRequest CreateUploadRecordingRequest(bool isAppend, string testResult, string txtComment, string actualResult);
        bool IsRecordingValid();
        void ShowSaveDiscardEndRecordingDialog();
        void CancelRecord();
        void Terminate();
        void AddManualInstruction(string text, GuiCommentContext context);
        string GetVersion();
        void CreateDefect();

        /// <summary>
        /// Pause and resume calls come in pairs per recorder kind, UD, web and SAP; web pausing has
        /// its own variant named for a recording already in progress.
        /// </summary>
        void StartSeamlessRecorder();
        void ResumeUDRecording(bool isRecordWeb);
        void PauseUDRecording();
        void ResumeWebRecording();
        void PauseWebRecordingFromRecordingInProgress();
        void ResumeSapRecording();
        void PauseSapRecording();
        void WebRecorderDisplaySettingsZoomMessage();
        void HandleSapSessionClosed(String errorDialogMsg, String errorDialogCaption);
        void DisplayInvalidRecordMessageAndShutDown();
        void StartRecordFromPlayer(List<RecordingSystemType> recordingTypes);

        /// <summary>
        /// This method was added for having the ability to handle both tando brief and antidotum 
        /// basic recordings- one in the player and one in the recorder.
        /// This is relevant only for backward-compatibility and should be removed eventually.
        /// </summary>
        /// <param name="recordingDataList"></param>
        void InitRecorderEngines(List<TelraVan.Recorder.RecordingData> recordingDataList);

        bool IsWebRecorderRecorded();

        void StopWebRecorder();
        void SetWebDriverTabId(String tabId);
        string GetWebDriverTabId();
        bool HandleSpy();
        void SendSpyRawEventToQueue(SpyRawEvent spyRawEvent);
        void StopSpy();
        /// <summary>
        /// The only member here with a lower-case name; since C# matches interface members by exact
        /// name, implementations must use that same casing.
        /// </summary>
        ChromeExtensionStatus validateChromeExtensionStatus();
    }
}
