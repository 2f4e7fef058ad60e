/*
 * Carries the outcome of start-up: the parsed arguments, which are never null, and whether the
 * server connection and full initialization succeeded; both flags are false by default.
 */
using Cyvovel.Player;
namespace Cyvovel.Player
{
    public class AppInitializationResult
    {
        public ProgramArguments ProgramArgs
        {
            get; set;
        }

        public bool IsServerConnectionValid
        {
            get; set;
        }
        public bool IsInitialized
        {
            get; set;
        }

        public AppInitializationResult()
        {
            ProgramArgs = new ProgramArguments();
        }
    }
}
