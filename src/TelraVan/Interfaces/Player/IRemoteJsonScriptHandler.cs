namespace TelraVan.Interfaces.Player
{
    /// <summary>
    /// Script source that reads and writes the JSON script on the server.
    /// </summary>
    public interface IRemoteJsonScriptHandler : IJsonScriptSourceHandler
    {
    }
}
