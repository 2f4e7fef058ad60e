namespace TelraVan.Interfaces.Player
{
    /// <summary>
    /// Script source that reads and writes the JSON script in a file in the player folder.
    /// </summary>
    public interface ILocalJsonScriptHandler : IJsonScriptSourceHandler
    {
    }
}
