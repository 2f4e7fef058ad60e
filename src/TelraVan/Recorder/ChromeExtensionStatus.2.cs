/*
 * Lists the results of checking the Chrome extension, including not checked.
 */
namespace TelraVan.Recorder
{
    public enum ChromeExtensionStatus
    {
        OK,
        FAILED,
        NOT_CHECKED
    }
}
