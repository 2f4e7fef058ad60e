/*
 * Abstract common base of the SAP select-rows and deselect-rows containers.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public abstract class PlayableScriptSapSelectDeselectRowsContainer : PlayableScriptSapInstruction
    {
    }
}
