/*
 * Declares a factory that returns the handler for script JSON.
 */
namespace TelraVan.Interfaces.Player
{
    public interface IJsonScriptSourceFactory
    {
        IJsonScriptSourceHandler GetJsonFileScriptHandler();
    }
}
