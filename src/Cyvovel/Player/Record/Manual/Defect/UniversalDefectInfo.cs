/*
 * Takes a screenshot for a defect, writes it as a PNG into the current run's screenshot folder,
 * uploads it and returns the upload's result. The description it reports is a fixed constant for
 * non-SAP transactions.
 */
using System;
using System.Drawing.Imaging;
using TelraVan.Recorder.Manual;
using WeltaRa.Config;
using WeltaRa.Utils;
using WeltaRa.Utils.Image;
using WeltaRa.Utils.win;
using Cyvovel.Player.WebSite;
using TelraVan.Player;

namespace Cyvovel.Player.Record.Manual.Defect
{
    public class UniversalDefectInfo : IDefectInfo
    {
        private const long FILE_COMPRESSION = 50;

        private IImageCaptureLogic captureLogic;

        /// <summary>
        /// A null Screen selects full-screen capture, and any other value selects capture of that
        /// one screen. The choice holds for the object's lifetime because captureLogic is assigned
        /// only here.
        /// </summary>
        public UniversalDefectInfo(SingleScreenImageCaptureLogic.ScreenHolder screenHolder)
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
            return PlayerConsts.NON_SAP_TRANSACTION;
        }

        public override unsafe string CaptureFromDefect()
        {
            CapturedImageData imageData = this.captureLogic.CaptureAppImage(IntPtr.Zero, null);
            string filename = GetDefectFilename();

            IncreaseDefectScreenshotCounter();
            // The path is built without adding a separator, so the directory value must already
            // end with one. With name X the file is X.Png, because ImageFormat.Png.ToString()
            // gives Png.
            string screenshotFile = PlayerDirectories.getInstance().CurrentRunScreenshotDirectory + filename + "." + ImageFormat.Png.ToString();
            ImageHelper.SaveImageToFile(imageData.Screenshot, screenshotFile);

            // One uid is passed in two argument positions, and the screenshot's id is returned as
            // its name.
            string vUId = PlayerWebSiteFacade.GetInstance().GetUid();
            return PlayerWebSiteFacade.GetInstance().UploadScreenshot(screenshotFile, vUId, filename, vUId);
        }
    }
}
