/*
 * Contract for executing script instructions and the hooks around them: before and after a whole
 * script, bringing plugins to front, after a step, and before a step's activity and expected
 * parts.
 */
using System.Collections.Generic;
using TelraVan.Player.PlayableScript;
using TelraVan.Player;

namespace PlayerLogic.Interfaces
{
    /// <summary>
    /// responsible to play script
    /// </summary>
    public interface IPlayRunner
    {
        InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction);

        void PreScript(HashSet<PlayableScriptPluginType> pluginTypes);
        void PostScript(HashSet<PlayableScriptPluginType> pluginTypes);
        void BringToFront(HashSet<PlayableScriptPluginType> pluginTypes);
        void PostStep(PlayableScriptStep step);
        void PreActivity(PlayableScriptStep step);
        void PreExpected(PlayableScriptStep step);
    }
}
