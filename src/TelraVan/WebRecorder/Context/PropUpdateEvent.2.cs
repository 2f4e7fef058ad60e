/*
 * Declares a parameterless, void callback raised when a property updates.
 */
namespace TelraVan.WebRecorder.Context
{
    public delegate void PropUpdateEvent();
}
