/*
 * Reports a defect from the player: it captures a screenshot when a recorder engine is present,
 * tags the defect with a negative temporary id, opens a browser on a defect-details URL built from
 * the site URL, project id and encoded defect data, and records an ADD_DEFECT test event through
 * the recorder manager. The static counter currentTempDefectId is shared by every instance, so ids
 * keep falling across reports in the same process. Exceptions anywhere in the sequence are logged
 * and swallowed, so none reaches the caller of ReportDefect.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using WeltaRa.Browser;
using WeltaRa.Config;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.Utils;
using WeltaRa.WebSite;
using NLog;
using WeltaRa.Api.Ifc;
using TelraVan;
using TelraVan.Interfaces.Recorder;
using System.Text;

namespace PlayerLogic
{
    public class PlayerDefectReporter
    {
        /// <summary>
        /// Starts at -1 and drops by one after each recorded defect event, so successive reports
        /// get -1, -2, -3 and so on.
        /// </summary>
        private static int currentTempDefectId = -1;
        private readonly IRecorderMgr recorderMgrWrapper;
        private readonly IActiveGuiRunner activeGuiRunner;
        private readonly LaunchBy launchBy = PlayerAppContext.GetInstance().LaunchBy;
        private readonly LaunchMode launchMode = PlayerAppContext.GetInstance().LaunchMode;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public PlayerDefectReporter(IRecorderMgr recorderMgrWrapper, IActiveGuiRunner activeGuiRunner)
        {
            this.recorderMgrWrapper = recorderMgrWrapper;
            this.activeGuiRunner = activeGuiRunner;
        }

        /// <summary>
        /// a single point for defect report operation.
        /// this method is responsible for:
        /// 1. capturing a screenshot, if exists.
        /// 2. encode an url for opening the Ninja Gui with a defect.
        /// 3. open the Gui with a defect.
        /// </summary>
        /// <param name="defect"></param>
        public void ReportDefect(DefectData defect)
        {
            // Taken before the screenshot and browser steps, so the test event carries the time
            // the report started rather than when the browser opened.
            long timestamp = DateUtils.CurrentTimeMillis();
            string debugTimestamp = DateUtils.CurrentDateDebug4Java();

            try
            {
                // The screenshot comes first so its name and path are already on the defect when
                // the URL is encoded from it.
                UpdateDefectScreenShot(defect);

                //Negative ID - so the server will not consider it as an existing defect and will not update it.
                defect.TempDefectId = currentTempDefectId;

                OpenDefect(timestamp, debugTimestamp, defect);
            }
            catch (Exception e)
            {
                // An exception before AddDefectTestEvent leaves the counter undecremented, so the
                // next report reuses the same temporary id.
                logger.ErrorException("error while report defect", e);
            }
        }


        private string CaptureScreenshotForDefect()
        {
            // Stays null when there is no recorder engine or the capture throws; the defect is
            // then opened without a screenshot.
            string screenshotName = null;
            try
            {
                if (recorderMgrWrapper.IsHavingRecorderEngine())
                {
                    screenshotName = recorderMgrWrapper.CaptureFromDefectManualHandler();
                    logger.Info("screenshot for defect captured. screenshto name = " + screenshotName);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while capturing screenshot for defect. defect will be opened with no screenshot. ", e);
            }

            return screenshotName;
        }

        private void OpenDefect(long timestamp, string debugTimestamp, DefectData defect)
        {
            string defectUrl = EncodeDefectUrl(defect);
            logger.Info("open defect in browser. URL:" + defectUrl);

            //open browser
            BrowserConnector.getInstance().openBrowser(defectUrl);

            // Runs only after the browser call returns, so a failure to open the browser records
            // no event.
            AddDefectTestEvent(timestamp, debugTimestamp);
        }

        private void AddDefectTestEvent(long timestamp, string debugTimestamp)
        {

            Dictionary<string, string> args = new Dictionary<string, string>();
            TestEventType testEventType = TestEventType.ADD_DEFECT;

            // Uses the same id just assigned to the defect, then decrements so the next report
            // gets a fresh one.
            args.Add("tempDefectId", currentTempDefectId.ToString());
            currentTempDefectId--;
            //add GuiComments
            recorderMgrWrapper.AddDefectForManualHandler(GuiCommentContext.RUNNER_ACTION, testEventType.ToString(), args, timestamp, debugTimestamp);
        }

        private string EncodeDefectUrl(DefectData defect)
        {
            string uuid = "cyvovel";
            // The path is appended directly to the site URL with no separator added, and the
            // encoded defect data that follows forms the query after '?'.
            StringBuilder sb = new StringBuilder(WebSiteConnector.GetInstance().GetSiteUrl()).Append($"site/rdx/tm/{PlayerAppContext.GetInstance().ProjectId}/directDefectDetails?");
            sb.Append(BrowserConnector.EncodeDefectDataUrl(defect, uuid, PlayerAppContext.GetInstance().LaunchMode));
            return sb.ToString();
        }

        private void UpdateDefectScreenShot(DefectData defect)
        {
            string screenshotOfDefect = CaptureScreenshotForDefect();
            defect.ScreenshotName = screenshotOfDefect;

            // The full path is computed only for a captured screenshot, using the PNG format name;
            // otherwise ScreenshotFullPath keeps whatever value it had.
            if (!string.IsNullOrEmpty(screenshotOfDefect))
            {
                string format = ImageFormat.Png.ToString();
                defect.ScreenshotFullPath = PlayerDirectories.getInstance().getScreenshotFullFilename(screenshotOfDefect, format);
            }
        }
    }
}
