/*
 * SAP field inside a processing row, with no extra members.
 */
using Newtonsoft.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapProcessingRowField : PlayableScriptSapInstruction
    {
    }
}
