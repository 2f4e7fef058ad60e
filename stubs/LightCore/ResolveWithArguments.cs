// Stand-in for LightCore's IContainer.Resolve<T>(params object[] arguments) (LightCore is not
// served): creates T through its constructor that takes exactly the given arguments; nothing else
// is resolved and no lifecycle applies, as with LightCore's resolve with arguments. In the global
// namespace so that callers find it as they found the interface member, without a using.
using System.Linq;
using LightCore;

public static class LightCoreResolveWithArgumentsExtensions
{
    public static T Resolve<T>(this IContainer container, params object[] arguments)
    {
        if (typeof(T).IsAbstract || typeof(T).IsInterface)
        {
            throw new RegistrationNotFoundException(typeof(T));
        }

        var constructor = typeof(T).GetConstructors().First(c => c.GetParameters().Length == arguments.Length);
        return (T)constructor.Invoke(arguments);
    }
}
