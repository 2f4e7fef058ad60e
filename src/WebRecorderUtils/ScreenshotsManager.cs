/*
 * Captures a window's image by one of several Windows capture techniques picked by a behavior
 * string, saves captures as PNG files under the current run's screenshot directory, and tests
 * whether two images look alike. CaptureWindowScreenshot dispatches to PrintWindow, one of two
 * BitBlt paths, CopyFromScreen, or cutting the window out of a whole-screen capture, and
 * CaptureAppScreenshotWhenWindowMightBeMinimaized wraps it with a restore and re-minimize. Saving
 * generates a fresh GUID-based name and records it in ScreenshotName and FilePath. Comparison
 * trims a border, converts both images to grayscale, applies Otsu thresholding and edge detection,
 * then scores them with exhaustive template matching. UploadScreenshotImage reloads a saved file
 * into a Screenshot, retrying while the file can't be opened.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AForge.Imaging;
using AForge.Imaging.Filters;
using WeltaRa.Config;
using WeltaRa.Utils;
using WeltaRa.Utils.Image;
using Cyvovel.Model;
using TelraVan.WebRecorder.Context;

using NLog;

namespace WebRecorderUtils
{
    /// <summary>
    /// Holds state between calls: FilePath and ScreenshotName are overwritten by each save, so they
    /// always describe only the most recent one.
    /// </summary>
    public class ScreenshotsManager
    {
        private const string ScreenshotNameTemplate = "Screenshot_{0}";
        private const string ScreenshotFileExtension = ".png";
        //Used to cut images 2x2 pixels in order to dump mouse cursor from comparison
        private const int ComparisonMarginLength = 2;
        //Helps improve performance when sectionRelativeLocation is used in comparison
        private const int TextInputControlEdgeLength = 5;        
        /// <summary>
        /// Default bar for IsSimilarForSameSizeImages; the best match score must be strictly
        /// greater than this, so exactly 0.95 counts as different.
        /// </summary>
        private const float MinimumSimilarity = 0.95f;
        /// <summary>
        /// Stricter bar used instead of MinimumSimilarity when a caller passes highSimilarity =
        /// true.
        /// </summary>
        private const float MinimumSimilarityWebFallback = 0.99f;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until the first SaveScreenshotAndDisposeBitmap call, then set by GetScreenshotPath.
        /// </summary>
        public string FilePath { get; private set; }
        public string ScreenshotName { get; private set; }

        /// <summary>
        /// Calls initCurrentRunScreenshotDir(true) on the PlayerDirectories singleton, so that
        /// setup runs before this instance captures or saves anything.
        /// </summary>
        public ScreenshotsManager()
        {
            PlayerDirectories.getInstance().initCurrentRunScreenshotDir(true);
        }

        /// <summary>
        /// Captures a screenshot of the awt window with 24Bit format and responds with a 
        /// ScreenshotInformation Bitmap
        /// </summary>
        public Screenshot CaptureWindowScreenshot(IntPtr hwnd, string screenshotBehavior)
        {
            // Times whichever capture branch runs; the elapsed milliseconds are logged at debug
            // level even when a branch returns null.
            var watch = Stopwatch.StartNew();
            Screenshot screenshot;

            // "PrintWindow" and "CopyFromScreen" must match exactly, while the BitBlt modes match
            // by prefix so a raster operation can follow after a space. "BitBlt2" is tested before
            // "BitBlt" because every "BitBlt2..." string also starts with "BitBlt"; reversing the
            // order would send BitBlt2 requests to the first BitBlt path. Any other value falls
            // through to the cut-from-screen default, but a null value throws at the first
            // StartsWith call.
            if (screenshotBehavior == "PrintWindow")
            {
                screenshot = CaptureAppWindowScreenshotUsingPrintWindow(hwnd);
            }
            else if (screenshotBehavior.StartsWith("BitBlt2"))
            {
                // For example, "BitBlt2 SRCCOPY" yields SRCCOPY, and plain "BitBlt2" yields the
                // SRCCOPY default.
                ExternalImports.TernaryRasterOperations raster =  GetTernaryRasterOperations(screenshotBehavior);

                screenshot = CaptureAppWindowScreenshotUsingBitBlt2(hwnd,raster);
            }
            else if (screenshotBehavior.StartsWith("BitBlt"))
            {
                ExternalImports.TernaryRasterOperations raster = GetTernaryRasterOperations(screenshotBehavior);

                screenshot = CaptureAppWindowScreenshotUsingBitBlt(hwnd, raster);
            }
            else if (screenshotBehavior == "CopyFromScreen")
            {
                var activeScreen = Screen.FromHandle(hwnd);
                screenshot = CaptureAppScreenshotUsingCopyFromScreen(activeScreen, hwnd);
            }
            else
            {
                //Defaults
                var activeScreen = Screen.FromHandle(hwnd);
                // Falls back to a factor of 1 when there is no current WebContext, so this path
                // also works outside a recording context.
                float windowsScalingFactor = WebContext.CurrentContext != null ? WebContext.CurrentContext.WindowsScalingFactor : 1f;

                screenshot = CaptureAppWindowScreenshotUsingCut(activeScreen, hwnd, windowsScalingFactor);
            }

            watch.Stop();
            logger.Debug("Screenshot capturing took " + watch.ElapsedMilliseconds);
            return screenshot;
        }

        /// <summary>
        /// Splits the behavior on single spaces and parses the second token with Enum.Parse, which
        /// accepts a member name or its numeric value; tokens after the second are ignored. A token
        /// that names no member makes Enum.Parse throw, and so does an empty token, as happens when
        /// two spaces separate the words.
        /// </summary>
        private ExternalImports.TernaryRasterOperations GetTernaryRasterOperations(string screenshotBehavior)
        {

            ExternalImports.TernaryRasterOperations raster;
            var behaviorAndTernaryRasterOperationsHex = screenshotBehavior.Split(' ');
            if (behaviorAndTernaryRasterOperationsHex.Length > 1)
            {
                raster = (ExternalImports.TernaryRasterOperations)Enum.Parse(typeof(ExternalImports.TernaryRasterOperations), behaviorAndTernaryRasterOperationsHex[1]);
            }
            else
            {

                raster = ExternalImports.TernaryRasterOperations.SRCCOPY;
            }

            return raster;

        }

        /// <summary>
        /// Asks the window to paint itself into the bitmap's device context with PrintWindow flags
        /// 0, so the window's content can be captured even if other windows cover it. The bitmap is
        /// sized to the window rectangle in 24bpp.
        /// </summary>
        private Screenshot CaptureAppWindowScreenshotUsingPrintWindow(IntPtr hwnd)
        {
            var winRectangle = WindowsGraphicsUtils.GetWindowRectangle(hwnd);
            var screenshotBitmap = new Bitmap(winRectangle.Width, winRectangle.Height, PixelFormat.Format24bppRgb);

            using (Graphics gFromImage = Graphics.FromImage(screenshotBitmap))
            {
                IntPtr hdcSrc = gFromImage.GetHdc();
                try
                {
                    ExternalImports.PrintWindow(hwnd, hdcSrc, 0);
                }
                finally
                {
                    // The HDC obtained from GetHdc has to be released before the Graphics object
                    // is disposed, so the release sits in finally.
                    gFromImage.ReleaseHdc(hdcSrc);
                }
            }

            return new Screenshot { Bitmap = screenshotBitmap };
        }

        /// <summary>
        /// Captures the whole active screen, maps the window rectangle into that screen's
        /// coordinates scaled by zoomRatio, and clones that region. A region that falls outside the
        /// screen bitmap makes Clone throw, which is logged and turned into a null result. Errors
        /// from the two calls before the try are not caught and propagate to the caller.
        /// </summary>
        private Screenshot CaptureAppWindowScreenshotUsingCut(Screen activeScreen, IntPtr hwnd, float zoomRatio)
        {
            var wholeScreenBitmap = ImageHelper.CaptureWholeScreen(activeScreen);
            var winRectangle = WindowsGraphicsUtils.GetWindowRectangle(hwnd);

            try
            {
                var rectRelativeToScreen = WindowsGraphicsUtils.BuildRectangleRelativeToActiveScreen(activeScreen, winRectangle, zoomRatio);

                return new Screenshot
                {
                    Bitmap = wholeScreenBitmap.Clone(rectRelativeToScreen, wholeScreenBitmap.PixelFormat)
                };

            }
            catch (Exception ex)
            {
                WriteCaptureScreenshotLogError(activeScreen, winRectangle, ex);
                return null;
            }
            finally
            {
                // Clone produced a separate Bitmap, so disposing the full-screen capture here
                // leaves the returned image intact, on success and on failure alike.
                wholeScreenBitmap?.Dispose();
            }
        }

        /// <summary>
        /// Reads whatever pixels are on screen inside the window rectangle, so the window is
        /// brought to the foreground first; anything still covering it would appear in the image.
        /// Any exception is logged and yields null.
        /// </summary>
        private Screenshot CaptureAppScreenshotUsingCopyFromScreen(Screen activeScreen, IntPtr hwnd)
        {
            ExternalImports.SetForegroundWindow(hwnd);

            var windowRect = WindowsGraphicsUtils.GetWindowRectangle(hwnd);

            var screenshotBitmap = new Bitmap(windowRect.Width, windowRect.Height, PixelFormat.Format24bppRgb);

            try
            {
                using (Graphics gFromImage = Graphics.FromImage(screenshotBitmap))
                {
                    gFromImage.CopyFromScreen(windowRect.Left, windowRect.Top, 0, 0, new Size(windowRect.Width, windowRect.Height), CopyPixelOperation.SourceCopy);
                }


                return new Screenshot { Bitmap = screenshotBitmap };

            }
            catch (Exception ex)
            {
                WriteCaptureScreenshotLogError(activeScreen, windowRect, ex);
                return null;
            }
        }

        /// <summary>
        /// Logs the window rectangle edges as passed in, under the label rectRelativeToScreen,
        /// together with the active screen bounds, so a window lying off the active screen shows up
        /// in the log.
        /// </summary>
        private void WriteCaptureScreenshotLogError(Screen activeScreen, Rectangle winRectangle, Exception e)
        {
            logger.ErrorException("Error occured while trying to cut the whole screen screenshot by window rectangle. " +
                $"rectRelativeToScreen: (l{winRectangle.Left},r{winRectangle.Right},t{winRectangle.Top},b{winRectangle.Bottom}) " +
                $"activeScreen bounds: (l{activeScreen.Bounds.Left},r{activeScreen.Bounds.Right},t{activeScreen.Bounds.Top},b{activeScreen.Bounds.Bottom})", e);
        }

        /// <summary>
        /// Copies the window DC into a compatible memory bitmap and converts that to a GDI+ Bitmap.
        /// If CreateCompatibleBitmap returns zero, the result is a Screenshot whose Bitmap is null
        /// rather than a null Screenshot, unlike the cut and CopyFromScreen paths.
        /// </summary>
        private Screenshot CaptureAppWindowScreenshotUsingBitBlt(IntPtr hwnd, ExternalImports.TernaryRasterOperations raster)
        {

            var windowRect = WindowsGraphicsUtils.GetWindowRectangle(hwnd);

            IntPtr targetDisplayContext = IntPtr.Zero;
            IntPtr sourceDisplayContext = IntPtr.Zero;
            IntPtr targetBitmapHandle = IntPtr.Zero;

            try
            {
                Bitmap screenshotBitmap = null;
                //Using gdi32.dll
                sourceDisplayContext = ExternalImports.GetWindowDC(hwnd);
                targetDisplayContext = ExternalImports.CreateCompatibleDC(sourceDisplayContext);
                //CreateCompatibleBitmap copies attributes from the specified device context (DC) into the bitmap, 
                //Copies the height, width, color format (color planes and bits per pixel) and resolution from the 
                //specified device context (DC) into the bitmap.
                targetBitmapHandle = ExternalImports.CreateCompatibleBitmap(sourceDisplayContext, windowRect.Width, windowRect.Height);

                if (targetBitmapHandle != IntPtr.Zero)
                {
                    //Selects the bitmap object into the specified device context (DC). The new object replaces the previous object of the same type.
                    IntPtr previousBitmap = ExternalImports.SelectObject(targetDisplayContext, targetBitmapHandle);
                    ExternalImports.BitBlt(targetDisplayContext, 0, 0, 
                        windowRect.Width, windowRect.Height, 
                        sourceDisplayContext, 0, 0, raster);
                    // Selecting the previous bitmap back detaches ours from the memory DC before
                    // it is copied and later deleted.
                    ExternalImports.SelectObject(targetDisplayContext, previousBitmap);
                    //Generates an Image from an Hbitmap 
                    screenshotBitmap = System.Drawing.Image.FromHbitmap(targetBitmapHandle);
                }

                return new Screenshot { Bitmap = screenshotBitmap };

            } finally
            {
                //Release DC and Dispose Values
                if (sourceDisplayContext != IntPtr.Zero)
                    ExternalImports.ReleaseDC(hwnd, sourceDisplayContext);
                // Each handle is freed by its matching call: ReleaseDC for the GetWindowDC result,
                // DeleteDC for the created DC, and DeleteObject for the bitmap. FromHbitmap made
                // its own copy, so deleting the GDI bitmap here does not affect the returned
                // Bitmap.
                if (targetDisplayContext != IntPtr.Zero)
                    ExternalImports.DeleteDC(targetDisplayContext);
                if (targetBitmapHandle != IntPtr.Zero)
                    ExternalImports.DeleteObject(targetBitmapHandle);
            }


        }

        /// <summary>
        /// Like the first BitBlt path, but it blits straight into the HDC of a 24bpp GDI+ bitmap,
        /// which needs no intermediate memory DC or HBITMAP. The window DC and the Graphics HDC are
        /// both released in finally.
        /// </summary>
        private Screenshot CaptureAppWindowScreenshotUsingBitBlt2(IntPtr hwnd, ExternalImports.TernaryRasterOperations raster)
        {

            var windowRect = WindowsGraphicsUtils.GetWindowRectangle(hwnd);
            var screenshotBitmap = new Bitmap(windowRect.Width, windowRect.Height, PixelFormat.Format24bppRgb);

            using (Graphics gFromImage = Graphics.FromImage(screenshotBitmap))
            {
                var sourceDisplayContext = ExternalImports.GetWindowDC(hwnd);

                IntPtr hdcSrc = gFromImage.GetHdc();
                try
                {
                    ExternalImports.BitBlt(hdcSrc, 0, 0, windowRect.Width, windowRect.Height, sourceDisplayContext, 0, 0, raster);
                }
                finally
                {
                    ExternalImports.ReleaseDC(hwnd, sourceDisplayContext);
                    gFromImage.ReleaseHdc(hdcSrc);
                }
            }

            return new Screenshot { Bitmap = screenshotBitmap };

        }

        /// <summary>
        /// Restores the window if it is minimized, captures it using the configured
        /// ScreenshotBehavior, and minimizes it again only if it was restored here. Unlike the
        /// default capture path, this requires WebContext.CurrentContext to be non-null.
        /// </summary>
        public Screenshot CaptureAppScreenshotWhenWindowMightBeMinimaized(IntPtr topHWnd)
        {
            int isMinimized = ExternalImports.IsIconic((int)topHWnd);
            bool restoredWindow = false;

            if (isMinimized.Equals(1))
            {
                ExternalImports.ShowWindow(topHWnd, ExternalImports.ShowWindowCommands.Restore);
                restoredWindow = true;
            }

            var screenshot = CaptureWindowScreenshot(topHWnd, WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.ScreenshotBehavior);

            if (restoredWindow)
                ExternalImports.ShowWindow(topHWnd, ExternalImports.ShowWindowCommands.ForceMinimize);

            return screenshot;
        }

        /// <summary>
        /// Each call writes a new file under a freshly generated name, then disposes the Bitmap, so
        /// the passed Screenshot's bitmap must not be used afterwards. Returns the path set by
        /// GetScreenshotPath.
        /// </summary>
        public string SaveScreenshotAndDisposeBitmap(Screenshot screenshot)
        {
            ImageHelper.SaveImageToFileIn24BppFormat(screenshot.Bitmap, GetScreenshotPath());
            if (screenshot.Bitmap != null)
            {
                screenshot.Bitmap.Dispose();
            }
            return FilePath;
        }

        /// <summary>
        /// Joins the directory, name and extension by plain concatenation, so the directory value
        /// must already end in a path separator. Creates the directory if it is missing, and sets
        /// ScreenshotName and FilePath as a side effect.
        /// </summary>
        private string GetScreenshotPath()
        {
            var currentRunWebRecorderScreenshotDirectory = PlayerDirectories.getInstance().CurrentRunWebRecorderScreenshotDirectory;
            ScreenshotName = GetScreenshotId();
            FilePath = currentRunWebRecorderScreenshotDirectory + ScreenshotName + ScreenshotFileExtension;

            if (!Directory.Exists(currentRunWebRecorderScreenshotDirectory))
            {
                Directory.CreateDirectory(currentRunWebRecorderScreenshotDirectory);
            }

            return FilePath;
        }

        /// <summary>
        /// Produces "Screenshot_" followed by a new GUID in its hyphenated form, so names don't
        /// collide across saves.
        /// </summary>
        public static string GetScreenshotId()
        {
            return string.Format(ScreenshotNameTemplate, Guid.NewGuid());
        }

        /// <summary>
        /// Trims ComparisonMarginLength pixels from every side of both images before scoring. For
        /// example, a 100x50 image becomes its 96x46 interior starting at (2,2), while a
        /// 4-pixel-wide image is compared uncut.
        /// </summary>
        public bool IsSimilar(Bitmap image1, Bitmap image2, bool highSimilarity)
        {
            Bitmap imageToCalculation1 = CutImageAccordingToComparisonMarginLength(image1);
            Bitmap imageToCalculation2 = CutImageAccordingToComparisonMarginLength(image2);

            return IsSimilarForSameSizeImages(imageToCalculation1, imageToCalculation2, highSimilarity);
        }        

        /// <summary>
        /// True when the width is at least 2*5+1 = 11 pixels. Check this before
        /// SimilarTextInputControlsEdges, whose 5-pixel-wide clone throws on narrower images.
        /// </summary>
        public bool AreTextInputControlEdgesAvailable(Bitmap textInputControlImage)
        {
            return AreMarginsAvailable(textInputControlImage.Width, TextInputControlEdgeLength);
        }

        /// <summary>
        /// Compares only the leftmost 5-pixel column strip of each control at the normal threshold.
        /// IsSimilar then trims that strip again: 5 &gt;= 2*2+1, so a 5xH strip becomes 1x(H-4).
        /// </summary>
        public bool SimilarTextInputControlsEdges(Bitmap textInputControlImage1, Bitmap textInputControlImage2)
        {
            Bitmap textInputControlEdge1 = GetTextInputControlLeftEdge(textInputControlImage1);
            Bitmap textInputControlEdge2 = GetTextInputControlLeftEdge(textInputControlImage2);

            return IsSimilar(textInputControlEdge1, textInputControlEdge2, false);
        }

        private Bitmap GetTextInputControlLeftEdge(Bitmap textInputControlImage)
        {
            Rectangle leftEdgeRectangle = new Rectangle(0, 0, TextInputControlEdgeLength, textInputControlImage.Height);

            return textInputControlImage.Clone(leftEdgeRectangle, textInputControlImage.PixelFormat);
        }

        /// <summary>
        /// With images of equal size the template can sit at only one offset, so the first entry is
        /// the single score that decides the result.
        /// </summary>
        private bool IsSimilarForSameSizeImages(Bitmap image1, Bitmap image2, bool highSimilarity)
        {
            float minSimilarity = MinimumSimilarity;
            if (highSimilarity)
            {
                minSimilarity = MinimumSimilarityWebFallback;
            }

            TemplateMatch[] matchings = CalculateSimilarity(image1, image2);

            // An empty result, which occurs when the score falls below the matcher's 0.5 floor,
            // counts as not similar.
            return (matchings.Length != 0) && (matchings[0].Similarity > minSimilarity);
        }

        /// <summary>
        /// Grayscale comes first because the Otsu threshold works on 8bpp grayscale images.
        /// Thresholding then reduces each image to black and white, and edge detection keeps only
        /// boundaries, so small color shifts matter less. The grayscale weights are for red, green
        /// and blue respectively. The matcher reports only positions scoring at least 0.5.
        /// </summary>
        private TemplateMatch[] CalculateSimilarity(Bitmap image1, Bitmap image2)
        {
            //By Using Edges detection.
            Edges filterEdge = new Edges();

            //GreyScaling
            Grayscale grayscaleFilter = new Grayscale(0.2125, 0.7154, 0.0721);

            //Using OTSU threshold converstion (to reduce color differences)
            OtsuThreshold filterThreshold = new OtsuThreshold();

            //CompareUsingMatched
            ExhaustiveTemplateMatching templateMatching = new ExhaustiveTemplateMatching(0.5f);

            // The filters return new images, so the inputs are never modified even when the
            // trimming step passed them through uncut.
            Bitmap imageToCalculation1 = CloneImageToCompare(image1);
            Bitmap imageToCalculation2 = CloneImageToCompare(image2);

            //Using filters:
            imageToCalculation1 = grayscaleFilter.Apply(imageToCalculation1);
            imageToCalculation2 = grayscaleFilter.Apply(imageToCalculation2);

            imageToCalculation1 = filterThreshold.Apply(imageToCalculation1);
            imageToCalculation2 = filterThreshold.Apply(imageToCalculation2);

            imageToCalculation1 = filterEdge.Apply(imageToCalculation1);
            imageToCalculation2 = filterEdge.Apply(imageToCalculation2);

            //Calculate the similarity from the filtered images:
            return templateMatching.ProcessImage(imageToCalculation1, imageToCalculation2);
        }

        /// <summary>
        /// Cuts only when both dimensions pass AreMarginsAvailable; otherwise the same Bitmap
        /// instance is returned, not a copy.
        /// </summary>
        private Bitmap CutImageAccordingToComparisonMarginLength(Bitmap sourceImage)
        {           
            if (AreMarginsAvailable(sourceImage.Width, ComparisonMarginLength) &&
                AreMarginsAvailable(sourceImage.Height, ComparisonMarginLength)) 
            {
                int newWidth = (sourceImage.Width - 2 * ComparisonMarginLength);
                int newHeight = (sourceImage.Height - 2 * ComparisonMarginLength);
                return sourceImage.Clone(new Rectangle(ComparisonMarginLength, ComparisonMarginLength, newWidth, newHeight), sourceImage.PixelFormat);
            }                                   

            return sourceImage;
        }

        private Bitmap CloneImageToCompare(Bitmap sourceImage)
        {
            return sourceImage.Clone(new Rectangle(0, 0, sourceImage.Width, sourceImage.Height), sourceImage.PixelFormat);
        }

        /// <summary>
        /// Requires room for both margins plus at least one pixel. For a 2-pixel margin that is 5
        /// pixels, which leaves a 1-pixel result.
        /// </summary>
        private bool AreMarginsAvailable(int elementLength, int marginLength)
        {
            int minimumLength = 2 * marginLength + 1;

            return elementLength >= minimumLength;
        }

        /// <summary>
        /// Gets the cut for image.
        /// </summary>
        /// <param name="screenshot">The screenshot.</param>
        /// <param name="rectangle">The rectangle.</param>
        /// <returns>Returns the image cut.</returns>
        public Bitmap GetScreenshotSection(Bitmap screenshot, Rectangle? rectangle)
        {
            // Returns null for a missing rectangle or one with zero width or height. Otherwise it
            // returns a 24bpp copy of the region, and Clone throws if the region lies outside the
            // screenshot.
            if (rectangle == null || rectangle.Value.Width == 0 || rectangle.Value.Height == 0)
                return null;

            return screenshot.Clone(rectangle.Value, PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// Despite the name, this loads the saved file back into screenshot.Bitmap. It makes up to
        /// 5 attempts with a 2-second pause after each failure, about 10 seconds at worst. After
        /// the last failure it returns without throwing and leaves Bitmap unchanged, and a missing
        /// path or file means nothing happens.
        /// </summary>
        public static void UploadScreenshotImage(Screenshot screenshot)
        {
            if (!string.IsNullOrEmpty(screenshot.Path) && File.Exists(screenshot.Path))
            {
                var attempts = 5;
                for (var i = 0; i < attempts; i++)
                {
                    try
                    {
                        // File.Open with only a mode opens for read-write with no sharing, so it
                        // fails while another process holds the file; that failure is what the
                        // retry loop waits out.
                        using (var fs = File.Open(screenshot.Path, FileMode.Open))
                        {
                            // A Bitmap built from a stream needs that stream for its whole
                            // lifetime, so the file is copied into a MemoryStream that stays open.
                            // This lets the file handle close when the using block ends.
                            var ms = new MemoryStream();
                            fs.CopyTo(ms);
                            screenshot.Bitmap = new Bitmap(ms);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Warn(ex);
                        Thread.Sleep(2000);
                        continue;
                    }
                    break;
                }
            }
        }
    }
}
