/*
 * Base IsContainer treats this type as a container even when childless.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapSelectRowsContainer : PlayableScriptSapSelectDeselectRowsContainer
    {
    }
}
