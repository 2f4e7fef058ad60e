/*
 * Reports success without doing any work. Execute returns a Passed result for any instruction
 * without looking at it, and every lifecycle hook is empty. The plugin holds no state, so one
 * instance can serve any number of calls in any order.
 */
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using TelraVan.Player.PlayableScript;


namespace PlayerLogic.PlayerPlugins
{
    public class DummyPlugin : IDummyPlugin
    {
        public void PreScript()
        {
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
            // The instruction argument is never read, so this result comes back even for a null
            // instruction.
            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }

        public void PostScript()
        {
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
