using System.Collections.Generic;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector
{
    /// <summary>
    /// Reads the element under a mouse event from one browser type and builds its web raw events.
    /// </summary>
    public interface IWebMouseEventHandler
    {
        /// <summary>
        /// Returns the raw events of the mouse event (a pending select element's chosen value
        /// first, then the click itself), or null when the element could not be read.
        /// </summary>
        List<WebRawEvent> RequestWebRawEvents(WinMouseDownEventParams winMouseDownEventParams);
    }
}
