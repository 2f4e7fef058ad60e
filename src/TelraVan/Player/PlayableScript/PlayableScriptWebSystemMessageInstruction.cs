/*
 * Web system message instruction carrying only its message type.
 */
using System;
using TelraVan.Interfaces.Player;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebSystemMessageInstruction : PlayableScriptWebInstruction, ISystemMessageInstruction
    {
        public SystemMessageType MessageType { get; set; }
    }
}
