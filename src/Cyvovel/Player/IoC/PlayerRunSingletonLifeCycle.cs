/*
 * Keeps one instance per player run: the cached object is replaced whenever the player context
 * reports a Guid different from the one stored at the last creation.
 */
using System.Resources;
using LightCore.Lifecycle;
using TelraVan;

namespace Cyvovel.Player.IoC
{
    public class PlayerRunSingletonLifeCycle : ILifecycle
    {
        private System.Guid playerRunGuid;
        private object instance;

        public object ReceiveInstanceInLifecycle(System.Func<object> newInstanceResolver)
        {
            // playerRunGuid starts as Guid.Empty, so the first call creates an instance unless the
            // context's Guid is also empty.
            if (PlayerAppContext.GetInstance().PlayerInstanceGuid != playerRunGuid)
            {
                instance = newInstanceResolver.Invoke();
                System.Console.WriteLine(instance.GetType().FullName);
                playerRunGuid = PlayerAppContext.GetInstance().PlayerInstanceGuid;
            }
            return instance;
        }
    }
}
