using System;
using Cyvovel.Player.IoC;

namespace Cyvovel.Player
{
    public static class Program
    {
        /// <summary>
        /// The container is built first: every resolve of the start goes through
        /// WeltaRa.IoC.IocContainer.Container. Init never returns; it ends the process.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            LightCoreIocRegistry.Register();
            new PlayerMain().Init();
        }
    }
}
