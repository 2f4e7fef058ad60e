/*
 * Drives SAP playback: runs one instruction within a PlayableScriptSapStepContext, starts and
 * stops play, and brings itself to the front. It also returns environment details as a string and
 * takes the same step and first-instruction hooks that IPlayerPlugin declares.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.SapPlayer
{
    public interface ISapPlayer
    {
        InstructionExecutePluginResult ExecuteInstruction(PlayableScriptBaseInstruction instruction, PlayableScriptSapStepContext stepContext);

        void Stop();

        void StartPlay();

        void BringToFront();

        string GetEnviorementDetails();

        void PreActivity(PlayableScriptStep step);

        void PreExpected(PlayableScriptStep step);

        void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction);

        void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction);
    }
}
