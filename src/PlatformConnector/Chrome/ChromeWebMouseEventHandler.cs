using System;
using System.Collections.Generic;
using System.Drawing;
using EventListener.Common.ChromeExtension;
using NLog;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector.Chrome
{
    /// <summary>
    /// Mouse event handler for Chrome (and Firefox) pages: the extension reports the element at
    /// the click point of the tab and the page's DOM.
    /// </summary>
    public class ChromeWebMouseEventHandler : IWebMouseEventHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SelectElementHandler selectElementHandler;
        private readonly EventHandlerHelper eventHandlerHelper;
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;

        public ChromeWebMouseEventHandler(SelectElementHandler selectElementHandler, EventHandlerHelper eventHandlerHelper, ChromeEventHandlerHelper chromeEventHandlerHelper)
        {
            this.selectElementHandler = selectElementHandler;
            this.eventHandlerHelper = eventHandlerHelper;
            this.chromeEventHandlerHelper = chromeEventHandlerHelper;
        }

        public List<WebRawEvent> RequestWebRawEvents(WinMouseDownEventParams winMouseDownEventParams)
        {
            GuiThreadInfo guiThreadInfo = winMouseDownEventParams.GuiThreadInfo;
            IntPtr domHwnd = guiThreadInfo.DomBrowserHwnd;
            POINT relativePoint = eventHandlerHelper.GetPointRelativeToWindow(domHwnd, winMouseDownEventParams.AbsolutePoint);
            ChromeEventDetails details = chromeEventHandlerHelper.RequestChromeEventDetails(domHwnd, relativePoint, winMouseDownEventParams.EventString);
            if (details == null || details.Element == null)
            {
                logger.Warn("The Chrome extension sent no element for the click at (" + relativePoint.x + "," + relativePoint.y + ")");
                return null;
            }

            WebRawEvent rawEvent = chromeEventHandlerHelper.CreateWebRawEvent(details, winMouseDownEventParams.EventString);
            WebRawEvent hookFields = eventHandlerHelper.CreateMouseRawEvent(winMouseDownEventParams, guiThreadInfo.BrowserType);
            rawEvent.DomBrowserHwnd = hookFields.DomBrowserHwnd;
            rawEvent.ElapsedTimeMilliseconds = hookFields.ElapsedTimeMilliseconds;
            rawEvent.BrowserType = hookFields.BrowserType;
            rawEvent.BrowserTypeAndVersion = hookFields.BrowserTypeAndVersion;
            rawEvent.ZoomRatio = hookFields.ZoomRatio;
            rawEvent.ClickX = hookFields.ClickX;
            rawEvent.ClickY = hookFields.ClickY;
            rawEvent.Screenshot = hookFields.Screenshot;
            rawEvent.WinEventIdentifier = hookFields.WinEventIdentifier;
            rawEvent.IsMouseScrollEvent = hookFields.IsMouseScrollEvent;

            Point clickRelativeToScreenshot = eventHandlerHelper.GetElementSectionRelativeToScreenshot(
                new Rectangle(winMouseDownEventParams.AbsolutePoint.x, winMouseDownEventParams.AbsolutePoint.y, 0, 0), guiThreadInfo.ForegroundBrowserHwnd).Location;
            return eventHandlerHelper.HandleSelectElementState(selectElementHandler, rawEvent, details.Element.InnerText, relativePoint, clickRelativeToScreenshot, domHwnd,
                () => selectElementHandler.CreateSelectedRawEvent(guiThreadInfo.BrowserType, winMouseDownEventParams.CapturedScreenshot,
                    winMouseDownEventParams.EventElapsedTimeBeginTime, domHwnd));
        }
    }
}
