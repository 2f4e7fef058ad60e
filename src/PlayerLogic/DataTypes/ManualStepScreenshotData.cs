using System.Drawing;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// Contains data previously generated from manual Step activity screenshot
    /// </summary>
    public class ManualStepScreenshotData
    {
        /// <summary>
        /// Stores the Bitmap reference as given. This class never disposes it.
        /// </summary>
        public ManualStepScreenshotData(string appName, Bitmap screenshot)
        {
            AppName = appName;
            Screenshot = screenshot;
        }

        public string AppName { get; set; }

        public Bitmap Screenshot { get; set; }
    }
}
