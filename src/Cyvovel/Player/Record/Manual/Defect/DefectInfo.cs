/*
 * Takes a screenshot when a defect is reported, saves it as a PNG in the current run's screenshot
 * folder, uploads it and returns the upload's result. The constructor chooses whole-screen or
 * single-screen capture once, and every later capture uses that choice.
 */
using System;
using System.Drawing.Imaging;
using TelraVan.Recorder.Manual;
using WeltaRa.Config;
using WeltaRa.Utils;
using WeltaRa.Utils.Image;
using WeltaRa.Utils.win;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Record.Manual.Defect
{
    class DefectInfo : IDefectInfo
    {
        private const long FILE_COMPRESSION = 50;

        private IImageCaptureLogic captureLogic;

        /// <summary>
        /// screenHolder must not be null because its Screen is read. A null Screen selects the
        /// full-screen logic; any other value selects the logic bound to that screen.
        /// </summary>
        public DefectInfo(SingleScreenImageCaptureLogic.ScreenHolder screenHolder)
        {
            if (screenHolder.Screen == null) 
            {
                captureLogic = new FullScreenImageCaptureLogic(true);
            }
            else
            {
                captureLogic = new SingleScreenImageCaptureLogic(screenHolder);
            }
        }

        public override string GetDefectDescription()
        {
            return "";
        }

        public override unsafe string CaptureFromDefect()
        {
            CapturedImageData imageData = this.captureLogic.CaptureAppImage(IntPtr.Zero, null);
            string filename = GetDefectFilename();

            IncreaseDefectScreenshotCounter();
            // The directory is joined by plain concatenation, so it must already end with a path
            // separator; for a name X the file is X.Png, since ImageFormat.Png.ToString() gives
            // Png.
            string screenshotFile = PlayerDirectories.getInstance().CurrentRunScreenshotDirectory + filename + "." +
                                    ImageFormat.Png.ToString();
            ImageHelper.SaveImageToFile(imageData.Screenshot, screenshotFile);

            // The same uid fills two upload arguments. The screenshot's id is passed back to the
            // caller as its name.
            string vUId = PlayerWebSiteFacade.GetInstance().GetUid();
            return PlayerWebSiteFacade.GetInstance().UploadScreenshot(screenshotFile, vUId, filename, vUId);
        }
    }
}
