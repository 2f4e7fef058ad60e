/*
 * Contract for a command: run with parameters, report a plugin result.
 */
using TelraVan.Player;

namespace PlayerLogic.Commands
{
    public interface ICommand
    {
        InstructionExecutePluginResult Execute(CommandParams commandParams);
    }
}
