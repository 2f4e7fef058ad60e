namespace PlatformConnector.IE
{
    /// <summary>
    /// Keyboard event handler for Internet Explorer pages.
    /// </summary>
    public class IEWebKeyboardEventHandler : IWebKeyboardEventHandler
    {
        private readonly MshtmlUtils mshtmlUtils;
        private readonly SelectElementHandler selectElementHandler;
        private readonly EventHandlerHelper eventHandlerHelper;

        public IEWebKeyboardEventHandler(MshtmlUtils mshtmlUtils, SelectElementHandler selectElementHandler, EventHandlerHelper eventHandlerHelper)
        {
            this.mshtmlUtils = mshtmlUtils;
            this.selectElementHandler = selectElementHandler;
            this.eventHandlerHelper = eventHandlerHelper;
        }
    }
}
