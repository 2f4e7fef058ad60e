/*
 * Declares a lookup of the version string for a named application.
 */
namespace TelraVan.Interfaces
{
    public interface IStartupUtil
    {
        string GetVersion(string applicationName);
    }
}
