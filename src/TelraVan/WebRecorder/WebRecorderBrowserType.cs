/*
 * Enumerates browsers with fixed values, from None at 0 to Unknown at 5.
 */
namespace TelraVan.WebRecorder
{
    public enum WebRecorderBrowserType
    {
        None = 0,
        Chrome = 1,
        IE = 2,
        Edge = 3,
        FireFox = 4,
        Unknown = 5
    }
}
