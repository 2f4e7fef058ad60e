/*
 * SAP system message instruction adding type, id, number and the message text to validate.
 */
using System;
using TelraVan.Interfaces.Player;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapSystemMessageInstruction : PlayableScriptSapInstruction, ISystemMessageInstruction
    {
        public SystemMessageType MessageType { get; set; }
        public string MessageId { get; set; }
        public string MessageNumber { get; set; }
        public string MessageToValidate { get; set; }   
    }
}
