using Cyvovel.Model;
using EventListener.Common;
using EventListener.Common.ChromeExtension;
using NLog;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector.Chrome
{
    /// <summary>
    /// Keyboard event handler for Chrome (and Firefox) pages, read through the extension: it
    /// reports the element that has the focus in the tab and the page's DOM.
    /// </summary>
    public class ChromeWebKeyboardEventHandler : IWebKeyboardEventHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly SelectElementHandler selectElementHandler;
        private readonly EventHandlerHelper eventHandlerHelper;
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;

        public ChromeWebKeyboardEventHandler(SelectElementHandler selectElementHandler, EventHandlerHelper eventHandlerHelper, ChromeEventHandlerHelper chromeEventHandlerHelper)
        {
            this.selectElementHandler = selectElementHandler;
            this.eventHandlerHelper = eventHandlerHelper;
            this.chromeEventHandlerHelper = chromeEventHandlerHelper;
        }

        public WebRawEvent RequestWebRawEvent(GuiThreadInfo guiThreadInfo, string keyPressed, Screenshot screenshot, string winEventIdentifier)
        {
            ChromeEventDetails details = chromeEventHandlerHelper.RequestActiveChromeEventDetails(guiThreadInfo.DomBrowserHwnd, EventListenerConsts.KEYUP_STR);
            if (details == null || details.Element == null)
            {
                logger.Warn("The Chrome extension sent no focused element for the key " + keyPressed);
                return null;
            }

            WebRawEvent rawEvent = chromeEventHandlerHelper.CreateWebRawEvent(details, EventListenerConsts.KEYUP_STR);
            WebRawEvent hookFields = eventHandlerHelper.CreateKeyUpRawEvent(guiThreadInfo, keyPressed, screenshot, winEventIdentifier);
            rawEvent.DomBrowserHwnd = hookFields.DomBrowserHwnd;
            rawEvent.KeyPressed = hookFields.KeyPressed;
            rawEvent.BrowserType = hookFields.BrowserType;
            rawEvent.BrowserTypeAndVersion = hookFields.BrowserTypeAndVersion;
            rawEvent.ZoomRatio = hookFields.ZoomRatio;
            rawEvent.Screenshot = hookFields.Screenshot;
            rawEvent.WinEventIdentifier = hookFields.WinEventIdentifier;
            return rawEvent;
        }
    }
}
