using TelraVan.Player.Settings;
namespace TelraVan.Interfaces.Player
{
    /// <summary>
    /// Gives read-only access to the current player configuration.
    /// </summary>
    public interface IPlayerSettingsProvider
    {
        PlayerConfigurationData GetSettings();
    }
}
