/*
 * SAP validation cell type that adds nothing to the cell.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapValidationCell : PlayableScriptSapCell
    {

    }
}
