using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NLog;
using TelraVan.Interfaces;
using TelraVan.Player.PlayableScript;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WeltaRa.Data.Enums;
using WebRecorder.Rules;
using WebRecorder.Rules.Reader;
using WebRecorder.Utils;
using WebRecorder.WebActionGeneration;
using WebRecorder.WebEventGeneration;
using WebRecorder.WebStepGeneration;
using WebRecorderUtils;
using EventListener.Common;
using PlatformConnector;
using PlatformConnector.Chrome;
using PlatformConnector.IE;

namespace WebRecorder
{
    /// <summary>
    /// The web recorder as the player sees it. It owns the raw event queue and runs each raw event
    /// through the event, action and step generators; finished steps come out of StepQueue, and
    /// every action with its step number out of ActionInStepQueue. The queues are created by
    /// Start and completed by Stop.
    /// </summary>
    public class WebRecorder : IWebRecorder, IWebRecorderHandlers
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const int WH_KEYBOARD_LL = 13;
        private const int WH_MOUSE_LL = 14;
        private const uint WM_QUIT = 0x0012;

        private readonly ScreenshotsManager screenshotsManager = new ScreenshotsManager();
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;
        private readonly MshtmlUtils mshtmlUtils = new MshtmlUtils();
        private readonly WebEventHandlerFactory webEventHandlerFactory;
        /// <summary>
        /// The generators keep state between events; raw events and ready actions passed in from
        /// outside reach them one at a time.
        /// </summary>
        private readonly object pipelineLock = new object();

        private WebEntityQueue<WebRawEvent> webRawEventQueue;
        private WebEventGenerator webEventGenerator;
        private WebStepGenerator webStepGenerator;
        private WebEntityQueue<RecordedAction> actionQueue;
        /// <summary>
        /// Created when the mouse hook is installed or on the first simulated click after Start, for
        /// the raw event queue of that start.
        /// </summary>
        private MouseEventManager mouseEventManager;
        /// <summary>
        /// While recording, the low level mouse and keyboard hooks are called through this thread's
        /// message loop. The hook procedures are kept here so they are not collected while the hooks
        /// are installed.
        /// </summary>
        private Thread hookThread;
        private uint hookThreadId;
        private HookProc mouseHookProc;
        private HookProc keyboardHookProc;
        private WebRecorderBlackWhiteState blackWhiteState;
        private string dateFormat;
        private bool useAiAsRecordingFallback;
        private string webDriverTabId;

        public WebRecorder(ChromeEventHandlerHelper chromeEventHandlerHelper)
        {
            this.chromeEventHandlerHelper = chromeEventHandlerHelper;
            SelectElementHandler = new SelectElementHandler(mshtmlUtils, chromeEventHandlerHelper);
            EventHandlerHelper = new EventHandlerHelper();
            webEventHandlerFactory = new WebEventHandlerFactory(SelectElementHandler, mshtmlUtils, EventHandlerHelper, chromeEventHandlerHelper);
            EvidenceList = new ObservableCollection<string>();
            RuleFileName = new ObservableCollection<string>();
            UsedRule = new ObservableCollection<string>();
            CaptureElement = new ObservableCollection<PlayableScriptWebInstruction>();
        }

        #region Properties

        /// <summary>
        /// The finished web steps, in recording order.
        /// </summary>
        public WebEntityQueue<WebStep> StepQueue { get; private set; }

        /// <summary>
        /// Each action with the number of the step it went to and the step closing reason.
        /// </summary>
        public WebEntityQueue<Triple<WebAction, int, string>> ActionInStepQueue { get; private set; }

        public bool IsRecording { get; set; }
        public WebEntityQueue<bool> BrowserClosed { get; set; }
        public ObservableCollection<PlayableScriptWebInstruction> CaptureElement { get; set; }
        public ObservableCollection<string> EvidenceList { get; set; }
        public ObservableCollection<string> RuleFileName { get; set; }
        public ObservableCollection<string> UsedRule { get; set; }

        public SelectElementHandler SelectElementHandler { get; private set; }
        public EventHandlerHelper EventHandlerHelper { get; private set; }

        public bool IsQueueInitialized
        {
            get { return webRawEventQueue != null; }
        }

        #endregion

        /// <summary>
        /// Keeps the black and white list state the recording was started with.
        /// </summary>
        public void Initialize(WebRecorderBlackWhiteState blackWhiteState)
        {
            this.blackWhiteState = blackWhiteState;
        }

        public void UpdateWebDocumenterStatus(WebDocumenterStatus documenterStatus)
        {
            if (blackWhiteState == null)
            {
                blackWhiteState = new WebRecorderBlackWhiteState();
            }
            blackWhiteState.RecordStatus = documenterStatus;
        }

        /// <summary>
        /// Creates the queues and generators and starts consuming. The rules are read here: when
        /// no rules files were loaded into WebRecorderContext yet, the rules files in the web
        /// recorder folder are loaded first.
        /// </summary>
        public void Start()
        {
            Logger.Info("Starting the web recorder");
            if (WebRecorderContext.CurrentContext.RuleFiles == null)
            {
                WebRecorderContextFactory.CreateInstance();
            }
            StepQueue = new WebEntityQueue<WebStep>("WebStep");
            ActionInStepQueue = new WebEntityQueue<Triple<WebAction, int, string>>("ActionInStep");
            webRawEventQueue = new WebEntityQueue<WebRawEvent>("WebRawEvent");
            mouseEventManager = null;

            CreateGenerators();

            webRawEventQueue.ProcessEntityEvent += ProcessRawEvent;
            ActionInStepQueue.ProcessEntityEvent += HandleActionInStep;
            StepQueue.ConsumeAsync();
            ActionInStepQueue.ConsumeAsync();
            webRawEventQueue.ConsumeAsync();
            StartHooks();
            IsRecording = true;
        }

        /// <summary>
        /// Starts consuming again after Stop, keeping the generators and their state.
        /// </summary>
        public void Resume()
        {
            Logger.Info("Resuming the web recorder");
            StepQueue.ConsumeAsync();
            ActionInStepQueue.ConsumeAsync();
            webRawEventQueue.ConsumeAsync();
            StartHooks();
            IsRecording = true;
        }

        public void Stop(bool keepRecord)
        {
            Stop(keepRecord, true);
        }

        /// <summary>
        /// A stop event releases the events still held by the generators and closes the last step.
        /// Returns after every queue has handled what it held.
        /// </summary>
        public void Stop(bool keepRecord, bool isGenerateStopEvent)
        {
            Logger.Info("Stopping the web recorder. keepRecord = " + keepRecord + ", isGenerateStopEvent = " + isGenerateStopEvent);
            if (webRawEventQueue == null)
            {
                return;
            }

            if (hookThread != null)
            {
                ExternalImports.PostThreadMessage(hookThreadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
                hookThread.Join(5000);
                hookThread = null;
            }

            if (isGenerateStopEvent)
            {
                webRawEventQueue.Enqueue(new WebRawEvent
                {
                    RawEventType = EventListenerConsts.STOP_EVENT,
                    EventDateTime = global::System.DateTime.Now
                });
            }

            webRawEventQueue.CompleteAdding();
            webRawEventQueue.WaitForThreadToFinish();
            ActionInStepQueue.CompleteAdding();
            ActionInStepQueue.WaitForThreadToFinish();
            StepQueue.CompleteAdding();
            StepQueue.WaitForThreadToFinish();
            IsRecording = false;
        }

        /// <summary>
        /// Takes the queues the recorded actions go to and starts recording.
        /// </summary>
        public void InitAndStartQueues(WebEntityQueue<RecordedAction> actionQueue, WebEntityQueue<string> tempMessageQueue, WebEntityQueue<bool> browserClosed,
            string dateFormat, bool useAiAsRecordingFallback)
        {
            this.actionQueue = actionQueue;
            BrowserClosed = browserClosed;
            UpdateRecordingSettings(dateFormat, useAiAsRecordingFallback);
            Start();
        }

        public void ReleaseQueues()
        {
            Stop(true, false);
            actionQueue = null;
            BrowserClosed = null;
            webRawEventQueue = null;
        }

        public void UpdateRecordingSettings(string dateFormat, bool useAiAsRecordingFallback)
        {
            this.dateFormat = dateFormat;
            this.useAiAsRecordingFallback = useAiAsRecordingFallback;
        }

        /// <summary>
        /// A raw event goes to the raw event queue; a ready action goes straight to the step
        /// generator.
        /// </summary>
        public void PassEventOrActionToQueue(IActionOrRawEvent webRawEvent)
        {
            WebRawEvent rawEvent = webRawEvent as WebRawEvent;
            if (rawEvent != null)
            {
                webRawEventQueue.Enqueue(rawEvent);
                return;
            }

            WebAction webAction = webRawEvent as WebAction;
            if (webAction != null)
            {
                lock (pipelineLock)
                {
                    webStepGenerator.Process(webAction, string.Empty);
                }
            }
        }

        #region Spy

        /// <summary>
        /// Asks the Chrome extension for the element the user picks; the helper raises it to its
        /// listeners. Returns whether one came.
        /// </summary>
        public bool RequestSpyChromeEventDetails()
        {
            return chromeEventHandlerHelper.RequestSpyChromeEventDetails();
        }

        /// <summary>
        /// The picked element, once configured, is recorded like any raw event.
        /// </summary>
        public void SendSpyRawEventToQueue(SpyRawEvent spyRawEvent)
        {
            webRawEventQueue.Enqueue(spyRawEvent);
        }

        /// <summary>
        /// A spy request is answered at once, so nothing is left to cancel.
        /// </summary>
        public void StopSpy()
        {
            Logger.Debug("Spy stopped");
        }

        #endregion

        public void SetWebDriverTabId(string tabId)
        {
            webDriverTabId = tabId;
        }

        public string GetWebDriverTabId()
        {
            return webDriverTabId;
        }

        public ChromeExtensionStatus validateChromeExtensionStatus()
        {
            return chromeEventHandlerHelper.ValidateChromeExtensionStatus();
        }

        /// <summary>
        /// A click the web player makes is recorded as a left mouse down of the user at that screen
        /// point, in the browser window in the foreground.
        /// </summary>
        public void SimulateMouseClick(POINT clickPoint, bool isSelectSimulatedEvent = false)
        {
            GetMouseEventManager().HandleLeftMouseDownEvent((IntPtr)MouseMessages.WM_LBUTTONDOWN, clickPoint, DateTime.Now,
                Guid.NewGuid().ToString(), true, isSelectSimulatedEvent);
        }

        /// <summary>
        /// The user's key presses reach the recorder through the keyboard hook; nothing in the
        /// recorder turns a simulated key into a raw event, so it is logged and dropped.
        /// </summary>
        public void SimulateKeyboardPress(uint keyCode, POINT relativeToScreenElementPoint)
        {
            Logger.Warn("SimulateKeyboardPress is not handled. Key code: " + keyCode);
        }

        private MouseEventManager GetMouseEventManager()
        {
            if (mouseEventManager == null)
            {
                mouseEventManager = new MouseEventManager(webRawEventQueue, screenshotsManager, new EventOutsideBrowserHandler(webRawEventQueue),
                    webEventHandlerFactory);
            }
            return mouseEventManager;
        }

        /// <summary>
        /// Installs the low level mouse and keyboard hooks on a thread of their own, so the user's
        /// own clicks and typing in the browser are recorded until Stop. Windows only: elsewhere the
        /// failure is logged and the recorder goes on without them. Hooks already installed are
        /// kept.
        /// </summary>
        private void StartHooks()
        {
            if (hookThread != null)
            {
                return;
            }
            Exception hookException = null;
            var hookInstalled = new ManualResetEvent(false);
            hookThread = new Thread(() =>
            {
                IntPtr mouseHook;
                IntPtr keyboardHook;
                try
                {
                    hookThreadId = ExternalImports.GetCurrentThreadId();
                    GetMouseEventManager();
                    mouseHookProc = MouseHookCallback;
                    mouseHook = ExternalImports.SetWindowsHookEx(WH_MOUSE_LL, mouseHookProc, ExternalImports.GetModuleHandle(null), 0);
                    keyboardHookProc = KeyboardHookCallback;
                    keyboardHook = ExternalImports.SetWindowsHookEx(WH_KEYBOARD_LL, keyboardHookProc, ExternalImports.GetModuleHandle(null), 0);
                    if (mouseHook == IntPtr.Zero || keyboardHook == IntPtr.Zero)
                    {
                        throw new InvalidOperationException("Installing the mouse and keyboard hooks failed, error " + Marshal.GetLastWin32Error());
                    }
                }
                catch (Exception e)
                {
                    hookException = e;
                    hookInstalled.Set();
                    return;
                }
                hookInstalled.Set();
                Application.Run();
                ExternalImports.UnhookWindowsHookEx(mouseHook);
                ExternalImports.UnhookWindowsHookEx(keyboardHook);
            }) { IsBackground = true, Name = "WebRecorderHooks" };
            hookThread.SetApartmentState(ApartmentState.STA);
            hookThread.Start();
            hookInstalled.WaitOne();
            if (hookException != null)
            {
                Logger.Error(hookException, "The mouse and keyboard hooks are not installed, the user's clicks and typing are not recorded");
                hookThread = null;
            }
        }

        /// <summary>
        /// The user's left and right mouse downs and wheel turns go to the mouse event manager; a
        /// double click comes as two left downs, which the raw events processor joins.
        /// </summary>
        private IntPtr MouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                try
                {
                    var hookStruct = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                    switch ((MouseMessages)(int)wParam)
                    {
                        case MouseMessages.WM_LBUTTONDOWN: GetMouseEventManager().HandleLeftMouseDownEvent(wParam, hookStruct.pt, DateTime.Now, Guid.NewGuid().ToString()); break;
                        case MouseMessages.WM_RBUTTONDOWN: GetMouseEventManager().HandleRightMouseDownEvent(wParam, hookStruct.pt, DateTime.Now, Guid.NewGuid().ToString()); break;
                        case MouseMessages.WM_MOUSEWHEEL: GetMouseEventManager().HandleMouseScrollEvent(wParam, hookStruct.pt, DateTime.Now, Guid.NewGuid().ToString()); break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to record a mouse event");
                }
            }
            return ExternalImports.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        /// <summary>
        /// A key-up of the user goes to the keyboard event handler of the browser in the foreground,
        /// whose raw event of the focused element goes to the raw event queue; the raw events
        /// processor merges the key-ups of one field into its typing. Key-ups outside a browser
        /// have no handler and are not recorded.
        /// </summary>
        private IntPtr KeyboardHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0)
            {
                try
                {
                    var hookStruct = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                    if ((hookStruct.flags & KBDLLHOOKSTRUCTFlags.LLKHF_UP) != 0)
                    {
                        // The keys go to the foreground window, which is found as for a click the
                        // player simulates.
                        GuiThreadInfo winInfo = CurrentWindowManager.Instance.GetCurrentGuiThreadInfoOnMouseDown(System.Drawing.Point.Empty, true);
                        IWebKeyboardEventHandler keyboardEventHandler = webEventHandlerFactory.CreateKeyboardEventHandler(winInfo.BrowserType);
                        if (keyboardEventHandler != null)
                        {
                            var screenshot = screenshotsManager.CaptureWindowScreenshot(winInfo.ForegroundBrowserHwnd,
                                WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.ScreenshotBehavior);
                            WebRawEvent rawEvent = keyboardEventHandler.RequestWebRawEvent(winInfo, ((Keys)hookStruct.vkCode).ToString(), screenshot, Guid.NewGuid().ToString());
                            if (rawEvent != null)
                            {
                                webRawEventQueue.Enqueue(rawEvent);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to record a keyboard event");
                }
            }
            return ExternalImports.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        private void CreateGenerators()
        {
            MessageParametersBuilder messageParametersBuilder = new MessageParametersBuilder();
            RuleDiscoveryHandler ruleDiscoveryHandler = new RuleDiscoveryHandler(new RulesReader(),
                new DefaultRulesHandler(messageParametersBuilder), messageParametersBuilder, false);

            webStepGenerator = new WebStepGenerator(ActionInStepQueue, StepQueue, screenshotsManager,
                WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.UseNavigationFlag);
            WebActionGenerator webActionGenerator = new WebActionGenerator(screenshotsManager, webStepGenerator,
                new ApplicationMatcher(), ruleDiscoveryHandler, messageParametersBuilder, new SystemMessagesUtils(),
                new FieldsGroupingUtils(), new WebActionTableDetailsGenerator(messageParametersBuilder, new CyvovelEventNodeGetter()),
                new RecorderElementTagComparisonXpathBuilder());
            webEventGenerator = new WebEventGenerator(new RawEventsProcessor(screenshotsManager), screenshotsManager,
                webActionGenerator, webRawEventQueue, new EventsCorrectionManager());
        }

        private void ProcessRawEvent(WebRawEvent rawEvent)
        {
            lock (pipelineLock)
            {
                webEventGenerator.Process(rawEvent);
            }
        }

        /// <summary>
        /// Fills the evidence, rule file and rule lists, and passes the action on to the action
        /// queue when one was given.
        /// </summary>
        private void HandleActionInStep(Triple<WebAction, int, string> actionInStep)
        {
            WebAction webAction = actionInStep.Item1;
            EvidenceList.Add(webAction.Evidence);
            RuleFileName.Add(webAction.RuleFileName);
            UsedRule.Add(webAction.UsedRule);
            if (actionQueue != null)
            {
                actionQueue.Enqueue(webAction);
            }
        }
    }
}
