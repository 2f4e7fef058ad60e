/*
 * Declares the web recorder contract. InitAndStartQueues hands the recorder its queues for
 * recorded actions, temporary messages and browser-closed signals, together with a date format and
 * an AI fallback flag. ReleaseQueues gives them up, and IsQueueInitialized reports their state.
 * Raw events or actions enter through PassEventOrActionToQueue.
 */
using System.Collections.ObjectModel;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;
using TelraVan.Utils;
using TelraVan.WebRecorder;
using WebRecorderUtils;
using TelraVan.Recorder;

namespace TelraVan.Interfaces
{
    public partial interface IWebRecorder
    {
        void InitAndStartQueues(WebEntityQueue<RecordedAction> actionQueue, WebEntityQueue<string> tempMessageQueue, WebEntityQueue<bool> browserClosed,
            string dateFormat, bool useAiAsRecordingFallback);

        void ReleaseQueues();
        /// <summary>
        /// Updates the web documenter status.
        /// </summary>
        /// <param name="documenterStatus">The documenter status.</param>
        void UpdateWebDocumenterStatus(WebDocumenterStatus documenterStatus);
        void Stop(bool keepRecord);

        /// <summary>
        /// Determines whether this instance is recording.
        /// </summary>
        bool IsRecording { get; set; }
        WebEntityQueue<bool> BrowserClosed { get; set; }

        ObservableCollection<PlayableScriptWebInstruction> CaptureElement { get; set; }

        void PassEventOrActionToQueue(IActionOrRawEvent webRawEvent);

        bool IsQueueInitialized { get; }
        
        /// <summary>
        /// Changes the same two settings that InitAndStartQueues takes, without supplying new
        /// queues.
        /// </summary>
        void UpdateRecordingSettings(string dateFormat, bool useAiAsRecordingFallback);
    }
}
