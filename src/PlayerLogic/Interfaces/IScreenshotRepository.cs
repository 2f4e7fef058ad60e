using System;
using PlayerLogic.DataTypes;

namespace PlayerLogic.Interfaces
{
    /// <summary>
    /// Exposes methods of both save screenshots and bring back
    /// </summary>
    public interface IScreenshotRepository
    {
        /// <summary>
        /// Brings back both Activity and Expected images from a step
        /// </summary>
        /// <param name="stepIndex">The step of which Activity and Expected screenshots should be retrieved</param>
        /// <returns>StepScreenshotData containing the screenshots as BitmapImage</returns>
        StepScreenshotData GetStepScreenshotData(int stepIndex, String activityFileName, String expectedFileName, String screenshotGroupId);
    }
}
