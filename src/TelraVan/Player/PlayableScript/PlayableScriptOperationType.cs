/*
 * Lists the kinds of operation a playable script instruction performs.
 */
namespace TelraVan.Player.PlayableScript
{
    public enum PlayableScriptOperationType
    {
        OTHER,
        GUI,
        GRID_VIEW,
        TREE,
        TOOLBAR,
        MENU,
        TAB,
        INPUT
    }
}
