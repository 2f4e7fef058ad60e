/*
 * SAP screen instruction type that adds nothing to the base.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapScreenInstruction : PlayableScriptSapInstruction
    {
    }
}
