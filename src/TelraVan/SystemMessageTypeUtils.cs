using System;

namespace TelraVan
{
    /// <summary>
    /// Reads a system message type from its name as the recording holds it.
    /// </summary>
    public static class SystemMessageTypeUtils
    {
        /// <summary>
        /// The type of that name (case-insensitive); Unknown for an empty or unknown name.
        /// </summary>
        public static SystemMessageType ParseToSystemMessageType(string messageTypeName)
        {
            SystemMessageType messageType;
            if (!string.IsNullOrEmpty(messageTypeName) && Enum.TryParse(messageTypeName, true, out messageType))
            {
                return messageType;
            }
            return SystemMessageType.Unknown;
        }
    }
}
