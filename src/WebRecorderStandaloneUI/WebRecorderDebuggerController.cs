using System;
using System.Collections.Generic;
using Cyvovel.Model;
using HtmlAgilityPack;
using NLog;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WebRecorder.Rules;
using WebRecorder.Utils;

namespace WebRecorderStandaloneUI
{
    /// <summary>
    /// Feeds the web recorder debugger form: every action the web recorder puts into a step
    /// (its action-in-step queue) becomes a grid row with the step number, the step closing
    /// reason, a link to the action's screenshot, a link to a folder with the page's HTML and the
    /// rule used. Row data is kept by grid row index; the form's own "Starting" and "Stop
    /// Listening" rows get empty entries so the indexes stay aligned.
    /// </summary>
    public class WebRecorderDebuggerController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly List<Triple<WebAction, int, string>> rowsActions = new List<Triple<WebAction, int, string>>();
        private readonly List<string> rowsHtmlFolders = new List<string>();
        private bool isRecorderStartedHere;

        /// <summary>
        /// Raised with the cells of a new grid row: step number, new step reason, event link text,
        /// HTML directory link text and rule id.
        /// </summary>
        public event Action<object[]> HandleNewRow;

        public global::WebRecorder.WebRecorder WebRecorder { get; set; }

        /// <summary>
        /// In auto-start mode the form starts the controller itself and hides Start and Stop.
        /// </summary>
        public virtual bool IsAutoStartMode()
        {
            return false;
        }

        /// <summary>
        /// Forgets the rows of an earlier session.
        /// </summary>
        public virtual void CleanOldData()
        {
            Clear();
        }

        /// <summary>
        /// Starts the web recorder unless it is already recording, and listens to its actions.
        /// </summary>
        public void Start()
        {
            if (!IsAutoStartMode())
            {
                // The form has just added its "Starting" row.
                AddRowData(null, "");
            }
            if (!WebRecorder.IsRecording)
            {
                WebRecorder.Start();
                isRecorderStartedHere = true;
            }
            WebRecorder.ActionInStepQueue.ProcessEntityEvent += HandleNewAction;
        }

        public void Resume()
        {
            WebRecorder.Resume();
            WebRecorder.ActionInStepQueue.ProcessEntityEvent += HandleNewAction;
        }

        /// <summary>
        /// Stops listening; the web recorder is stopped only when this controller started it, and
        /// before listening ends, so the actions of the last step (released by the stop) still
        /// become rows.
        /// </summary>
        public void Stop()
        {
            if (WebRecorder == null || WebRecorder.ActionInStepQueue == null)
            {
                return;
            }
            if (isRecorderStartedHere)
            {
                WebRecorder.Stop(true, true);
                isRecorderStartedHere = false;
            }
            WebRecorder.ActionInStepQueue.ProcessEntityEvent -= HandleNewAction;
        }

        /// <summary>
        /// Called once Stop is done, after the form added its "Stop Listening" row.
        /// </summary>
        public void FinishStopping()
        {
            AddRowData(null, "");
            Logger.Info("Web recorder debugger stopped listening");
        }

        public void Clear()
        {
            lock (rowsActions)
            {
                rowsActions.Clear();
                rowsHtmlFolders.Clear();
            }
        }

        /// <summary>
        /// Adds the action as a row, its evidence with the action's message parameters filled in.
        /// The page's HTML is saved to a debug folder the row links to.
        /// </summary>
        public virtual void HandleNewAction(Triple<WebAction, int, string> webActionInStep)
        {
            WebAction webAction = webActionInStep.Item1;
            string htmlFolder = "";
            try
            {
                if (webAction.RawEvent != null && !string.IsNullOrEmpty(webAction.RawEvent.HtmlDom))
                {
                    var html = new HtmlDocument();
                    html.LoadHtml(webAction.RawEvent.HtmlDom);
                    htmlFolder = RawDataDebugUtil.CreateRawDataDebugDirectory();
                    RawDataDebugUtil.SaveHtmlToTempFile(html, htmlFolder);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Failed to save the HTML of the action");
            }

            AddRowData(webActionInStep, htmlFolder);
            string eventText = !string.IsNullOrEmpty(webAction.Evidence) ? new MessageParametersBuilder().FormatEvidenceMessage(webAction.Evidence, webAction.MessageParameters) : webAction.RawEvent?.RawEventType;
            object[] row = { webActionInStep.Item2, webActionInStep.Item3, eventText, htmlFolder != "" ? "HTML" : "", webAction.UsedRule };
            HandleNewRow?.Invoke(row);
        }

        /// <summary>
        /// The screenshot of the action in the given grid row, or null.
        /// </summary>
        public Screenshot GetScreenshot(int rowIndex)
        {
            lock (rowsActions)
            {
                if (rowIndex < 0 || rowIndex >= rowsActions.Count || rowsActions[rowIndex] == null)
                {
                    return null;
                }
                return rowsActions[rowIndex].Item1.RawEvent?.Screenshot;
            }
        }

        /// <summary>
        /// The folder with the HTML of the action in the given grid row, or "".
        /// </summary>
        public string GetHtmlFolder(int rowIndex)
        {
            lock (rowsActions)
            {
                return rowIndex >= 0 && rowIndex < rowsHtmlFolders.Count ? rowsHtmlFolders[rowIndex] : "";
            }
        }

        private void AddRowData(Triple<WebAction, int, string> webActionInStep, string htmlFolder)
        {
            lock (rowsActions)
            {
                rowsActions.Add(webActionInStep);
                rowsHtmlFolders.Add(htmlFolder);
            }
        }
    }
}
