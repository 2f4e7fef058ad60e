/*
 * Pairs a method name with its list of string parameters.
 */
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptGuiCommand
    {
        public string MethodName { get; set; }
        public List<string> Parameters { get; set; }
    }
}
