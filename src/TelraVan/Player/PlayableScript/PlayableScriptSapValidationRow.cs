/*
 * SAP validation row type that adds nothing to the row.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapValidationRow : PlayableScriptSapRow
    {

    }
}
