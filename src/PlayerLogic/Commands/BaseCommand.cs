/*
 * Abstract root for player commands; each subclass type-checks its CommandParams and returns
 * RunFailed on mismatch.
 */
using TelraVan.Player;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// base command
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        #region Public Methods

        public abstract InstructionExecutePluginResult Execute(CommandParams commandParams);

        #endregion
    }
}
