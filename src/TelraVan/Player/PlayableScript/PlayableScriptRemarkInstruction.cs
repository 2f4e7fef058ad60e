/*
 * Remark instruction subtype that adds nothing to the base.
 */
namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptRemarkInstruction : PlayableScriptBaseInstruction
    {
    }
}
