/*
 * Declares a check of the extension's WebSocket connection and an asynchronous screenshot request.
 */
using System.Threading.Tasks;

namespace TelraVan.WebRecorder
{
    public interface IChromeEventHandlerHelper
    {
        bool GetExtensionConnectedToWebSocket();
        Task<string> GetScreenshotFromExtension();
    }
}
