/*
 * Computes a PlayableScriptPluginType for a single script instruction.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.PlayerPlugins
{
    public interface IPluginTypeCalculator
    {
        PlayableScriptPluginType Calculate(PlayableScriptBaseInstruction instruction);
    }

}
