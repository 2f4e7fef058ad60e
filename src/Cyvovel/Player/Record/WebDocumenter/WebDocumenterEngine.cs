/*
 * Wraps a web recorder resolved from the IoC container and turns the steps it emits into a stored
 * recording with screenshots. The constructor resolves and initializes the recorder.
 * StartRecording prepares a working folder, may redirect some Internet Explorer tabs and end a
 * process tree, then starts the recorder and subscribes to its step queue. Each emitted step goes
 * through HandleNewUserActionGroupMessage, which keeps the step, attaches a marked activity
 * screenshot and gives the previous step an expected screenshot. StopRecording detaches, filters
 * the kept steps and writes them as XML, which FillRecordingDataEntryList later reads back. The
 * isPaused flag serves as both the paused and the stopped state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using NLog;
using EvleVio.Localization;
using WeltaRa;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Utils;
using WeltaRa.Utils.Concurrency;
using WeltaRa.Utils.Image;
using WeltaRa.Utils.win;
using WeltaRa.VB;
using Cyvovel.Model;
using Cyvovel.Player.Runner;
using Cyvovel.Player.Screenshot;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using CyvovelPlayer.Wpf.Events;
using SHDocVw;
using WebRecorder;
using WebRecorder.Utils;
using WebRecorderUtils;

namespace Cyvovel.Player.Record.WebDocumenter
{
    public class WebDocumenterEngine : IRecorderEngine
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts with a backslash because FillRecordingDataEntryList appends it to workingFolder
        /// by plain string concatenation. The same value is passed to GenerateModelXml, so the file
        /// that is written and the file that is read stay the same.
        /// </summary>
        private static string xmlFilename = "\\webDocumenter.xml";
        /// <summary>
        /// Set only when StartRecording runs while not paused, and cleared only by ShutDown.
        /// Pausing leaves it true, so ResumeRecording can tell a paused session from one that never
        /// started.
        /// </summary>
        private bool isRecorderStarted;

        private string workingFolder;
        /// <summary>
        /// Grows with every step the recorder emits and is never cleared here. StopRecording
        /// filters it in place, so after a pause it holds the filtered steps plus any steps that
        /// arrive after resuming.
        /// </summary>
        private List<WebStep> webSteps;
        private readonly IRecordersDomains recordersDomains;
        private IWebStepsFilter webStepsFilter = new WebStepsFilter();
        private PlayerWebRecorderDebuggerController debuggerController;
        /// <summary>
        /// True means no steps are being captured. It can come in true from the constructor, and
        /// StopRecording sets it on every real stop.
        /// </summary>
        private bool isPaused;
        private bool isRecordOracleWeb;
        private ScreenshotsManager screenshotsManager = new ScreenshotsManager();
        /// <summary>
        /// Passed to WebRecorder.Stop. StopRecordingFromRecordInProgress turns it off only for the
        /// duration of its own StopRecording call.
        /// </summary>
        private bool isGenerateStopEvent = true;

        /// <summary>
        /// ClickX, ClickY, Height and Width carry a mark's geometry from an ignored dev-key action
        /// to a later dev-key action that is not ignored. They are instance fields, so the values
        /// persist across steps and across calls to BuildDrawInformationList.
        /// </summary>
        public int ClickX = 0;
        public int ClickY = 0;
        public int Height = 0;
        public int Width = 0;

        public WebRecorderBlackWhiteState BlackWhiteState { get; set; }

        public WebDocumenterEngine(IRecordersDomains recordersDomains, bool isPaused, WebRecorderBlackWhiteState blackWhiteState, bool isRecordOracleWeb)
        {
            webSteps = new List<WebStep>();
            this.recordersDomains = recordersDomains;
            this.isPaused = isPaused;
            this.isRecordOracleWeb = isRecordOracleWeb;
            this.BlackWhiteState = blackWhiteState;

            logger.Info("Creating the web recorder instance");
            // The resolved IWebRecorder is cast to the concrete WebRecorder type, so the container
            // has to return that implementation for construction to succeed.
            WebRecorder = (WebRecorder.WebRecorder)WeltaRa.IoC.IocContainer.Container.Resolve<IWebRecorder>();
            WebRecorder.Initialize(BlackWhiteState);
        }

        #region Properties

        public WebRecorder.WebRecorder WebRecorder { get; private set; }

        public bool IsRecorderStarted
        {
            get { return isRecorderStarted; }
        }

        /// <summary>
        /// Created on first access and then reused. StopRecording and ResumeRecording only stop or
        /// resume a controller that has already been created through this getter.
        /// </summary>
        public PlayerWebRecorderDebuggerController DebuggerController
        {
            get
            {
                if (debuggerController == null)
                {
                    debuggerController = new PlayerWebRecorderDebuggerController(WebRecorder);
                }
                return debuggerController;
            }
        }

        public bool DebugModeEnabled
        {
            // Read from the current web context on every access, so it reflects the configuration
            // in effect at call time.
            get { return WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.DebugModeEnabled; }
        }

        #endregion

        #region Public Methods

        #region Implements IRecorder

        public void StartRecording()
        {
            logger.Debug("StartRecording");

            // An engine constructed paused starts nothing here, and isRecorderStarted stays false.
            // A later ResumeRecording clears isPaused and calls this method again.
            if (!isPaused)
            {
                isRecorderStarted = true;

                try
                {
                    CreateWorkingFolder();
                    // Tabs are redirected and the process tree is ended only under a black-list or
                    // white-list record status, and only while the Oracle Java UTB option is off.
                    if ((BlackWhiteState.RecordStatus == WebDocumenterStatus.Black_List ||
                        BlackWhiteState.RecordStatus == WebDocumenterStatus.White_List) && !PlayerAppContext.GetInstance().IsOracleJavaUtbEnabled)
                    {
                        closeOracleApplet(BlackWhiteState);
                    }


                    WebRecorder.Start();

                    // The handler is attached only after Start succeeds. StopRecording detaches it
                    // and ResumeRecording attaches it again, so each stop has to be paired with
                    // one resume to avoid duplicate handling.
                    WebRecorder.StepQueue.ProcessEntityEvent += HandleNewUserActionGroupMessage;
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Failed to start Web Recorder", ex);
                    // Any failure while creating the folder, closing applets or starting is
                    // rethrown as StartRecordingException. isRecorderStarted has already been set
                    // by this point and stays true.
                    throw new StartRecordingException("Failed to start Web Recorder", RecordingSystemType.WEB_RECORDER, ex);
                }
                // Reached only when the start block did not throw. The engine is registered
                // together with the IE window information.
                recordersDomains.AddToDomain(this, WinUtils.IeWindowInfo);
            }
            else
            {
                logger.Debug("Web recorder is not activated");
            }

            // Runs whether or not the recorder was started. A failure to create the status file is
            // logged and does not stop the start.
            if (isRecordOracleWeb)
            {
                try
                {
                    File.Create(PlayerDirectories.getInstance().getOracleRecorderStatusFileName());
                } 
                catch (Exception ex)
                {
                    logger.Info("Will not record oracle forms");
                }
            }

        }

        /// <summary>
        /// Goes through each URL in the list. For every IE window that FindIEsByUrl returns, it
        /// navigates that window to the root of its current address. Afterwards it ends the named
        /// process tree, even when the list is null. Any exception in the whole sequence is logged
        /// and not rethrown.
        /// </summary>
        private void closeOracleApplet(WebRecorderBlackWhiteState BlackWhiteState)
        {
            try
            {
                if (BlackWhiteState != null && BlackWhiteState.UrlList != null)
                {
                    foreach (Uri oracleUrl in BlackWhiteState.UrlList)
                    {
                        foreach (InternetExplorer oracleIE in FindIEsByUrl(oracleUrl.Host))
                        {
                            string url = "";

                            try
                            {
                                InternetExplorer ie = oracleIE;
                                Uri uri = new Uri(ie.LocationURL.ToString());
                                string protocol = uri.Scheme ?? "";
                                string authority = uri.Authority ?? "";
                                url = protocol + "://" + authority;
                                logger.Info("Found a IE Tab that we think is an old oracle forms, redirecting to: " + url);
                                IEExplorerUtils.NavigateExplorer(ref ie, url);
                            }
                            catch (Exception ex)
                            {
                                // A failure on one window is logged, and the loop moves on to the
                                // remaining windows.
                                logger.Warn("Failed to redirect to " + url);
                            }
                        }
                    }
                }

                ProcessUtilities.KillProcessTree("jp2launcher.exe");
            }
            catch (Exception ex)
            {
                logger.ErrorException("error closing oracle", ex);
            }
        }

        /// <summary>
        /// Enumerates every shell window. It keeps the ones whose executable name, lower-cased and
        /// without extension, is "iexplore" and whose current URL contains "/forms/" or
        /// "/frmservlet/". If no window matches, the list comes back empty.
        /// </summary>
        private List<InternetExplorer> FindIEsByUrl(string homePageUrl)
        {
            
            List<InternetExplorer> IEs = new List<InternetExplorer>();

            var shell = new ShellWindows();

            foreach (InternetExplorer window in shell)
            {
                if (Path.GetFileNameWithoutExtension(window.FullName).ToLower().Equals("iexplore"))
                {
                    string url = window.LocationURL.ToString();
                    // we only need the window that contains a certain url which is the url expected
                    if (url.Contains("/forms/") || url.Contains("/frmservlet/"))
                    {
                        logger.Debug("Going to close Web Page: " + url);
                        IEs.Add(window);
                    }
                    else
                    {
                        logger.Debug("Not going to close Web Page: " + url);
                    }
                }
            }
            return IEs;
        }

        /// <summary>
        /// Restarts the session, keeping the paused state it had before.
        /// </summary>
        public void RestartRecording()
        {
            logger.Debug("RestartRecording");

            // The running state is captured before stopping, because StopRecording sets isPaused
            // to true. A session that was paused stays paused, and StartRecording then does only
            // the Oracle status-file work. Steps collected earlier are kept.
            bool wasRunning = isRecorderStarted && !isPaused;
            StopRecording(false);
            if (wasRunning)
            {
                isPaused = false;
            }
            StartRecording();
        }

        /// <summary>
        /// Acts only while started and not paused. The order is: stop the recorder, detach the step
        /// handler, stop the debugger, mark the engine paused, filter the steps, then write the
        /// XML. The file is rewritten on every stop, pauses included, so it always holds every step
        /// collected so far.
        /// </summary>
        public void StopRecording(bool keepRecord)
        {
            logger.Debug("StopRecording. keepRecord = " + keepRecord);

            if (isRecorderStarted && !isPaused)
            {
                if (WebRecorder != null)
                {
                    WebRecorder.Stop(true, isGenerateStopEvent);
                    WebRecorder.StepQueue.ProcessEntityEvent -= HandleNewUserActionGroupMessage;
                }

                if (debuggerController != null)
                {
                    debuggerController.Stop();
                }

                isPaused = true;

                // The three filters run in sequence and change the shared list in place. Later
                // GetRecordingValidity and GetAllStepsScreenshots calls therefore see the filtered
                // steps.
                webStepsFilter.filter(webSteps);
                webStepsFilter.FilterSystemMessages(webSteps);
                webStepsFilter.RemoveEmptySteps(webSteps);

                WebReportGenerator.GenerateModelXml(null, workingFolder, webSteps, xmlFilename);
            }
            else
            {
                logger.Debug("engine is already stopped.");
            }
        }

        /// <summary>
        /// Stops without raising the recorder's stop event, then turns the flag back on so later
        /// stops raise it again.
        /// </summary>
        public void StopRecordingFromRecordInProgress(bool keepRecord)
        {
            if (isRecorderStarted && !isPaused)
            {
                isGenerateStopEvent = false;
                StopRecording(keepRecord);
                isGenerateStopEvent = true;
            }
            else
            {
                logger.Debug("engine is already stopped.");
            }
        }

        public void FillUploadLogRequest(UploadLogRequest req)
        {
            logger.Info("FillUploadLogRequest");
        }

        /// <summary>
        /// Adds at most one entry. It returns without adding anything when no steps were collected.
        /// It reads the XML that StopRecording wrote. If the read fails or returns an empty string,
        /// only a warning is logged. An out-of-memory error ends the application.
        /// </summary>
        public void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList)
        {
            logger.Debug("Start FillRecordingDataEntryList()");

            if (IsNothingRecorded())
            {
                return;
            }

            string webDocumenterFile = workingFolder + xmlFilename;

            string guiRecordXml = string.Empty;
            try
            {
                // The file path is workingFolder plus xmlFilename. This assumes StartRecording has
                // set workingFolder and StopRecording has written the file.
                guiRecordXml = IOUtil.ReadUtf8File(webDocumenterFile, "web-documenter");
            }
            catch (OutOfMemoryException e)
            {
                HandleOutOfMemoryExceptionAndExitApp(e);
            }
            catch (Exception e)
            {
                logger.ErrorException("error while reading web-documenter file", e);
            }
            if (string.IsNullOrEmpty(guiRecordXml))
            {
                logger.Warn("No web recording was read. A data entry will not be created for web recorder.");
            }
            else
            {
                RecordingDataEntry dataEntry = new RecordingDataEntry();
                dataEntry.recSysType = RecordingSystemType.WEB_RECORDER;
                // The entry is always marked SUCCESS once some XML was read.
                GuiSessionStatus status = GuiSessionStatus.SUCCESS;
                dataEntry.sessionStatus = status.ToString();
                dataEntry.guiRecordXml = guiRecordXml;
                logger.Info("finished reading recording data from files");
                recordingDataEntryList.Add(dataEntry);
                logger.Info("End FillRecordingDataEntryList()");
            }

        }

        /// <summary>
        /// Logs the error and sends an out-of-memory message-box event through the MVVM Light
        /// messenger. It then ends the process with exit code 0, so no caller code runs after it.
        /// </summary>
        private void HandleOutOfMemoryExceptionAndExitApp(OutOfMemoryException e)
        {
            logger.ErrorException("memory exception while reading web-documenter file", e);
            Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None,
                CyvovelStrings.OutOfMemoryMsgTitle, CyvovelStrings.OutOfMemoryMsgBody, CyvovelStrings.Close, null, "https://support.example/1045341931"));
            Environment.Exit(0);
        }

        private bool IsNothingRecorded()
        {
            return webSteps.Count == 0;
        }

        public void CancelRecording()
        {
            logger.Debug("CancelRecording");
            StopRecording(false);
        }

        public void FocusRecordedWindow()
        {
        }

        /// <summary>
        /// The recording is valid exactly when the step list is not empty. Otherwise it is invalid,
        /// with a single localized error message.
        /// </summary>
        public RecordingValidity GetRecordingValidity()
        {
            RecordingValidity validity;

            if (webSteps.Count != 0)
            {
                validity = RecordingValidity.createValid();
                logger.Info("GetRecordingValidity(). record is valid");
            }
            else
            {
                List<String> errorsObject = new List<string>();
                errorsObject.Add(CyvovelStrings.NoStepToDisplay);
                validity = RecordingValidity.createInvalid(errorsObject);
                logger.Warn("GetRecordingValidity(). record is not valid. No Steps Were Recorded to display.");
            }

            return validity;
        }

        public void RegisterStartProcessing(EventHandler<EventArgs> eventHandler)
        {
        }

        public void RegisterEndProcessing(EventHandler<EventArgs> eventHandler)
        {
        }

        public void RegisterCurrentRecordedScreenChange(EventHandler<ScreenChangedEventArgs> eventHandler)
        {
        }

        public void RegisterUnexpectedRecordingTermination(EventHandler<TerminateEventArgs> eventHandler)
        {
            /// Not Handled
        }

        /// <summary>
        /// Only clears the started flag. After this, StopRecording treats the engine as already
        /// stopped, and ResumeRecording on a paused engine calls StartRecording instead of
        /// resuming.
        /// </summary>
        public void ShutDown()
        {
            logger.Debug("ShutDown");
            isRecorderStarted = false;

        }

        
        public string GetCurrentRecordedScreenDesc()
        {
            return null;
        }
        #endregion

        #region Web Stuff

        /// <summary>
        /// The step is added before the screenshot work on purpose.
        /// HandlePreviousExpectedScreenshot relies on the current step being last, so that the
        /// previous step sits at Count - 2.
        /// </summary>
        private void HandleNewUserActionGroupMessage(WebStep webStep)
        {
            webSteps.Add(webStep);
            HandleActivityScreenshot(webStep);
            HandlePreviousExpectedScreenshot(webStep);
        }

        /// <summary>
        /// Takes the screenshot of the last action that is not ignored, then clones it and gives
        /// the clone a new id. It draws marks for the step's actions on the clone and points the
        /// clone at the marked file. Without such a screenshot, only a warning is logged.
        /// </summary>
        private void HandleActivityScreenshot(WebStep webStep)
        {
            Cyvovel.Model.Screenshot activityScreenshot = GetLastNonIgnoreWebActionScreenshot(webStep);
            if (activityScreenshot != null)
            {
                webStep.ActivityScreenshot = activityScreenshot.Clone();
                InitializeClonedScreenshot(webStep.ActivityScreenshot);

                try
                {
                    List<DrawInformation> drawInformationList = BuildDrawInformationList(webStep.WebActions);
                    webStep.ActivityScreenshot.Path = CreateAndSaveMarkedScreenshot(webStep.ActivityScreenshot.Path, drawInformationList);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Failed to create marked screenshot for web step " + webStep, ex);
                }
                finally
                {
                    // The enqueue sits in finally, so a clone whose marking failed is still
                    // queued, keeping its unmarked path.
                    GlobalScreenshotQueue.BlockingQueue.EnqueueItem(webStep.ActivityScreenshot);
                }
            }
            else
            {
                logger.Warn("HandleActivityScreenshot - Activity screenshot of webStep is null");
            }
        }

        /// <summary>
        /// Returns null when the step has no actions or every action is ignored. It may also return
        /// null when that action's raw event has no screenshot.
        /// </summary>
        private Cyvovel.Model.Screenshot GetLastNonIgnoreWebActionScreenshot(WebStep webStep)
        {
            Cyvovel.Model.Screenshot lastWebActionScreenshot = null;

            WebAction lastRelevantWebAction = webStep.WebActions.LastOrDefault(webAction => !webAction.IgnoreRule);
            if (lastRelevantWebAction != null)
            {
                lastWebActionScreenshot = lastRelevantWebAction.RawEvent.Screenshot;
            }
            return lastWebActionScreenshot;
        }

        /// <summary>
        /// Sets the previous step's expected screenshot from the first action of the current step,
        /// so the first step receives one only when a second step arrives. Nothing is taken when
        /// the previous step's last action, or that action's raw event, is missing. Nothing is
        /// taken either when that raw event is the last-window event.
        /// </summary>
        private void HandlePreviousExpectedScreenshot(WebStep currentWebStep)
        {
            if (webSteps.Count > 1)
            {
                WebAction currentFirstWebAction = currentWebStep.WebActions.FirstOrDefault();

                if (currentFirstWebAction != null)
                {
                    bool isNecessaryToTakeExpectedScreenshot = false;                        
                    WebStep previousWebStep = webSteps[webSteps.Count - 2];

                    if (previousWebStep.LastWebAction != null
                        && previousWebStep.LastWebAction.RawEvent != null
                        && previousWebStep.LastWebAction.RawEvent.RawEventType != EventListener.Common.EventListenerConsts.LAST_WINDOW_EVENT)
                    {
                        isNecessaryToTakeExpectedScreenshot = true;
                    }

                    if (isNecessaryToTakeExpectedScreenshot)
                    {
                        Cyvovel.Model.Screenshot expectedScreenshot = null;
                        // The first-input-event screenshot is preferred when one exists. Otherwise
                        // the action's general screenshot is used.
                        if (currentFirstWebAction.RawEvent.FirstInputEventScreenshot != null)
                        {
                            expectedScreenshot = currentFirstWebAction.RawEvent.FirstInputEventScreenshot.Clone();
                        }
                        else
                        {
                            expectedScreenshot = currentFirstWebAction.RawEvent.Screenshot.Clone();
                        }
                        InitializeClonedScreenshot(expectedScreenshot);
                        
                        // A clone that has no path yet is saved here, and the returned path is
                        // stored on the clone before it is queued.
                        if (expectedScreenshot.Path == null)
                        {
                            expectedScreenshot.Path = screenshotsManager.SaveScreenshotAndDisposeBitmap(expectedScreenshot);
                        }
                        GlobalScreenshotQueue.BlockingQueue.EnqueueItem(expectedScreenshot);
                        previousWebStep.ExpectedScreenshot = expectedScreenshot;
                    }
                }
                else
                {
                    logger.Warn("HandlePreviousExpectedScreenshot - First web action screenshot of webStep is null");
                }
            }
        }

        /// <summary>
        /// Gives a cloned screenshot its own id and the current group id, falling back to an empty
        /// string when there is no screenshot handler. It also sets the active runner's uid, then
        /// uploads the image. It rewrites the clone's path and saves the bitmap there in 24 bpp
        /// format.
        /// </summary>
        private void InitializeClonedScreenshot(Cyvovel.Model.Screenshot clonedScreenshot)
        {
            // The old id has to be captured before it is overwritten, because the path rewrite
            // replaces it. For example, old id abc1 and new id def2 turn "...\abc1.png" into
            // "...\def2.png".
            string previousScreenshotId = clonedScreenshot.ScreenshotId;
            clonedScreenshot.ScreenshotId = ScreenshotsManager.GetScreenshotId();
            string screenshotGroupId = RecorderMgr.getInstance().ScreenshotHandler != null ? RecorderMgr.getInstance().ScreenshotHandler.ScreenshotGroupId : "";
            clonedScreenshot.ScreenshotGroupId = screenshotGroupId;
            clonedScreenshot.Uid = GuiRunner.ActiveRunner.Context.Uid;

            ScreenshotsManager.UploadScreenshotImage(clonedScreenshot);

            // The clone's path is derived by swapping the old id for the new one. This relies on
            // the old id appearing in the source path, and every occurrence of it is replaced. A
            // screenshot never saved has no path; the caller saves it.
            if (clonedScreenshot.Path != null)
            {
                clonedScreenshot.Path = clonedScreenshot.Path.Replace(previousScreenshotId, clonedScreenshot.ScreenshotId);
                ImageHelper.SaveImageToFileIn24BppFormat(clonedScreenshot.Bitmap, clonedScreenshot.Path);
            }
        }

        /// <summary>
        /// Draws the given marks onto the image at the path and saves the result next to it with a
        /// "_marked" suffix. For example, "C:\shots\s1.png" gives "C:\shots\s1_marked.png". The
        /// returned path replaces the activity screenshot's path, and the elapsed time and the
        /// number of marks are logged.
        /// </summary>
        public string CreateAndSaveMarkedScreenshot(string path, List<DrawInformation> drawInformationList)
        {
            Stopwatch markedScreenshotTimer = Stopwatch.StartNew();

            MarkedImageGenerator markedImageGenerator = new MarkedImageGenerator(new MarkedImageConfiguration());
            Bitmap markedImage = markedImageGenerator.BuildMarkedImage(path, drawInformationList);

            string screenshotFolder = System.IO.Path.GetDirectoryName(path);
            // Replace removes every ".png" in the file name, so "a.png.png" would become
            // "a_marked.png".
            string screenshotName = System.IO.Path.GetFileName(path).Replace(".png", "");
            string finalMarkedScreenshotPath = System.IO.Path.Combine(screenshotFolder, screenshotName + "_marked.png");
            ImageHelper.SaveImageToFileIn24BppFormat(markedImage, finalMarkedScreenshotPath);

            if (markedImage != null)
            {
                markedImage.Dispose();
            }

            markedScreenshotTimer.Stop();
            logger.Info(string.Format("*Time* CreateAndSaveMarkedScreenshot: {0}. Number of marks: {1} ", markedScreenshotTimer.Elapsed, drawInformationList.Count));

            return finalMarkedScreenshotPath;
        }

        /// <summary>
        /// Numbers the actions and collects their marks. GroupField actions are skipped completely.
        /// Ignored and system-message actions get neither a number nor a mark. Navigation actions
        /// get a number but no mark. For example, click, ignored, navigate and type give click 1
        /// (marked), navigate 2 (unmarked) and type 3 (marked).
        /// </summary>
        private List<DrawInformation> BuildDrawInformationList(List<WebAction> webUserActions)
        {
            int indexOfAction = 1;
            List<DrawInformation> webDrawInformationList = new List<DrawInformation>();
            WebRecorder.Utils.WebDrawInformationConverter webDrawInformationConverter = new WebRecorder.Utils.WebDrawInformationConverter();
            ActionLocation previousActionLocation = null;

            foreach (WebAction webUserAction in webUserActions)
            {
                if (webUserAction.webActionType != "GroupField")
                {
                    try
                    {
                        var webDrawInformation = (DrawInformation)null;
                        // An action marked to skip step-breaking logic is converted relative to
                        // the previous action's location, but only once a previous location
                        // exists.
                        if (webUserAction.SkipMeInStepBreakingLogics && previousActionLocation != null)
                            webDrawInformation = webDrawInformationConverter.ConvertToDrawInformation(webUserAction, indexOfAction, previousActionLocation);
                        else
                            webDrawInformation = webDrawInformationConverter.ConvertToDrawInformation(webUserAction, indexOfAction, null);

                        // Ignored and system-message actions reach this line before the continue
                        // below, so they still update the location that later actions are placed
                        // relative to.
                        if (webDrawInformation != null)
                            previousActionLocation = webDrawInformation.Location;

                        // An ignored dev-key action records its geometry. The next dev-key action
                        // that is not ignored then takes that geometry in place of its own.
                        if (webUserAction.DevKey && webUserAction.IgnoreRule)
                  	    {
                            ClickX = webDrawInformation.Location.X;
                            ClickY = webDrawInformation.Location.Y;
                            Height = webDrawInformation.Height;
                            Width = webDrawInformation.Width;
                        }
                        if (webUserAction.DevKey && !webUserAction.IgnoreRule)
                        {
                            webDrawInformation.Location.X = ClickX;
                            webDrawInformation.Location.Y = ClickY;
                            webDrawInformation.Height = Height;
                            webDrawInformation.Width = Width;
                        }


                        if (webUserAction.IgnoreRule || webUserAction.IsSystemMessageAction)
                        {
                            continue;
                        }

                        if (webDrawInformation != null && !webUserAction.IsNavigationAction)
                        {
                            webDrawInformationList.Add(webDrawInformation);
                        }

                        // The number is assigned only after every earlier step has succeeded. An
                        // action whose conversion throws is logged, gets no number and does not
                        // use up an index.
                        webUserAction.NumberInStep = indexOfAction;
                        indexOfAction++;
                    }
                    catch (Exception ex)
                    {
                        logger.ErrorException("Failed to draw information for user Action " + webUserAction, ex);
                    }
                }
            }

            return webDrawInformationList;
        }

        /// <summary>
        /// The folder sits under the current run's recorder directory. CreateDirectory leaves an
        /// existing folder as it is, so restarting reuses the same place.
        /// </summary>
        private void CreateWorkingFolder()
        {
            String currentRecorderDir = PlayerDirectories.getInstance().CurrentRunRecorderDir;
            workingFolder = System.IO.Path.Combine(currentRecorderDir, "WebDocumenterWorkingDir");
            Directory.CreateDirectory(workingFolder);
        }

        

        /// <summary>
        /// The stop runs on a new thread and this method returns at once. IsPaused reports true
        /// only after that thread has reached the point where StopRecording sets the flag.
        /// </summary>
        public void PauseRecording()
        {
            Thread stopRecordingThread = new Thread(this.StopRecordingFromPause);
            stopRecordingThread.Start();
        }

        private void StopRecordingFromPause()
        {
            StopRecording(false); 
        }

        /// <summary>
        /// The same as PauseRecording, except the background stop suppresses the recorder's stop
        /// event.
        /// </summary>
        public void PauseRecordingFromRecordingInProgress()
        {
            Thread stopRecordingThread = new Thread(this.StopRecordingFromPauseFromRecordingInProgress);
            stopRecordingThread.Start();
        }

        private void StopRecordingFromPauseFromRecordingInProgress()
        {
            StopRecordingFromRecordInProgress(false);
        }

        /// <summary>
        /// A paused engine that has already started resumes the recorder, reattaches the step
        /// handler and resumes an existing debugger. A paused engine that never started is started
        /// now. When the engine is not paused, a black-list status is switched to white-list on the
        /// recorder only, and BlackWhiteState is left unchanged.
        /// </summary>
        public void ResumeRecording()
        {
            if (isPaused)
            {
                isPaused = false;
                if (isRecorderStarted)
                {
                    WebRecorder.Resume();
                    WebRecorder.StepQueue.ProcessEntityEvent += HandleNewUserActionGroupMessage;
                    if (debuggerController != null)
                    {
                        debuggerController.Resume();
                    }
                }
                else
                {
                    StartRecording();
                }
            }
            else
            { 
                if (BlackWhiteState.RecordStatus == WebDocumenterStatus.Black_List)
                    WebRecorder.UpdateWebDocumenterStatus(WebDocumenterStatus.White_List);
            }
        }

        public bool IsPaused()
        {
            return isPaused;
        } 
        
        #endregion

        /// <summary>
        /// Lists each step's activity screenshot and then its expected screenshot, in step order,
        /// leaving out those that are missing.
        /// </summary>
        public List<Cyvovel.Model.Screenshot> GetAllStepsScreenshots()
        {
           List<Cyvovel.Model.Screenshot> screenshotList = new List<Cyvovel.Model.Screenshot>();

           foreach (var webStep in webSteps)
           {
               if (webStep.ActivityScreenshot != null)
               {
                   screenshotList.Add(webStep.ActivityScreenshot);
               }
               if(webStep.ExpectedScreenshot != null)
               {
                   screenshotList.Add(webStep.ExpectedScreenshot);
               }
           }
            return screenshotList;
        }

       /// <summary>
       /// The spy calls and the tab-id and extension-status calls below pass straight through to
       /// the wrapped recorder and return its results unchanged.
       /// </summary>
       public bool HandleSpy()
        {
           return WebRecorder.RequestSpyChromeEventDetails();
        }

       public void SendSpyRawEventToQueue(SpyRawEvent spyRawEvent)
       {
           WebRecorder.SendSpyRawEventToQueue(spyRawEvent);
       }

       public void StopSpy()
       {
           WebRecorder.StopSpy();
       }
        #endregion

        public void SetWebDriverTabId(string tabId)
        {
            WebRecorder.SetWebDriverTabId(tabId);
        }

        public string GetWebDriverTabId()
        {
            return WebRecorder.GetWebDriverTabId();
        }

        public TelraVan.Recorder.ChromeExtensionStatus validateChromeExtensionStatus()
        {
            return WebRecorder.validateChromeExtensionStatus();
        }

    }
}
