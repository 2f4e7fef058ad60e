/*
 * Web table cell type that adds nothing to the base.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebCell : PlayableScriptWebInstruction
    {
    }
}
