/*
 * Drives manual steps during recording. It captures a chosen window, scales previews, saves the
 * screenshot as PNG in the current run's screenshot folder, queues it for upload and records the
 * step through the recorder manager. A context menu, or a name-to-icon dictionary, lists the
 * active windows. The window list fetched there is kept in a field that GetWindows returns later,
 * and the last captured handle is pinned to the top of the menu. A runtime counter names the
 * screenshots: AddManualStep advances it, and HandleScreenshot reuses it, so HandleScreenshot must
 * come second. The PrintScreen hotkey is registered here and opens the create-step form for the
 * foreground window.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using EvleVio.Localization;
using WeltaRa.Config;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Screenshot;

namespace Cyvovel.Player.Record
{
    public class ManualStepMgr
    {
        /// <summary>
        /// A single menu reused by every OpenWindowsMenu call; its items are cleared and rebuilt
        /// each time.
        /// </summary>
        private ContextMenuStrip menuWindows = new ContextMenuStrip();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private const string MANUAL_STEP_PREFIX = "Manual";

        /// <summary>
        /// Set by SetLastCaptured; OpenWindowsMenu moves the entry with this handle to the top.
        /// </summary>
        private IntPtr lastCaptured;
        bool canOpenNewManual = true;

        /// <summary>
        /// Takes one capture of hWnd. When the share of black pixels exceeds the CaptureViaWDll
        /// threshold, it waits the print-screen delay and captures once more through the other
        /// capture call. That second image is returned without another check, and the me argument
        /// goes only to the first capture.
        /// </summary>
        public Bitmap CaptureWindow(IntPtr hWnd, IntPtr me)
        {
            logger.Info("Start capture of manual step screenshot");
            var img = CaptureViaWDll.Instance.CaptureAppWindow(hWnd, me);
            if (ImageUtils.Instance.CalculateBlackness(img) > CaptureViaWDll.BLACK_PIXEL_PRECENT_FOR_TRY_AGAIN)
            {
                logger.Info("Black Pixel BitBit  for {0}", "manual step");
                Thread.Sleep(CaptureViaWDll.DELAY_PRINTSCREEN);
                img = CaptureViaWDll.Instance.CaptureWindow(hWnd, true);
            }
            logger.Info("End capture of manual step screenshot");
            return img;
        }

        /// <summary>
        /// With a screenshot, the counter is advanced first and the new name is passed on: counter
        /// 3 becomes 4 and the step refers to Manual4. Without one, the counter stays and an empty
        /// file name is sent. A failure from the manual actions handler is logged and not rethrown.
        /// </summary>
        public void AddManualStep(string activity, string expected, string appName, string txnDescription, bool isEmptyScreenshot, long timestamp, string debugTimestamp)
        {
            logger.Info("Add manual step: step no.: " + manualStepNumber + " for application: " + appName);

            string screenshotFileName = string.Empty;
            if (!isEmptyScreenshot)
            {
                manualStepNumber++;
                screenshotFileName = GetScreenshotFileName();
            }
            try
            {
                RecorderMgr.getInstance().ManualActionsHandler.AddManualStep(activity, expected, screenshotFileName, appName, txnDescription, timestamp, debugTimestamp);
            }
            catch (Exception exception)
            {
                logger.ErrorException("error while writing manual step in recording. step act: " + activity + " step exp: " + expected, exception);
            }
            logger.Info("Adding manual step ended successfully");
        }

        /// <summary>
        /// Writes PNG whatever the file name's extension is; HandleScreenshot supplies a name
        /// ending in the Png format name.
        /// </summary>
        public void SaveManualStepImage(Bitmap img, string fullFileName)
        {
            logger.Info("Saving screenshot to local storage: " + fullFileName);
            img.Save(fullFileName, ImageFormat.Png);
            logger.Info("Saving screenshot ended successfully");
        }

        public void AddImageToUploadQueue(string fullFileName, string screenshotId)
        {
            logger.Info("Add Image: " + fullFileName + " to upload queue.");

            RecorderMgr.getInstance().ScreenshotHandler.UploadScreenshot(fullFileName, screenshotId);

            logger.Info("Adding image to upload queue ended successfully");
        }

        /// <summary>
        /// Fits the source inside the target box while keeping its aspect ratio.
        /// </summary>
        public Bitmap GetPreviewImage(Bitmap source, int targetWidth, int targetHeight)
        {
            int sourceWidth = source.Size.Width;
            int sourceHeight = source.Size.Height;

            // scaling down the screenshot only
            float scaler = (float)targetWidth / (float)sourceWidth;
            var heightScaler = (float)targetHeight / (float)sourceHeight;

            // Example: a 1920x1080 source and a 480x480 box give factors 0.25 and about 0.44. The
            // smaller one, 0.25, yields 480x270. A box larger than the source gives a factor above
            // 1, which is capped so the preview keeps the source size.
            var minScale = Math.Min(scaler, heightScaler);
            minScale = minScale < 1 ? minScale : 1;
            int destWidth = (int)(sourceWidth * minScale);
            int destHeight = (int)(sourceHeight * minScale);

            Bitmap newImg = new Bitmap(destWidth, destHeight);
            using (System.Drawing.Graphics graphics = Graphics.FromImage(newImg))
            {
                graphics.DrawImage(source, 0, 0, destWidth, destHeight);
            }

            return newImg;
        }

        /// <summary>
        /// Window handles keyed by display name. Replaced by OpenWindowsMenu and GetWindowsData,
        /// and null until one of them runs.
        /// </summary>
        private Dictionary<string, IntPtr> windows;

        /// <summary>
        /// Builds one item per window, with that window's icon and handler h, and shows the menu
        /// below control c. The item text is the dictionary key, so a handler can look the window
        /// up through GetWindows.
        /// </summary>
        public void OpenWindowsMenu(Control c, EventHandler h, bool addNoScreenshot)
        {
            windows = CaptureViaWDll.Instance.GetActiveWindows();

            menuWindows.Items.Clear();
            menuWindows.BackColor = System.Drawing.Color.FromArgb(241, 241, 255);
            foreach (var key in windows.Keys)
            {
                System.Drawing.Image image = null;
                try
                {
                    // An icon failure is logged and the item is added without an image.
                    image = CaptureViaWDll.Instance.GetAppIcon(windows[key]);
                }
                catch (Exception e)
                {
                    logger.ErrorException("Error in getting application icon for manual step menu", e);
                }

                ToolStripMenuItem tsmi = new ToolStripMenuItem(key, image, h);

                // The last captured window goes first, followed by a separator. The label inserted
                // below pushes both down, so the final order is label, separator, last captured,
                // separator, other windows.
                if (windows[key] == lastCaptured)
                {
                    menuWindows.Items.Insert(0, tsmi);
                    menuWindows.Items.Insert(1, new ToolStripSeparator());
                }
                else
                {
                    menuWindows.Items.Add(tsmi);
                }
            }
            var selectScreenLabel = new ToolStripLabel(CyvovelStrings.SelectAScreenToCapture);
            selectScreenLabel.Font = new System.Drawing.Font(selectScreenLabel.Font.FontFamily, selectScreenLabel.Font.Size, System.Drawing.FontStyle.Bold);
            menuWindows.Items.Insert(0, selectScreenLabel);
            menuWindows.Items.Insert(1, new ToolStripSeparator());

            // The no-screenshot item shares handler h and comes after all windows.
            if (addNoScreenshot)
            {
                menuWindows.Items.Add("-");
                ToolStripMenuItem noScreenShotMenu = new ToolStripMenuItem(CyvovelStrings.NoScreenshot, null, h);
                menuWindows.Items.Add(noScreenShotMenu);
            }
            menuWindows.MaximumSize = new System.Drawing.Size(0, 300);
            menuWindows.Show(c, 0, c.Height);
        }

        /// <summary>
        /// Returns the windows as name-to-icon pairs, or null when CaptureViaWDll returns no
        /// dictionary. The handle dictionary is stored for GetWindows here too. A window whose icon
        /// cannot be read maps to null.
        /// </summary>
        public Dictionary<string, System.Drawing.Image> GetWindowsData(bool addNoScreenshot)
        {
            windows = CaptureViaWDll.Instance.GetActiveWindows();
            if (windows != null)
            {
                Dictionary<string, System.Drawing.Image> result = new Dictionary<string, System.Drawing.Image>();
                foreach (var key in windows.Keys)
                {
                    System.Drawing.Image image = null;
                    try
                    {
                        image = CaptureViaWDll.Instance.GetAppIcon(windows[key]);
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException("Error in getting application icon for manual step menu", e);
                    }

                    if (key != null)
                    {
                        result.Add(key, image);
                    }
                }
                return result;
            }
            else
            {
                return null;
            }
        }

        public Dictionary<string, IntPtr> GetWindows()
        {
            return windows;
        }

        public void SetLastCaptured(IntPtr hWnd)
        {
            this.lastCaptured = hWnd;
        }

        /// <summary>
        /// Saves the bitmap as Manual&lt;n&gt;.Png in the current run's screenshot directory and
        /// queues it with Manual&lt;n&gt; as its id. The counter is not advanced, so the name
        /// matches the latest AddManualStep that had a screenshot.
        /// </summary>
        public void HandleScreenshot(Bitmap screenshot)
        {
            var screenshotFileName = GetScreenshotFileName();
            var fullFileName = PlayerDirectories.getInstance().CurrentRunScreenshotDirectory + screenshotFileName + "." + ImageFormat.Png.ToString();
            SaveManualStepImage(screenshot, fullFileName);
            AddImageToUploadQueue(fullFileName, screenshotFileName);
        }

        // runtime counter
        private int manualStepNumber;

        /// <summary>
        /// Prefix plus counter, e.g. Manual4.
        /// </summary>
        private string GetScreenshotFileName()
        {
            return MANUAL_STEP_PREFIX + manualStepNumber;
        }

        /// <summary>
        /// Starts true; this class only stores it for callers.
        /// </summary>
        public bool CanOpenNewManual
        {
            get { return canOpenNewManual; }
            set { canOpenNewManual = value; }
        }

        public IntPtr GetForegroundWindowData(out string appName)
        {
            return CaptureViaWDll.Instance.GetForegroundWindowData(out appName);
        }

        /// <summary>
        /// Opens the create-step form only when the foreground lookup gives a non-zero handle and a
        /// non-empty application name; otherwise the key press is ignored.
        /// </summary>
        public void HandleHotKeyPressed()
        {
            string appName = string.Empty;
            IntPtr hWnd = CaptureViaWDll.Instance.GetForegroundWindowData(out appName);

            if (!hWnd.Equals(IntPtr.Zero) /*not invalid hwnd*/ && !appName.Equals(string.Empty))
            {
                logger.Info("Manual step with screenshot - PrtScn was pressed - Application: " + appName);
                PlayerNavigator.GetInstance().ShowCreateManualStepForm(hWnd, appName);
            }

        }

        /// <summary>
        /// Registers PrintScreen with no modifiers under id 1 for hWnd, the same id
        /// UnregisterCaptureHotkey releases. An exception is logged and reported as false.
        /// </summary>
        public bool RegisterCaptureHotkey(IntPtr hWnd)
        {
            bool success = false;
            try
            {
                success = CaptureViaWDll.Instance.RegisterHotKey(hWnd, 1, 0 /*flags*/, (int)Keys.PrintScreen);
                if (success)
                {
                    logger.Info("Register HotKey - Succeeded");
                }
                else
                {
                    logger.Info("Register HotKey - Failed");
                }
            }
            catch (Exception exception)
            {
                logger.ErrorException("Error registering hot key for capture", exception);
            }
            return success;
        }

        /// <summary>
        /// Failure or an exception is only logged; the caller gets no result.
        /// </summary>
        public void UnregisterCaptureHotkey(IntPtr hWnd)
        {
            try
            {
                var success = CaptureViaWDll.Instance.UnRegisterHotKey(hWnd, 1);
                if (success)
                {
                    logger.Info("Unregister Hot Key - Succeeded");
                }
                else
                {
                    logger.Info("Unregister Hot Key - Failed");
                }
            }
            catch (Exception exception)
            {
                logger.ErrorException("Error Unregistering HotKey", exception);
            }
        }
    }
}
