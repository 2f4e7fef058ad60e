/*
 * Wraps the static PlayerAppContext.GetInstance call behind the IPlayerAppContext interface; each
 * call returns the current shared instance.
 */
using TelraVan.Interfaces;

namespace TelraVan
{
    public class PlayerAppContextProxy : IPlayerAppContext
    {
        public PlayerAppContext GetInstance()
        {
            return PlayerAppContext.GetInstance();
        }
    }
}
