/*
 * Enumerates a Chrome extension check result: passed, failed or not yet run.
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
