/*
 * Declares reading script JSON as a string and writing a JSON string back.
 */
namespace TelraVan.Interfaces.Player
{
    public interface IJsonScriptSourceHandler
    {
        string GetJson();

        void WriteJson(string json);
    }
}
