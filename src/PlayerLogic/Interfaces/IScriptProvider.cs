/*
 * Gets the current PlayableScript, or replaces it from a string.
 */
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces
{
    public interface IScriptProvider
    {
        PlayableScript GetScript();
        void SetScript(string playbackDataPlayableScript);
    }
}
