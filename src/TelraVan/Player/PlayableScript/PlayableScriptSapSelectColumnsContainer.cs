/*
 * SAP select-columns container type with no members of its own.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapSelectColumnsContainer : PlayableScriptSapInstruction
    {
    }
}
