using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cyvovel.Model;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using EventListener.Common;
using NLog;
using WebRecorderUtils;
using WebRecorder.Utils;
using StrUtils = WebRecorderUtils.StrUtils;

namespace PlatformConnector
{
    public class MouseEventManager : IMouseEventManager
    {
        private readonly WebEntityQueue<WebRawEvent> webRawEventQueue;
        private readonly ScreenshotsManager screenshotsManager;
        private readonly EventOutsideBrowserHandler eventOutsideBrowserHandler;
        private readonly WebEventHandlerFactory webEventHandlerFactory;
		private readonly Logger logger = LogManager.GetCurrentClassLogger();
		private bool isLastEventOutsideBrowser;

		public MouseEventManager(WebEntityQueue<WebRawEvent> webRawEventsQueue, ScreenshotsManager screenshotsManager, EventOutsideBrowserHandler eventOutsideBrowserHandler, WebEventHandlerFactory webEventHandlerFactory)
        {
            webRawEventQueue = webRawEventsQueue;
            this.screenshotsManager = screenshotsManager;
            this.eventOutsideBrowserHandler = eventOutsideBrowserHandler;
            this.webEventHandlerFactory = webEventHandlerFactory;
            LoadAssembliesOnStartToMinimizeFirstEventTime();
        }

        private void LoadAssembliesOnStartToMinimizeFirstEventTime()
        {
            var loadedAssemblies = Assembly.GetExecutingAssembly().GetReferencedAssemblies();
            foreach (var n in loadedAssemblies)
            {
                Assembly.Load(n);
            }
        }


        public void HandleLeftMouseDownEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier, bool isPlayerSimulatedEvent = false, bool isPlayerSimulatedSelectEvent = false)
        {
            HandleMouseDownEvent(wParam, clickPoint, eventElapsedTimeBeginTime, false, winEventIdentifier, isPlayerSimulatedEvent,isPlayerSimulatedSelectEvent, false);
        }
        

        public void HandleLeftMouseUpEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier)
        {
            WriteDebugLogMessage($"Ignoring left mouse up event", winEventIdentifier);
        }


        public void HandleRightMouseDownEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier, bool isPlayerSimulatedEvent = false)
        {
            HandleMouseDownEvent(wParam, clickPoint, eventElapsedTimeBeginTime, true, winEventIdentifier, isPlayerSimulatedEvent, false, false);
        }


        public void HandleRightMouseUpEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier)
        {
            WriteDebugLogMessage($"Ignoring right mouse up event", winEventIdentifier);
        }


        public void HandleMouseScrollEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier, bool isPlayerSimulatedEvent = false)
        {
            HandleMouseDownEvent(wParam, clickPoint, eventElapsedTimeBeginTime, false, winEventIdentifier, isPlayerSimulatedEvent, false, true);
        }
        
        private void HandleMouseDownEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, bool rightClickFlag, string winEventIdentifier, bool isPlayerSimulatedEvent,bool isPlayerSimulatedSelectEvent=false, bool isScrollEvent=false)
        {
            GetAndSendMouseDownOrScrollEventData(wParam, clickPoint, eventElapsedTimeBeginTime, rightClickFlag, winEventIdentifier, isPlayerSimulatedEvent,isPlayerSimulatedSelectEvent, isScrollEvent);
        }

        private void GetAndSendMouseDownOrScrollEventData(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, bool rightClickFlag, string winEventIdentifier,  bool isPlayerSimulatedEvent,bool isPlayerSimulatedSelectEvent, bool isScrollEvent)
        {
            try
            {
                logger.Debug("GetAndSendMouseDownOrScrollEventData, clickPoint: (" + clickPoint.x + "," + clickPoint.y + ")");
                logger.Debug("GetAndSendMouseDownOrScrollEventData, ConvertToDrawingPoint: (" + clickPoint.ConvertToDrawingPoint().X + "," + clickPoint.ConvertToDrawingPoint().Y + ")");
            }
            catch (NullReferenceException e)
            {
                logger.Error(e);
            }
            GuiThreadInfo winInfo = CurrentWindowManager.Instance.GetCurrentGuiThreadInfoOnMouseDown(clickPoint.ConvertToDrawingPoint(), isPlayerSimulatedEvent);
            var eventHandler = webEventHandlerFactory.CreateMouseEventHandler(winInfo.BrowserType, winInfo.DomBrowserHwnd);

            WriteDebugLogMessage("Checking If Should Handle Click", winEventIdentifier);
            if (HandleNotWebDomEvent(rightClickFlag, winInfo, winEventIdentifier))
            {
                logger.Info("This mouse action is not inside a web page - will not create an instruction for it");
                isLastEventOutsideBrowser = true;
                return;
            }
            logger.Info("This mouse action is inside a web page - we will now try to create an instruction for it");
            logger.Info("***Simple Mouse Flow: inside ! handled ");
            WinMouseDownEventParams winMouseDownEventParams = CreateWinMouseDownEventParams(wParam, clickPoint, eventElapsedTimeBeginTime,  winInfo, winEventIdentifier, isPlayerSimulatedEvent, isPlayerSimulatedSelectEvent, isScrollEvent);
            List<WebRawEvent> events = eventHandler.RequestWebRawEvents(winMouseDownEventParams);
            if (events != null && events.Any())
            {
                eventOutsideBrowserHandler.UpdateEventInsideBrowser();
                foreach (WebRawEvent ev in events)
                {
                    if (!isPlayerSimulatedSelectEvent || ev.SelectElementStatus==MouseClickOnSelectStatus.SelectClick_ContinueTypingState)
                    {
                        SendEvent(ev);
                    }
                }
            }
            isLastEventOutsideBrowser = false;
        }
        
        private WinMouseDownEventParams CreateWinMouseDownEventParams(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, GuiThreadInfo guiThreadInfo, string winEventIdentifier, bool isPlayerSimulatedEvent,bool isSelectSimulatedEvent, bool isScrollEvent)
        {
            logger.Info($"CreateWinMouseDownEventParams, ActiveScreen = {guiThreadInfo.ForegroundBrowserHwnd}");
            return new WinMouseDownEventParams
            {
                GuiThreadInfo = guiThreadInfo,
                EventString = StrUtils.GetMouseEventStr(EventListenerConsts.MOUSE_PREFIX, ((MouseMessages)(int)wParam).ToString()),
                ActiveScreen = Screen.FromHandle(guiThreadInfo.ForegroundBrowserHwnd),
                CapturedScreenshot = screenshotsManager.CaptureWindowScreenshot(guiThreadInfo.ForegroundBrowserHwnd,
                    WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.ScreenshotBehavior),
                AbsolutePoint = clickPoint,
                EventElapsedTimeBeginTime = eventElapsedTimeBeginTime,
                WinEventIdentifier = winEventIdentifier,
                IsLastEventOutsideBrowser = isLastEventOutsideBrowser,
                IsPlayerSimulatedEvent = isPlayerSimulatedEvent,
                IsSimulatedPlayerSelectEvent= isSelectSimulatedEvent,
                IsScrollEvent = isScrollEvent
            };
        }
        
        private void WriteDebugLogMessage(string message, string winEventIdentifier)
        {
            logger.Debug(string.Format("{0} {1}: {2}", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, message));
        }

        private bool HandleNotWebDomEvent(bool rightClickFlag, GuiThreadInfo guiThreadInfo, string winEventIdentifier)
        {
            if (guiThreadInfo.BrowserType == WebRecorderBrowserType.Unknown)
            {
                WriteDebugLogMessage("HandleNotWebDomEvent Reached down mouse event outside browser",
                    winEventIdentifier);
                eventOutsideBrowserHandler.HandleEventOutsideBrowser();
                return true;
            }
            if (!rightClickFlag && guiThreadInfo.BrowserType != WebRecorderBrowserType.Unknown && guiThreadInfo.IsTabChanged)
            {
                WriteDebugLogMessage("HandleNotWebDomEvent Reached down mouse event - Tab Change",
                    winEventIdentifier);
                eventOutsideBrowserHandler.HandelTabChange();
                return true;
            }
            if (guiThreadInfo.DomBrowserHwnd == IntPtr.Zero)
            {
                WriteDebugLogMessage($"HandleNotWebDomEvent ignoring event since DomBrowserHwnd = {guiThreadInfo.DomBrowserHwnd}",
                    winEventIdentifier);
                return true;
            }
            if (guiThreadInfo.ForegroundBrowserHwnd ==  Process.GetCurrentProcess().MainWindowHandle)
            {
                WriteDebugLogMessage($"HandleNotWebDomEvent ignoring event since ForegroundBrowserHwnd is the player process hwnd. hwnd: {guiThreadInfo.ForegroundBrowserHwnd}",
                    winEventIdentifier);
                return true;
            }
            return false;
        }

        private void SendEvent(WebRawEvent rawEvent)
        {
            if (rawEvent != null)
            {
                webRawEventQueue.Enqueue(rawEvent);
            }
        }
	}
}
