/*
 * Lists the ways a web recorder context identifies its target.
 */
namespace TelraVan.WebRecorder.Context
{
    public enum IdentificationType
    {
        TabName,
        Url,
        Xpath
    }
}
