/*
 * Display-only instruction subtype that adds no members of its own.
 */
namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptContextInstruction : PlayableScriptDisplayOnlyInstruction
    {

    }
}
