/*
 * Declares a script node that has an index and links to its previous, next and parent nodes, which
 * lets objects form a linked tree.
 */
namespace TelraVan.Interfaces.Player
{
    public interface IPlayableScriptObject
    {
        int Index { get; set; }

        IPlayableScriptObject Previous { get; set; }
        IPlayableScriptObject Next { get; set; }
        IPlayableScriptObject Parent { get; set; }
    }
}
