/*
 * Declares a handler that reads a script as JSON text and writes it back.
 */
namespace TelraVan.Interfaces.Player
{
    public interface IJsonScriptSourceHandler
    {
        string GetJson();
        void WriteJson(string json);
    }
}
