namespace PlatformConnector
{
    /// <summary>
    /// Keyboard counterpart of IWebMouseEventHandler, created per browser type by
    /// WebEventHandlerFactory.
    /// </summary>
    public interface IWebKeyboardEventHandler
    {
    }
}
