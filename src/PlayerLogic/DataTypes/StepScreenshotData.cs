using System.Windows.Media.Imaging;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// Contains object representing a step activity and expected images
    /// </summary>
    public class StepScreenshotData
    {
        /// <summary>
        /// Both images are stored as given and either one may be null.
        /// </summary>
        public StepScreenshotData(BitmapImage activityScreenshot, BitmapImage expectedScreenshot)
        {
            ActivityScreenshot = activityScreenshot;
            ExpectedScreenshot = expectedScreenshot;
        }

        public BitmapImage ActivityScreenshot { get; set; }

        public BitmapImage ExpectedScreenshot { get; set; }

    }
}
