/*
 * Enumerates identification by tab name, URL or XPath.
 */
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace TelraVan.WebRecorder.Context
{
    public enum IdentificationType
    {
        TabName,
        Url,
        Xpath
    }

}
