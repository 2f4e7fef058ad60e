/*
 * SAP tree column instruction identified by its column name.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapTreeColumn : PlayableScriptSapInstruction
    {
        public string ColumnName { get; set; }
    }
}
