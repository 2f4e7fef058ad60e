using System.Collections.Generic;
using System.Linq;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Where an application shows its system messages, how they are described and, per message
    /// type, how the type is recognised.
    /// </summary>
    public class SystemMessages
    {
        public string MessageId { get; set; }
        public string XpathMatchExpression { get; set; }
        public string DisplayString { get; set; }
        public List<LabelPath> Labels { get; set; }
        public List<SystemMessageTypeConfiguration> MessageTypeList { get; set; }

        /// <summary>
        /// The first configuration of the given type, or null.
        /// </summary>
        public SystemMessageTypeConfiguration GetConfigurationByType(SystemMessageType messageType)
        {
            return MessageTypeList == null ? null : MessageTypeList.FirstOrDefault(conf => conf.MessageType == messageType);
        }
    }

    /// <summary>
    /// One message type: the XPath, relative to the message node, that identifies it, and whether
    /// messages of this type are left out of the recording.
    /// </summary>
    public class SystemMessageTypeConfiguration
    {
        public SystemMessageType MessageType { get; set; }
        public string MatchXPath { get; set; }
        public bool IgnoreMessage { get; set; }
    }
}
