using WeltaRa.PlayerData;
using TelraVan.Player.ScriptRunResult;
using System;

namespace TelraVan.Interfaces.Recorder
{
    /// <summary>
    /// Coordinates the recording engines and finishes test runs.
    /// </summary>
    public interface IRecorderMgr
    {
        /// <summary>
        /// Handler for manual steps, shared by the defect helper methods below.
        /// </summary>
        IManualRecorderHandler ManualActionsHandler { get; set; }

        /// <summary>
        /// Finish the test
        /// </summary>
        /// <param name="scriptRunResult">The script run result</param>
        void FinishTestAsync(ScriptRunResult scriptRunResult);

        /// <summary>
        /// Finish the test
        /// </summary>
        /// <param name="finishPlaybackRequest">The request</param>
        /// <returns>Finish playback response</returns>
        int[] FinishTestSync(FinishPlaybackRequest finishPlaybackRequest);

        /// <summary>
        /// Builds the request passed to FinishTestSync from a run result.
        /// </summary>
        FinishPlaybackRequest CreateFinishPlaybackRequest(ScriptRunResult scriptRunResult);

        void StopRecording(bool keepRecord);

        /// <summary>
        /// Builds the user-facing message for a failed finish and returns a help link through
        /// linkToHelp.
        /// </summary>
        string GetErrorMessage(int ticketId, bool networkIssue, bool isOldSite, out string linkToHelp);

        void StartRecording();
        /// <summary>
        /// Each engine has its own check: IsSapRecorderEngineInitialized for SAP and
        /// IsWebDocumenterInitialized for web.
        /// </summary>
        bool IsHavingRecorderEngine();
        /// <summary>
        /// These three methods pass through to the manual actions handler.
        /// </summary>
        string CaptureFromDefectManualHandler();
        void AddDefectForManualHandler(WeltaRa.Data.Enums.GuiCommentContext context, string eventType,
            System.Collections.Generic.Dictionary<string, string> parameters, long timestamp, string debugTimestamp);
        /// <summary>
        /// Returns the defect description that the manual handler collects.
        /// </summary>
        string GetDefectDescriptionFromManualhandler();

        //SAP+WEB
        /// <summary>
        /// Determines whether this instance is having recorder engine.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is having recorder engine; otherwise, <c>false</c>.
        /// </returns>
        bool IsSapRecorderEngineInitialized();

        /// <summary>
        /// Initializeds the recorder engine.
        /// </summary>
        void InitializedSapRecorderEngine();

        /// <summary>
        /// Should follow InitializedSapRecorderEngine so that the engine exists before recording
        /// starts.
        /// </summary>
        void StartRecordingSap();

        /// <summary>
        /// Determines whether this instance is having recorder engine.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is having recorder engine; otherwise, <c>false</c>.
        /// </returns>
        bool IsWebDocumenterInitialized();

        /// <summary>
        /// Initializeds the recorder engine.
        /// </summary>
        void InitializedWebRecorderEngine();

        /// <summary>
        /// Starts the web recording the first time and resumes it after a pause.
        /// </summary>
        void StartOrResumeWebRecording();

        void PauseWebRecording();

        /// <summary>
        /// Lets callers check state before calling PauseWebRecording.
        /// </summary>
        bool IsRecordingWeb();

        /// <summary>
        /// Returns a date when the password is accepted and null otherwise.
        /// </summary>
        DateTime? ValidateSignature(string password);
    }
}
