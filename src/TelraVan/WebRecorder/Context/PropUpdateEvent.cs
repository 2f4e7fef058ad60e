/*
 * Declares a void delegate with no parameters, used for property update notifications.
 */
namespace TelraVan.WebRecorder.Context
{
    public delegate void PropUpdateEvent();
}
