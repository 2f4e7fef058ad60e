namespace PlatformConnector
{
    /// <summary>
    /// The handlers a web recorder shares with the event handlers of the browsers.
    /// </summary>
    public interface IWebRecorderHandlers
    {
        SelectElementHandler SelectElementHandler { get; }
        EventHandlerHelper EventHandlerHelper { get; }
    }
}
