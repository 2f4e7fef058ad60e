/*
 * Fetches a step's actual and expected screenshots from the site over HTTP and caches the result
 * per step index for the lifetime of the repository. The first request for a step downloads each
 * named image; later requests for the same index return the cached entry without contacting the
 * server. A failed download is logged and leaves that image null instead of throwing.
 */
namespace PlayerLogic
{
    #region using

    using DataTypes;
    using NLog;
    using PlayerLogic.Interfaces;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Windows.Media.Imaging;

    #endregion

    public class ScreenshotRepository : IScreenshotRepository
    {
        private readonly Dictionary<int, StepScreenshotData> scriptScreenshotdata;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public ScreenshotRepository()
        {
            this.scriptScreenshotdata = new Dictionary<int, StepScreenshotData>();
        }

        public StepScreenshotData GetStepScreenshotData(int stepIndex, string activityFileName, string expectedFileName, string screenshotGroupId)
        {
            // The cache is keyed by step index alone, so file names and group id passed in later
            // calls are ignored once an entry exists; a null result is cached too and is not
            // fetched again.
            if (this.scriptScreenshotdata.ContainsKey(stepIndex))
            {
                return this.scriptScreenshotdata[stepIndex];
            }

            StepScreenshotData data = GetStepScreenshotDataFromServer(stepIndex, activityFileName, expectedFileName, screenshotGroupId);
            this.scriptScreenshotdata.Add(stepIndex, data);
            return data;
        }

        private StepScreenshotData GetStepScreenshotDataFromServer(int stepIndex, string activityFileName, string expectedFileName, string screenshotGroupId)
        {
            // Needs a positive step index and a non-empty group id, otherwise null is returned;
            // each image is optional, and an empty file name leaves that image null.
            if (stepIndex > 0 && !string.IsNullOrEmpty(screenshotGroupId))
            {
                BitmapImage activityImage = null;
                BitmapImage expectedImage = null;

                if (!string.IsNullOrEmpty(activityFileName))
                {
                    activityImage = this.GetImageFromServer(activityFileName, screenshotGroupId);
                }

                if (!string.IsNullOrEmpty(expectedFileName))
                {
                    expectedImage = this.GetImageFromServer(expectedFileName, screenshotGroupId);
                }

                return new StepScreenshotData(activityImage, expectedImage);
            }

            return null;
        }

        private string BuildUrl(string fileName, string groupId)
        {
            // The query targets the downloadScreenshot action and passes the file name, group id
            // and the connector's uid.
            return SiteConnector.GetSiteUrl() + "site/playerScreenshot/?action=downloadScreenshot"
                + "&filename=" + fileName + "&groupId=" + groupId + "&uid=" + SiteConnector.GetUid();
        }


        private BitmapImage GetImageFromServer(string fileName, string screenshotGroupId)
        {
            BitmapImage image = null;
            WebRequest request = null;
            try
            {
                request = WebRequest.Create(new System.Uri(this.BuildUrl(fileName,
                    screenshotGroupId), System.UriKind.Absolute));
                // A timeout of -1 is Timeout.Infinite, so the request waits for the server without
                // a time limit.
                request.Timeout = -1;

                using (WebResponse response = request.GetResponse())
                {
                    Stream responseStream = response.GetResponseStream();

                    // A missing stream or empty content type yields a null image instead of an
                    // attempt to decode.
                    if (responseStream != null && !string.IsNullOrEmpty(response.ContentType))
                    {
                        image = this.GetBitmapImageFromStream(responseStream);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ////log screenshot request fail
                if (request != null)
                {
                    this.logger.WarnException("Could not get screenshot from server. url: " + request.RequestUri, ex);
                }
                else
                {
                    this.logger.WarnException("Could not get screenshot url. ", ex);
                }

                image = null;
            }

            return image;
        }

        private BitmapImage GetBitmapImageFromStream(Stream responseStream)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = responseStream;
            // OnLoad decodes the whole image during EndInit, which lets the image outlive the
            // response stream closed by the using block; the option must be set before EndInit to
            // take effect.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }
    }
}
