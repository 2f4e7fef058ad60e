/*
 * Contract for looking up the version string of a named application.
 */
namespace TelraVan.Interfaces
{
    public interface IStartupUtil
    {
        string GetVersion(string applicationName);
    }
}
