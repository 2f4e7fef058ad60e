/*
 * Declares a reader and writer for the player configuration data.
 */
using TelraVan.Player.Settings;
namespace TelraVan.Interfaces.Player
{
    public interface IPlayerSettingsFileHandler
    {
        PlayerConfigurationData Read();
        void Write(PlayerConfigurationData data);
    }
}
