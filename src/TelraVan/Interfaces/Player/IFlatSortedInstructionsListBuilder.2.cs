/*
 * Declares a builder that takes a list of playable script instructions and returns a list of them.
 */
using TelraVan.Player.PlayableScript;
using System.Collections.Generic;
namespace TelraVan.Interfaces.Player
{
    public interface IFlatSortedInstructionsListBuilder
    {
        List<PlayableScriptBaseInstruction> Build(List<PlayableScriptBaseInstruction> instructions);
    }
}
