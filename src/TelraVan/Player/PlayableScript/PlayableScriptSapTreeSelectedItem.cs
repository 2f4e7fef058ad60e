/*
 * Selected tree item type with no members beyond the tree node.
 */
using Newtonsoft.Json;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptSapTreeSelectedItem : PlayableScriptSapTreeNode
    {

    }
}
