/*
 * Random instruction subtype that adds nothing to the base.
 */
namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptRandomInstruction : PlayableScriptBaseInstruction
    {
    }
}
