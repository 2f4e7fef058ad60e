using System.Collections.Generic;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces
{
    public interface IScriptAccessor
    {
        /// <summary>
        /// Sets the script that the getters below read from.
        /// </summary>
        void InitScript(PlayableScript script);
        PlayableScriptBaseInstruction GetInstruction(PlayLocation playLocation);
        PlayableScriptStep GetStep(PlayLocation playLocation);
        
        PlayableScriptSection GetSection(PlayLocation playLocation);
        /// <summary>
        /// GetSection can be looked up either by play location or by section index.
        /// </summary>
        PlayableScriptSection GetSection(int sectionIndex);
        List<PlayableScriptSection> GetSections();
        
        HashSet<PlayableScriptPluginType> GetPluginTypes();
        
        /// <summary>
        /// Gets the first section of the script
        /// </summary>
        /// <returns></returns>
        PlayableScriptSection GetFirstSection();

        /// <summary>
        /// Gets the last section of the script
        /// </summary>
        /// <returns></returns>
        PlayableScriptSection GetLastSection();

        /// <summary>
        /// Looks a step up by its index rather than by play location.
        /// </summary>
        PlayableScriptStep GetStepByIndex(int stepIndex);
    }
}
