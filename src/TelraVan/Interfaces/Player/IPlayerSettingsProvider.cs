using TelraVan.Player.Settings;
namespace TelraVan.Interfaces.Player
{
    /// <summary>
    /// Gives read-only access to the current player configuration.
    /// </summary>
    public interface IPlayerSettingsProvider
    {
        PlayerConfigurationData GetSettings();

        /// <summary>
        /// Switches the automation engine to Playwright or back and saves the choice.
        /// </summary>
        void UpdateUsePlaywright(bool usePlaywright);
    }
}
