using System;
using System.Collections.Generic;
using System.Drawing;
using mshtml;
using NLog;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector.IE
{
    /// <summary>
    /// Mouse event handler for Internet Explorer pages: reads the clicked element from the page's
    /// DOM (through frames) and records it with the page, marked by the cyvovel event attribute.
    /// </summary>
    public class IEWebMouseEventHandler : IWebMouseEventHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SelectElementHandler selectElementHandler;
        private readonly IntPtr ieHwnd;
        private readonly MshtmlUtils mshtmlUtils;
        private readonly EventHandlerHelper eventHandlerHelper;

        public IEWebMouseEventHandler(SelectElementHandler selectElementHandler, IntPtr ieHwnd, MshtmlUtils mshtmlUtils, EventHandlerHelper eventHandlerHelper)
        {
            this.selectElementHandler = selectElementHandler;
            this.ieHwnd = ieHwnd;
            this.mshtmlUtils = mshtmlUtils;
            this.eventHandlerHelper = eventHandlerHelper;
        }

        public List<WebRawEvent> RequestWebRawEvents(WinMouseDownEventParams winMouseDownEventParams)
        {
            IHTMLDocument2 doc = new IEConnector().DocumentFromDOM(ieHwnd);
            if (doc == null)
            {
                logger.Warn("No document found for IE window " + ieHwnd);
                return null;
            }

            POINT relativePoint = eventHandlerHelper.GetPointRelativeToWindow(ieHwnd, winMouseDownEventParams.AbsolutePoint);
            EventObj eventObj = mshtmlUtils.GetElementFromPoint(doc, relativePoint);
            IHTMLElement element = eventObj.HtmlElement;
            POINT relativeToIeHwndPoint;
            Rectangle elementBorder = mshtmlUtils.GetElementBorderRelativeToAllScreens(element, eventObj.ElementOffset, ieHwnd, 1, out relativeToIeHwndPoint);
            IntPtr foregroundHwnd = winMouseDownEventParams.GuiThreadInfo.ForegroundBrowserHwnd;

            WebRawEvent rawEvent = eventHandlerHelper.CreateMouseRawEvent(winMouseDownEventParams, WebRecorderBrowserType.IE);
            rawEvent.ElementSectionRelativeToScreenshot = eventHandlerHelper.GetElementSectionRelativeToScreenshot(elementBorder, foregroundHwnd);
            mshtmlUtils.FillRawEventFromElement(rawEvent, doc, eventObj, winMouseDownEventParams.EventString);

            Point clickRelativeToScreenshot = eventHandlerHelper.GetElementSectionRelativeToScreenshot(
                new Rectangle(winMouseDownEventParams.AbsolutePoint.x, winMouseDownEventParams.AbsolutePoint.y, 0, 0), foregroundHwnd).Location;
            return eventHandlerHelper.HandleSelectElementState(selectElementHandler, rawEvent, element.innerText, relativePoint, clickRelativeToScreenshot, ieHwnd,
                () => selectElementHandler.CreateSelectedRawEvent(WebRecorderBrowserType.IE, winMouseDownEventParams.CapturedScreenshot,
                    winMouseDownEventParams.EventElapsedTimeBeginTime, ieHwnd, doc, eventObj, relativePoint));
        }
    }
}
