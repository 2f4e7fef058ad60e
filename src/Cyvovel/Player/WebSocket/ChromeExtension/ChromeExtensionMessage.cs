/*
 * Holds one message: a typed Content payload, a message type, an optional screenshot string, and
 * flags marking responses, tab ids and screenshots.
 */
namespace Cyvovel.Player.WebSocket.ChromeExtension
{
    public class ChromeExtensionMessage<T>
    {
        public bool IsResponse { get; set; }

        public bool IsTabId { get; set; }

        public bool IsScreenshot { get; set; }

        public ChromeExtensionMessageType MessageType { get; set; }

        public string Screenshot { get; set; }

        public T Content { get; set; }
    }
}
