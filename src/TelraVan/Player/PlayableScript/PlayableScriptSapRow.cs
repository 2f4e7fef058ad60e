/*
 * SAP row instruction addressed by a line number counted from 1.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapRow : PlayableScriptSapInstruction
    {

        public int ZeroBasedLineNumber { get { return this.LineNumber - 1; } }

        /// <summary>
        /// Start from 1
        /// </summary>
        public int LineNumber { get; set; }
    }
}
