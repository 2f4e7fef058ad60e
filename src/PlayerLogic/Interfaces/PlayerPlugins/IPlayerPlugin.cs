/*
 * Defines the hooks a player plugin receives during a run: script start, resume and end, before a
 * step's activity and expected parts, after a step, and before an instruction first runs in either
 * part. Execute runs a single instruction and returns an InstructionExecutePluginResult.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.PlayerPlugins
{
    public interface IPlayerPlugin
    {
        void PreScript();

        void PreResumeScript();

        InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction);

        void PostScript();

        void BringToFront();

        void PreActivity(PlayableScriptStep step);

        void PreExpected(PlayableScriptStep step);

        void PostStep(PlayableScriptStep step);

        void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction);

        void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction);
    }

}
