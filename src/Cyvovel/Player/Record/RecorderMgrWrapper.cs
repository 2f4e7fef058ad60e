/*
 * Exposes the process-wide RecorderMgr singleton through the IRecorderMgr interface, so callers
 * can depend on the interface instead of the static getInstance call. Members fetch the instance
 * on each call and forward to it, holding no state of their own. Recording control, test
 * finishing, signature validation, manual defect capture, and the SAP and web recorder engine
 * lifecycles all pass straight through to the manager.
 */
using System;
using System.Collections.Generic;
using System.Security;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using TelraVan;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player.ScriptRunResult;

namespace Cyvovel.Player.Record
{
    public class RecorderMgrWrapper : IRecorderMgr
    {
        /// <summary>
        /// Reads the handler from the manager on every get, so it reflects whatever handler the
        /// manager holds at that moment; assignments through this property have no effect.
        /// </summary>
        public IManualRecorderHandler ManualActionsHandler
        {
            get { return RecorderMgr.getInstance().ManualActionsHandler; }
            set { }
        }

        public void StopRecording(bool keepRecord)
        {
            RecorderMgr.getInstance().StopRecording(keepRecord);
        }

        /// <summary>
        /// The help link comes back through the out parameter alongside the returned message text,
        /// and both come from the manager unchanged.
        /// </summary>
        public string GetErrorMessage(int ticketId, bool networkIssue, bool isOldSite, out string linkToHelp)
        {
            return RecorderMgr.getInstance().GetErrorMessage(ticketId, networkIssue, isOldSite, out linkToHelp);
        }


        [SecurityCritical]
        public void StartRecording()
        {
            RecorderMgr.getInstance().StartRecording();
        }

        [SecurityCritical]
        public void FinishTestAsync(ScriptRunResult scriptRunResult)
        {
            RecorderMgr.getInstance().finishTestAsync(scriptRunResult);
        }

        /// <summary>
        /// Building the request is a separate step from FinishTestSync, which takes a
        /// FinishPlaybackRequest, so a caller can create the request from a run result and then
        /// submit it synchronously to get the manager's int array back.
        /// </summary>
        [SecurityCritical]
        public FinishPlaybackRequest CreateFinishPlaybackRequest(ScriptRunResult scriptRunResult)
        {
            return RecorderMgr.getInstance().createFinishPlaybackRequest(scriptRunResult);
        }

        [SecurityCritical]
        public int[] FinishTestSync(FinishPlaybackRequest finishPlaybackRequest)
        {
            return RecorderMgr.getInstance().finishTestSync(finishPlaybackRequest);
        }

        /// <summary>
        /// Passes the manager's nullable date back unchanged, adding no checks of its own.
        /// </summary>
        public DateTime? ValidateSignature(string password)
        {
            return RecorderMgr.getInstance().ValidateSignature(password);
        }

        /// <summary>
        /// Only reports whether the manager currently holds a MultiRecorderEngine; it does not
        /// create one.
        /// </summary>
        public bool IsHavingRecorderEngine()
        {
            return RecorderMgr.getInstance().MultiRecorderEngine != null;
        }

        /// <summary>
        /// Unlike GetDefectDescriptionFromManualhandler, this method and AddDefectForManualHandler
        /// dereference ManualActionsHandler with no null check, so the manager must already hold a
        /// handler when they are called.
        /// </summary>
        public String CaptureFromDefectManualHandler()
        {
            return RecorderMgr.getInstance().ManualActionsHandler.CaptureFromDefect();
        }

        public void AddDefectForManualHandler(GuiCommentContext context, String eventType, Dictionary<string, string> parameters, long timestamp, string debugTimestamp)
        {
            RecorderMgr.getInstance().ManualActionsHandler.AddDefect(context, eventType, parameters, timestamp, debugTimestamp);
        }

        /// <summary>
        /// Returns an empty string when the manager has no manual handler, rather than calling into
        /// it.
        /// </summary>
        public String GetDefectDescriptionFromManualhandler()
        {
            if (RecorderMgr.getInstance().ManualActionsHandler == null)
            {
                return "";
            }
            return RecorderMgr.getInstance().ManualActionsHandler.GetDefectDescription();
        }

        public bool IsSapRecorderEngineInitialized()
        {
            return RecorderMgr.getInstance().IsSapRecorderInitialized;
        }

        public void InitializedSapRecorderEngine()
        {
            RecorderMgr.getInstance().InitializedSapRecorderEngine();
        }

        public void StartRecordingSap()
        {
            RecorderMgr.getInstance().StartRecordingSap();
        }

        public bool IsWebDocumenterInitialized()
        {
            return RecorderMgr.getInstance().IsWebDocumenterInitialized();
        }

        /// <summary>
        /// Despite the web-recorder name, this forwards to the manager's web documenter
        /// initializer.
        /// </summary>
        public void InitializedWebRecorderEngine()
        {
            RecorderMgr.getInstance().InitializedWebDocumenterEngine();
        }

        /// <summary>
        /// Starting and resuming both go through the manager's ResumeWebRecording.
        /// </summary>
        public void StartOrResumeWebRecording()
        {
            RecorderMgr.getInstance().ResumeWebRecording();
        }

        public void PauseWebRecording()
        {
            RecorderMgr.getInstance().PauseWebRecording();
        }

        public bool IsRecordingWeb()
        {
            return RecorderMgr.getInstance().IsRecordingWeb();
        }
    }
}
