/*
 * Enumerates system message kinds, from errors and aborts to confirmations and navigation errors.
 */
namespace TelraVan
{
    public enum SystemMessageType
    {
        Error,
        Exit,
        Abort,
        Success,
        Information,
        Warning,
        Confirmation,
        Unknown,
        NavigationError
    }
}
