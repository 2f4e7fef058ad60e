/*
 * Lists the top-level kinds of playable script instruction. NONE is a member in its own right, so
 * the default value 0 is MANUAL, not NONE.
 */
namespace TelraVan.Player.PlayableScript
{
    public enum PlayableScriptInstructionType
    {
        MANUAL,
        REMARK,
        DISPLAY_ONLY,
        COMMAND,
        WEB_INSTRUCTION,
        SAP_INSTRUCTION,
        UNIVERSAL_DOCUMENTER,
        PIC_STEP,
        SAP_CONTAINER,
        WEB_CONTAINER,
        RANDOM,
        NONE,
        PARAMETER
    }
}
