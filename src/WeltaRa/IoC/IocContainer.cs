using LightCore;

namespace WeltaRa.IoC
{
    /// <summary>
    /// The player's service container, built at startup (LightCoreIocRegistry).
    /// </summary>
    public static class IocContainer
    {
        public static IContainer Container { get; set; }
    }
}
