/*
 * Declares the SAP GUI recording contract. Three settable flags govern screenshots and whether
 * recording parameters are saved. Read-only properties expose the recorder, log and formats file
 * paths and the trace parameters directory. Recording starts through ISapListener-taking calls or
 * through RunRecordingStart, which returns a RecordingStartResult. It ends through
 * RunRecordingEnd, which can clear the recording parameters.
 */
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;

namespace TelraVan.Interfaces.Recorder
{
    public interface ISapGuiRecorderManager
    {
        bool IsCaptureScreenshots { get; set; }

        bool EnableScreenshot { get; set; }

        bool SaveRecordingParameters { get; set; }

        string RecorderFilePath { get; }

        string AbapRecorderLogFilePath { get; }

        string RecorderFormatsFilePath { get; }

        string TraceParamsDirectory { get; }

        void SatrtRecordingForPlayer(ISapListener sapListener);

        void StartRecording(ISapListener sapListener);

        bool StartAndValidateRecording();

        RecordingStartResult RunRecordingStart();

        bool RunRecordingEnd(bool clearRecordingParams);

        void DeleteParametersFiles();

        /// <summary>
        /// This method takes a screenshot id and returns a string, while CaptureFromStartRequest
        /// and CaptureFromEndRequest return nothing.
        /// </summary>
        string CaptureFromDefect(string screenshotId);

        void CaptureFromStartRequest();

        void CaptureFromEndRequest();

        void OnSapMessageReceivedRecaptureScreenshot(SapMessage message);

        string GetCurrentRecordedScreenDesc();

        string GetTransaction();

        /// <summary>
        /// This method takes a launch mode and synchronization parameters and returns a bool.
        /// </summary>
        bool SynchronizeSAPData(LaunchMode launchMode, SynchronizationParams synchParams);

        void UpdateEnteredTxnFlag();

        bool isEnteredTransaction();

        /// <summary>
        /// Pefroms clean shutdown required before restart recording.
        /// </summary>
        /// <param name="sapListener"></param>
        void ShutdownRecorder(ISapListener sapListener);
    }
}
