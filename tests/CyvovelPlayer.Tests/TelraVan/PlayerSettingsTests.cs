using System;
using System.IO;
using TelraVan.Interfaces.Player;
using TelraVan.Player.Settings;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Player.conf in the user's application data folder, read and written through the settings
    /// provider. A Player.conf already there is put back afterwards. The run launched by GuiRunner
    /// reads the same file, so this runs alone.
    /// </summary>
    [Collection("PlayerConf")]
    public class PlayerSettingsTests
    {
        [Fact]
        public void PlayerConfIsCreatedWithDefaultsThenReadAndCorrected()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PlayerSettingsFileHandler.PlayerFolder, "Player.conf");
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                File.Delete(path);
                PlayerConfigurationData defaults = new PlayerSettingsProvider(new PlayerSettingsFileHandler()).GetSettings();

                Assert.Contains("\"READ_SCRIPT_FROM_LOCAL_JSON_FILE\": false", File.ReadAllText(path));
                Assert.False(defaults.ReadScriptFromLocalJsonFile);
                Assert.Equal("3.0", defaults.SeleniumIEDriverVersion);

                File.WriteAllText(path, "{ \"READ_SCRIPT_FROM_LOCAL_JSON_FILE\": true, \"SELENIUM_IE_DRIVER_VERSION\": \"2.9\", " +
                    "\"OVERRIDE_SELENIUM_CHROME_DRIVER_VERSION\": true, \"SELENIUM_CHROME_DRIVER_VERSION\": \"99.0\" }");
                var provider = new PlayerSettingsProvider(new PlayerSettingsFileHandler());
                PlayerConfigurationData settings = provider.GetSettings();

                Assert.True(settings.ReadScriptFromLocalJsonFile);
                Assert.Equal("3.0", settings.SeleniumIEDriverVersion);
                Assert.Equal("99.0", settings.SeleniumChromeDriverVersion);
                Assert.Equal(0.9, settings.RandomSuccessPercent);
                var local = new LocalJsonScriptHandler(provider);
                Assert.Same(local, new JsonScriptSourceFactory(provider, local, new RemoteJsonScriptHandler()).GetJsonFileScriptHandler());
            }
            finally
            {
                if (saved != null)
                {
                    File.WriteAllText(path, saved);
                }
                else
                {
                    File.Delete(path);
                }
            }
        }
    }

    [CollectionDefinition("PlayerConf", DisableParallelization = true)]
    public class PlayerConfCollection
    {
    }
}
