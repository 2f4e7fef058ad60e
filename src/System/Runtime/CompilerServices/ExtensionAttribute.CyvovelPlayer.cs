/*
 * Defines the attribute that the C# compiler applies to extension methods, their classes and
 * assemblies.
 */
namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Assembly | AttributeTargets.Class)]
  public sealed class ExtensionAttribute : Attribute
  {
    public ExtensionAttribute()
    {
    }
  }
}
