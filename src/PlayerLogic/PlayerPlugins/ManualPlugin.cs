/*
 * Plugin for instructions that are left to a person. Execute performs nothing and returns a Manual
 * status for every instruction it receives. All other hooks are empty and no state is held, so the
 * order of calls does not matter.
 */
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using NLog;
using WeltaRa.Data;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.PlayerPlugins
{
    public class ManualPlugin : IManualPlugin
    {
        public void PreScript()
        {
            // Not needed
        }

        public void PreResumeScript()
        {

        }

        public void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
            // Not needed
        }

        public void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            // Not needed
        }

        public InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            // PluginTypeCalculator sends several kinds of instruction here: manual,
            // expected-screen and universal documenter instructions, the plain base instruction
            // type, and any web instruction it demotes to MANUAL.
            return new InstructionExecutePluginResult(InstructionRunStatus.Manual);
        }

        public void PostScript()
        {
            // Not needed
        }
        public void BringToFront()
        {
        }
        public void PreActivity(PlayableScriptStep step)
        {
        }

        public void PreExpected(PlayableScriptStep step)
        {
        }

        public void PostStep(PlayableScriptStep step)
        {
        }
    }
}
