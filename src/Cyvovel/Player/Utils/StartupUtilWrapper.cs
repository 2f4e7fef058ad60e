/*
 * Places StartupUtil.GetVersion behind the IStartupUtil interface by passing each call on
 * unchanged to the static method.
 */
using WeltaRa.PlayerData;
using Cyvovel.Player.Infrastructure;
using TelraVan.Interfaces;

namespace Cyvovel.Player.Utils
{
    public class StartupUtilWrapper : IStartupUtil
    {
        public string GetVersion(string applicationName)
        {
            return StartupUtil.GetVersion(applicationName);
        }
    }
}
