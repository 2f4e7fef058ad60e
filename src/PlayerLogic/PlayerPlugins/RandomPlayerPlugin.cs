/*
 * Simulates execution. Execute passes or fails each instruction at random and busy-waits a random
 * time before returning. The pass rate and the wait bounds are read from the player settings on
 * every call. The single Random instance lives as long as the plugin, so successive results come
 * from one sequence. All lifecycle hooks are empty.
 */
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using System;
using System.Diagnostics;
using WeltaRa.Utils;
using TelraVan.Interfaces.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder.Context;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace PlayerLogic.PlayerPlugins
{
    public class RandomPlayerPlugin : IRandomPlayerPlugin
    {
        readonly IPlayerSettingsProvider _playerSettingsProvider;
        /// <summary>
        /// Created once per plugin, so repeated calls continue one sequence instead of reseeding
        /// each time.
        /// </summary>
        readonly Random _random = new Random();

        public RandomPlayerPlugin(IPlayerSettingsProvider playerSettingsProvider)
        {
            _playerSettingsProvider = playerSettingsProvider;
        }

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
            return GetRandomActionStatus();
        }

        public void PostScript()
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

        public InstructionExecutePluginResult GetRandomActionStatus()
        {
            // NextDouble returns a value in [0, 1), so RandomSuccessPercent acts as a fraction. A
            // value of 0.8 passes about 80% of calls, 1 or more always passes, and 0 or less
            // always fails.
            if (_random.NextDouble() < _playerSettingsProvider.GetSettings().RandomSuccessPercent)
            {
                // Both outcomes wait in the same way before returning.
                Sleep();
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }

            Sleep();
            return new InstructionExecutePluginResult(InstructionRunStatus.Failed, "Random error");
        }

        public void Sleep()
        {
            // Random.Next excludes the upper bound, so a minimum of 100 and a maximum of 500 gives
            // a wait of 100 to 499 ms. Next throws ArgumentOutOfRangeException if the minimum is
            // larger than the maximum.
            int time = _random.Next(_playerSettingsProvider.GetSettings().RandomSleepMinMiliseconds, _playerSettingsProvider.GetSettings().RandomSleepMaxMiliseconds);
            // Waits by spinning on a Stopwatch rather than sleeping, so the calling thread stays
            // busy for the whole wait. The <= test lets the loop run just past time.
            Stopwatch sw = Stopwatch.StartNew();
            do
            {

            } while (sw.ElapsedMilliseconds <= time);
        }
        public void BringToFront()
        {
        }
    }
}
