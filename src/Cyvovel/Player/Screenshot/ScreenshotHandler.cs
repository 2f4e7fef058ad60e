using NLog;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Screenshot
{
    /// <summary>
    /// Uploads the screenshots of one recording (one screenshot group) through the global queue,
    /// and tells the site when the group is complete or canceled.
    /// </summary>
    public class ScreenshotHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string screenshotsDir;
        private readonly string playerUid;

        public string ScreenshotGroupId { get; private set; }

        public ScreenshotHandler(string screenshotsDir, string screenshotGroupId, string playerUid)
        {
            this.screenshotsDir = screenshotsDir;
            this.ScreenshotGroupId = screenshotGroupId;
            this.playerUid = playerUid;
        }

        public void UploadScreenshot(string fullFileName, string screenshotId)
        {
            UploadScreenshot(fullFileName, screenshotId, playerUid);
        }

        public void UploadScreenshot(string fullFileName, string screenshotId, string playerLaunchInfoUid)
        {
            GlobalScreenshotQueue.BlockingQueue.EnqueueItem(new Cyvovel.Model.Screenshot(fullFileName, screenshotId, ScreenshotGroupId, playerLaunchInfoUid));
        }

        /// <summary>
        /// The screenshot joins this handler's group.
        /// </summary>
        public void UploadScreenshot(Cyvovel.Model.Screenshot screenshot)
        {
            screenshot.ScreenshotGroupId = ScreenshotGroupId;
            if (screenshot.Uid == null)
            {
                screenshot.Uid = playerUid;
            }
            GlobalScreenshotQueue.BlockingQueue.EnqueueItem(screenshot);
        }

        public bool IsUploadDone(string screenshotGroupId)
        {
            return GlobalScreenshotQueue.BlockingQueue.IsGroupDone(screenshotGroupId);
        }

        /// <summary>
        /// Waits for the group's uploads, then tells the site the group is complete.
        /// </summary>
        public void FinishUpload()
        {
            logger.Info("finish upload of screenshot group " + ScreenshotGroupId + " from " + screenshotsDir);
            GlobalScreenshotQueue.BlockingQueue.WaitForGroup(ScreenshotGroupId);
            PlayerWebSiteFacade.GetInstance().UpdateScreenshotsUploadFinished(ScreenshotGroupId, playerUid);
        }

        public void CancelUpload()
        {
            GlobalScreenshotQueue.BlockingQueue.CancelGroup(ScreenshotGroupId);
            PlayerWebSiteFacade.GetInstance().CancelScreenshotUpload(ScreenshotGroupId, playerUid);
        }
    }
}
