/*
 * Base instruction subtype with no extra members or behaviour.
 */
namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptDisplayOnlyInstruction : PlayableScriptBaseInstruction
    {

    }
}
