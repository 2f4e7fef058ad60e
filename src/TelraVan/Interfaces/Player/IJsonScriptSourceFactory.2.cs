/*
 * Declares a factory that hands out a JSON script source handler.
 */
namespace TelraVan.Interfaces.Player
{
    public interface IJsonScriptSourceFactory
    {
        IJsonScriptSourceHandler GetJsonFileScriptHandler();
    }
}
