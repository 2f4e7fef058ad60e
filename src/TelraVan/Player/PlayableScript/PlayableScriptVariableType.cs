/*
 * Lists the value types a playable script variable can hold.
 */
namespace TelraVan.Player.PlayableScript
{
    public enum PlayableScriptVariableType
    {
        STRING,

        ICON,

        INT,

        BOOLEAN,

        DATE,

        UNKNOWN

    }
}
