/*
 * SAP collapse-nodes container type with no members of its own.
 */
using System;


namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapCollapseNodesContainer : PlayableScriptSapInstruction
    {

    }   
}
