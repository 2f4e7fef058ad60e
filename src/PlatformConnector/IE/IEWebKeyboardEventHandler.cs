using System.Drawing;
using Cyvovel.Model;
using EventListener.Common;
using mshtml;
using NLog;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector.IE
{
    /// <summary>
    /// Keyboard event handler for Internet Explorer pages: reads the focused element from the
    /// page's DOM (through frames) and records it with the page, marked by the cyvovel event
    /// attribute and with its current value.
    /// </summary>
    public class IEWebKeyboardEventHandler : IWebKeyboardEventHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly MshtmlUtils mshtmlUtils;
        private readonly SelectElementHandler selectElementHandler;
        private readonly EventHandlerHelper eventHandlerHelper;

        public IEWebKeyboardEventHandler(MshtmlUtils mshtmlUtils, SelectElementHandler selectElementHandler, EventHandlerHelper eventHandlerHelper)
        {
            this.mshtmlUtils = mshtmlUtils;
            this.selectElementHandler = selectElementHandler;
            this.eventHandlerHelper = eventHandlerHelper;
        }

        public WebRawEvent RequestWebRawEvent(GuiThreadInfo guiThreadInfo, string keyPressed, Screenshot screenshot, string winEventIdentifier)
        {
            IHTMLDocument2 doc = new IEConnector().DocumentFromDOM(guiThreadInfo.DomBrowserHwnd);
            EventObj eventObj = doc != null ? mshtmlUtils.GetActiveElement(doc) : null;
            if (eventObj == null)
            {
                logger.Warn("No focused element found in IE window " + guiThreadInfo.DomBrowserHwnd + " for the key " + keyPressed);
                return null;
            }

            IHTMLElement element = eventObj.HtmlElement;
            POINT relativeToIeHwndPoint;
            Rectangle elementBorder = mshtmlUtils.GetElementBorderRelativeToAllScreens(element, eventObj.ElementOffset, guiThreadInfo.DomBrowserHwnd, 1, out relativeToIeHwndPoint);

            WebRawEvent rawEvent = eventHandlerHelper.CreateKeyUpRawEvent(guiThreadInfo, keyPressed, screenshot, winEventIdentifier);
            rawEvent.ElementSectionRelativeToScreenshot = eventHandlerHelper.GetElementSectionRelativeToScreenshot(elementBorder, guiThreadInfo.ForegroundBrowserHwnd);
            mshtmlUtils.FillRawEventFromElement(rawEvent, doc, eventObj, EventListenerConsts.KEYUP_STR);
            return rawEvent;
        }
    }
}
