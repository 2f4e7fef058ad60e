using System;
using System.Drawing;
using System.IO;
using NLog;
using TelraVan.Interfaces;

namespace Cyvovel.Player.Screenshot
{
    /// <summary>
    /// Takes screenshots of the active SAP GUI window (its hard copy) into the screenshot folder of
    /// the run, one file per screenshot id.
    /// </summary>
    public class SapCapture : CaptureBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly string screenshotsDirectory;
        private readonly string screenshotGroupId;

        public SapCapture(ISapGuiComConnectorService sapGuiComConnectorService, string screenshotsDirectory, string screenshotGroupId)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.screenshotsDirectory = screenshotsDirectory;
            this.screenshotGroupId = screenshotGroupId;
        }

        /// <summary>
        /// Writes the SAP window to the file of the screenshot id in the screenshots folder (as
        /// PlayerDirectories' getScreenshotFullFilename names it); a failure is logged and leaves
        /// no file.
        /// </summary>
        public void Capture(string screenshotId)
        {
            try
            {
                Directory.CreateDirectory(screenshotsDirectory);
                byte[] hardCopy = sapGuiComConnectorService.ActiveWindowHardCopyToMemory();
                using (var stream = new MemoryStream(hardCopy))
                using (var image = new Bitmap(stream))
                {
                    image.Save(Path.Combine(screenshotsDirectory, screenshotId + "." + CaptureImageFormat), CaptureImageFormat);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while capturing SAP screenshot " + screenshotId + " of group " + screenshotGroupId, e);
            }
        }
    }
}
