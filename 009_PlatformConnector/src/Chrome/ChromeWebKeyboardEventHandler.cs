namespace PlatformConnector.Chrome
{
    /// <summary>
    /// Keyboard event handler for Chrome (and Firefox) pages, read through the extension.
    /// </summary>
    public class ChromeWebKeyboardEventHandler : IWebKeyboardEventHandler
    {
        private readonly SelectElementHandler selectElementHandler;
        private readonly EventHandlerHelper eventHandlerHelper;
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;

        public ChromeWebKeyboardEventHandler(SelectElementHandler selectElementHandler, EventHandlerHelper eventHandlerHelper, ChromeEventHandlerHelper chromeEventHandlerHelper)
        {
            this.selectElementHandler = selectElementHandler;
            this.eventHandlerHelper = eventHandlerHelper;
            this.chromeEventHandlerHelper = chromeEventHandlerHelper;
        }
    }
}
