/*
 * Reports a defect from the running player. It captures a screenshot and builds DefectData, either
 * from a failed test step through DefectBuilderUtil or from the current recording context. It then
 * opens the website's defect details page in a browser with the defect encoded in the URL, and
 * records an ADD_DEFECT event. Temporary defect ids are negative and counted down per manager
 * instance. buildDefect stamps the current id before addDefectTestEvent sends it and decrements,
 * so the defect and its event carry the same id. Any exception in reportDefect is logged and
 * swallowed.
 */
using NLog;
using System;
using WeltaRa.Data;
using WeltaRa.PlayerData;
using Cyvovel.Player.Record;
using System.Collections.Generic;
using System.Text;
using WeltaRa.Browser;
using WeltaRa.Data.Enums;
using WeltaRa.Config;
using WeltaRa.Utils;
using WeltaRa.WebSite;
using Cyvovel.Player.SapGui;
using Cyvovel.Player.Runner;
using Cyvovel.Player.Screenshot;
using TelraVan;
using TelraVan.Player;

namespace Cyvovel.Player.Defect
{
    public class DefectsMgr
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Process-wide value set through initQcParams.
        /// </summary>
        private static int _externalApplicationRunId = 0;

        /// <summary>
        /// Next temporary defect id: -1 for the first defect, then -2, -3 and so on.
        /// </summary>
        private int currentTempDefectId = -1;

        public static void initQcParams(int externalApplicationRunId)
        {
            _externalApplicationRunId = externalApplicationRunId;
        }

        /// <summary>
        /// Order matters: the screenshot is taken before the defect is built so its path can be
        /// attached, and HasDefect is set only if opening the defect did not throw.
        /// </summary>
        public void reportDefect(GuiCommentContext commentContext, Test test, TestStep step, IModelSpecificRecording modelSpecificRecording,
            long timestamp, string debugTimestamp)
        {
            try
            {
                LaunchMode launchMode = GuiRunner.ActiveRunner.Context.LaunchMode;
                LaunchBy launchBy = GuiRunner.ActiveRunner.Context.LaunchBy;
                string screenshotName = captureScreenshotForDefect();
                DefectData defect = buildDefect(test, step, modelSpecificRecording, screenshotName, launchMode);
                openDefect(commentContext, launchMode, launchBy, defect, timestamp, debugTimestamp);
                if (step != null)
                {
                    step.HasDefect = true;
                }           
            }
            catch (Exception e)
            {
                logger.ErrorException("error while report defect", e);
            }
        }

        /// <summary>
        /// Returns null when no multi-recorder engine exists or capture fails; buildDefect then
        /// leaves ScreenshotFullPath unset. Highlights are cleared first so they are not part of
        /// the captured image.
        /// </summary>
        private string captureScreenshotForDefect()
        {
            string screenshotName = null;
            try
            {
                HighlightsHandler.getInstance().ClearHighlights();
                if (RecorderMgr.getInstance().MultiRecorderEngine != null)
                {
                    screenshotName = RecorderMgr.getInstance().ManualActionsHandler.CaptureFromDefect();
                    logger.Info("screenshot for defect captured. screenshto name = " + screenshotName);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while capturing screenshot for defect. defect will be opened with no screenshot. ", e);
            }
            return screenshotName;
        }

        private void openDefect(GuiCommentContext commentContext, LaunchMode launchMode, LaunchBy launchBy, DefectData defect,
            long timestamp, string debugTimestamp)
        {
            openDefectInCyvovelSite(launchBy, launchMode, defect, commentContext);
            addDefectTestEvent(commentContext, timestamp, debugTimestamp);
        }

        private void openDefectInCyvovelSite(LaunchBy launchBy, LaunchMode launchMode, DefectData defect, GuiCommentContext commentContext)
        {
            string url = encodeDefectUrl(defect, launchBy, launchMode);
                     
            logger.Info("open defect in browser. URL:" + url);
            BrowserConnector.getInstance().openBrowser(url);
        }

        /// <summary>
        /// Sends the current id and then decrements it. For the first defect, the event carries -1
        /// and the counter becomes -2, ready for the next buildDefect.
        /// </summary>
        private void addDefectTestEvent(GuiCommentContext commentContext, long timestamp, string debugTimestamp)
        {
            var additionalFields = new Dictionary<string, string>();
            TestEventType type = TestEventType.ADD_DEFECT;
            additionalFields.Add("tempDefectId", currentTempDefectId.ToString());
            currentTempDefectId--;
            RecorderMgr.getInstance().ManualActionsHandler.AddDefect(commentContext, type.ToString(), additionalFields, timestamp, debugTimestamp);
        }

        /// <summary>
        /// Result: site URL + "site/rdx/tm/{projectId}/directDefectDetails?" + the defect fields
        /// encoded by BrowserConnector with source "cyvovel".
        /// </summary>
        private string encodeDefectUrl(DefectData defect, LaunchBy launchBy, LaunchMode launchMode)
        {
            StringBuilder url = new StringBuilder(WebSiteConnector.GetInstance().GetSiteUrl());
            url.Append("site/rdx/tm/" + PlayerAppContext.GetInstance().ProjectId + "/directDefectDetails?");

            string source = "cyvovel";
         
            url.Append(BrowserConnector.EncodeDefectDataUrl(defect, source, launchMode));
            return url.ToString();
        }
        
        /// <summary>
        /// With both a test and a step, the text comes from the step's run result. Otherwise a
        /// minimal defect is built from the recording context and the manual-actions handler's
        /// description.
        /// </summary>
        private DefectData buildDefect(Test test, TestStep step, IModelSpecificRecording modelSpecificRecording, string screenshotName, LaunchMode launchMode)
        {
            DefectData defect = null;
            if (test != null && step != null)
            {
                DefectBuilderUtil defectBuilderUtil = new DefectBuilderUtil(step, launchMode);
                defect = defectBuilderUtil.generateDefect();
                defect.CallingTaskId = test.TaskId;

                logger.Info("report defect to " + CorporateFinals.CORPORATE_NAME + ".  taskId=" + test.TaskId);
            }
            else
            {
                StringBuilder defectText = new StringBuilder();
                int? tmCycleId = null;
                // Only in instant test mode with a recording: a "Found in" test name is added for
                // named non-TM recordings, and an "Additional details:" heading is always added.
                if (modelSpecificRecording != null && LaunchModeHelper.IsInstantTestMode(launchMode))
                {
                    if (!string.IsNullOrEmpty(modelSpecificRecording.GetName()) && !(modelSpecificRecording is CyvovelTMRecording))
                    {
                        defectText.AppendLine("Found in:");
                        defectText.Append("   Test: ").Append(modelSpecificRecording.GetName());
                        defectText.AppendLine();
                    }

                    defectText.AppendLine("Additional details:");
                }

                // An absent manual-actions handler gives an empty transaction, and
                // "SESSION_MANAGER" is also reduced to empty.
                string transaction = RecorderMgr.getInstance().ManualActionsHandler != null ?
                    RecorderMgr.getInstance().ManualActionsHandler.GetDefectDescription() : "";
                if (transaction == "SESSION_MANAGER")
                {
                    transaction = "";
                }
                // For the non-SAP marker, the description stays empty and the transaction comes
                // from a TM recording's step transaction, or is empty for any other recording.
                if (transaction == PlayerConsts.NON_SAP_TRANSACTION) //this is externalApplication mode
                {
                    defect = new DefectData
                    {
                        Description = "",
                        Text = defectText.ToString(),
                        Transaction = (modelSpecificRecording as CyvovelTMRecording)?.TmStepTransaction ?? "",
                    };
                }
                else
                {
                    // Here the same transaction text serves as both description and transaction.
                    defect = new DefectData
                    {
                        Description = transaction,
                        Text = defectText.ToString(),
                        Transaction = transaction,
                    };
                }
                // tmCycleId is never assigned in this method, so it is always null here.
                defect.tmCycleId = tmCycleId;
            }
            // The fields below are set on both paths.
            defect.ScreenshotName = screenshotName;
            if (!string.IsNullOrEmpty(screenshotName))
            {
                string imageFormat = CaptureBase.CaptureImageFormat.ToString();
                defect.ScreenshotFullPath = PlayerDirectories.getInstance().getScreenshotFullFilename(screenshotName, imageFormat);
            }
            defect.TempDefectId = currentTempDefectId;
            defect.Uid = GuiRunner.ActiveRunner.Context.Uid;
            if (modelSpecificRecording != null && !string.IsNullOrEmpty(modelSpecificRecording.GetName()))
            {
                defect.TestName = modelSpecificRecording.GetName();

            }
            // Only TM recordings supply test id, step order and step description; IsFromNTM
            // records which kind was used.
            if (modelSpecificRecording is CyvovelTMRecording)
            {
                CyvovelTMRecording cyvovelTmRecording = (modelSpecificRecording as CyvovelTMRecording);
                defect.TmTestId = cyvovelTmRecording.TechnicalTmTestId;
                defect.StepOrder = cyvovelTmRecording.TmStepOrderIndex;
                defect.StepDescription = cyvovelTmRecording.TmStepDescription;
                defect.IsFromNTM = true;
            }
            else
            {
                defect.IsFromNTM = false;
            }
            return defect;
        }
    }
}
