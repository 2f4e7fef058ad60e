/*
 * Lists eight system message kinds, from Error to Unknown.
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
        Unknown
    }
}
