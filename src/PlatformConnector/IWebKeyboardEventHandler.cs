using Cyvovel.Model;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector
{
    /// <summary>
    /// Keyboard counterpart of IWebMouseEventHandler, created per browser type by
    /// WebEventHandlerFactory: reads the element that has the focus in the page when a key goes up.
    /// </summary>
    public interface IWebKeyboardEventHandler
    {
        /// <summary>
        /// Returns the key-up raw event of the focused element of the page, or null when the
        /// element could not be read.
        /// </summary>
        WebRawEvent RequestWebRawEvent(GuiThreadInfo guiThreadInfo, string keyPressed, Screenshot screenshot, string winEventIdentifier);
    }
}
