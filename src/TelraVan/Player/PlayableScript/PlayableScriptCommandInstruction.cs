/*
 * Command instruction carrying the command name as text.
 */
using TelraVan.Player.Commands;
using System;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptCommandInstruction : PlayableScriptBaseInstruction
    {
        public string CommandType { get; set; }
        /// <summary>
        /// Parses CommandType on every read; Enum.Parse throws if the text is null or names no
        /// CommandTypes member.
        /// </summary>
        public CommandTypes CommandTypeAsEnum { get { return (CommandTypes)Enum.Parse(typeof(CommandTypes), this.CommandType); } }
        public bool IsUserInteractionRequired { get; set; }
    }
}
