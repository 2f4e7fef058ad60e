/*
 * Lists the kinds of screen element a playable script instruction can target.
 */
namespace TelraVan.Player.PlayableScript
{
    public enum PlayableScriptElementType
    {
        TEXT_FIELD,
        TEXT_EDIT,
        CHECKBOX, 
        RADIO_BUTTON,
        DROPDOWN,
        MESSAGE,       

        OTHER
    }
}
