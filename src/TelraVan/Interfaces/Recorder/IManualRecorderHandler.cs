/*
 * Declares the contract for manual recording. Its members turn user-written activity and expected
 * text into steps, attach comments and defects, and report whether any actions were recorded. The
 * screenshot members capture a window by handle into a Bitmap, scale a preview to a target width
 * and height, save a Bitmap to a full file name, and queue that file for upload under a screenshot
 * id. Step, comment and defect calls each take a numeric timestamp plus a separate debug timestamp
 * string. A capture hotkey is registered and unregistered against a window handle, and
 * HandleHotKeyPressed reacts to it.
 */
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using TelraVan.Recorder.Manual;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelraVan.Interfaces.Recorder
{
    public interface IManualRecorderHandler
    {
        void RenameLastStepAppForPicStep(string appName);

        void AddInstructionToLastStepActivity(string instruction);

        void AddInstructionToLastStepExpected(string instruction);

        /// <summary>
        /// This overload takes an isEmptyScreenshot flag and no file name. The overload below takes
        /// the screenshot file name instead.
        /// </summary>
        void AddManualStep(string activity, string expected, string appName, string txnDescription,
            bool isEmptyScreenshot, long timestamp, string debugTimestamp);

        void AddManualStep(string manualActivity, string manualExpected, string screenshotFilename, string appName,
            string txnDescription, long timestamp, string debugTimestamp);

        void AddComment(GuiCommentContext context, string comment, long timestamp, string debugTimestamp);

        void AddDefect(GuiCommentContext context, string eventType, Dictionary<string, string> parameters,
            long timestamp, string debugTimestamp);

        /// <summary>
        /// Unlike AddDefect, this method takes the test, the step and the model-specific recording
        /// objects rather than an event type and a parameter dictionary.
        /// </summary>
        void ReportDefect(GuiCommentContext commentContext, Test test, TestStep step,
            IModelSpecificRecording modelSpecificRecording, long timestamp, string debugTimestamp);

        string GetDefectDescription();

        string CaptureFromDefect();

        Bitmap CaptureWindow(IntPtr hWnd, IntPtr me);

        void SaveManualStepImage(Bitmap img, string fullFileName);

        void AddImageToUploadQueue(string fullFileName, string screenshotId);

        Bitmap GetPreviewImage(Bitmap source, int targetWidth, int targetHeight);

        /// <summary>
        /// Like GetWindowsData, this method takes an addNoScreenshot flag.
        /// </summary>
        void OpenWindowsMenu(Control c, System.EventHandler h, bool addNoScreenshot);

        Dictionary<string, Image> GetWindowsData(bool addNoScreenshot);

        Dictionary<string, IntPtr> GetWindows();

        void SetLastCaptured(IntPtr hWnd);

        void HandleScreenshot(Bitmap screenshot);

        bool CanOpenNewManual { get; set; }

        void HandleHotKeyPressed();

        bool RegisterCaptureHotkey(IntPtr hWnd);

        void UnregisterCaptureHotkey(IntPtr hWnd);

        bool IsActionsRecorded();

        void InitializeDefectInfo(IDefectInfo defectInfo);
    }
}
