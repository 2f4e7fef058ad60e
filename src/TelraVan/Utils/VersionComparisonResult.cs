/*
 * Enumerates how one version compares to another: older, same or newer.
 */
namespace TelraVan.Utils
{
    public enum VersionComparisonResult
    {
        Older,
        Same,
        Newer
    }
}
