/*
 * Pauses the playing thread for a whole number of seconds taken from its parameters. Negative
 * values return RunFailed with a localized message naming the value, and other parameter types
 * return RunFailed.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using EvleVio.Localization;
using System.Threading;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// Pauses script
    /// </summary>
    public class WaitCommand : BaseCommand
    {
        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            if (commandParams is WaitCommandParams)
            {
                WaitCommandParams wps = (WaitCommandParams)commandParams;
                if (wps.Seconds < 0)
                {
                    return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed, string.Format(CyvovelStrings.TheParameterIsInvalid, wps.Seconds));
                }
                // Seconds are converted to milliseconds, e.g. 3 becomes 3000; the call blocks the
                // current thread, and 0 returns at once after yielding the time slice.
                Thread.Sleep(wps.Seconds * 1000);
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }

            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }
    }

    public class WaitCommandParams : CommandParams
    {
        public WaitCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters, 
            System.Collections.Generic.List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
        }

        public int Seconds { get; set; }
    }
}
