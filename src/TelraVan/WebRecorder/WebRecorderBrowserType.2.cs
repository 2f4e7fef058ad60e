/*
 * Lists the browsers the web recorder handles. None is the default.
 */
namespace TelraVan.WebRecorder
{
    public enum WebRecorderBrowserType
    {
        None,
        Chrome,
        IE,
        Edge
    }
}
