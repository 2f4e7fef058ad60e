/*
 * Universal documenter instruction type that adds nothing to the base.
 */
using Newtonsoft.Json;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptUniversalDocumenterInstruction : PlayableScriptBaseInstruction
    {
    }
}
