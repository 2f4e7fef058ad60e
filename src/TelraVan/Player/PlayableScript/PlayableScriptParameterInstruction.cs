/*
 * Parameter instruction subtype that adds nothing to the base.
 */
namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptParameterInstruction : PlayableScriptBaseInstruction
    {
    }
}
