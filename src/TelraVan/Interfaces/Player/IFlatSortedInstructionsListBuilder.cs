using TelraVan.Player.PlayableScript;
using System.Collections.Generic;

namespace TelraVan.Interfaces.Player
{
    /// <summary>
    /// Turns nested instructions into a single ordered list.
    /// </summary>
    public interface IFlatSortedInstructionsListBuilder
    {
        /// <summary>
        /// Build flat sorted instructions list from json player
        /// </summary>
        /// <param name="instructions">instructions</param>
        /// <returns>flat sorted instructions list</returns>
        List<PlayableScriptBaseInstruction> Build(List<PlayableScriptBaseInstruction> instructions);
    }
}
