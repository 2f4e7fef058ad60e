/*
 * Loads the player settings once through IPlayerSettingsFileHandler, caches them, and corrects the
 * Selenium driver versions before any caller sees them. The first GetSettings call reads the file.
 * BuildSettings then derives the Chrome and Edge driver versions from the browser executables
 * found through the registry App Paths keys, and raises the IE version to its default floor. Every
 * caller gets the same cached object, which UpdateUsePlaywright changes in place and writes back.
 */
using System.Diagnostics;
using TelraVan.Interfaces.Player;
using Microsoft.Win32;
using NLog;
using Logger = NLog.Logger;

namespace TelraVan.Player.Settings
{
    public class PlayerSettingsProvider : IPlayerSettingsProvider
    {
        /// <summary>
        /// Null until the first GetSettings call, then shared by all callers, so a change made
        /// through one reference is seen by all.
        /// </summary>
        private PlayerConfigurationData playerConfigurationData;
        private readonly IPlayerSettingsFileHandler playerSettingsFileHandler;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly object lockObj = new object();

        public PlayerSettingsProvider(IPlayerSettingsFileHandler playerSettingsFileHandler)
        {
            this.playerSettingsFileHandler = playerSettingsFileHandler;
        }

        public PlayerConfigurationData GetSettings()
        {
            // The outer check skips the lock once settings are loaded. The inner check, made under
            // the lock, stops a thread that was waiting on the lock from loading a second time.
            if (this.playerConfigurationData == null)
            {
                lock (this.lockObj)
                {
                    if (this.playerConfigurationData == null)
                    {
                        this.playerConfigurationData = LoadSettings();
                    }

                }
            }
            return this.playerConfigurationData;
        }

        public void UpdateUsePlaywright(bool usePlaywright)
        {
            PlayerConfigurationData configurationData = GetSettings();
            configurationData.UsePlaywright = usePlaywright;
            // Writes the whole cached object, so the driver versions chosen by BuildSettings at
            // load are saved to the file too, not just this flag.
            this.playerSettingsFileHandler.Write(configurationData);
        }

        private PlayerConfigurationData LoadSettings()
        {
            PlayerConfigurationData configurationData = this.playerSettingsFileHandler.Read();

            // Runs before the object is cached, so no caller ever sees the unadjusted driver
            // versions.
            this.BuildSettings(configurationData);

            return configurationData;
        }

        private void BuildSettings(PlayerConfigurationData configurationData)
        {
            this.ChooseSeleniumChromeDriverVersion(configurationData);
            this.ChooseSeleniumEdgeDriverVersion(configurationData);
            this.ChooseSeleniumIeDriverVersion(configurationData);
        }

        private void ChooseSeleniumIeDriverVersion(PlayerConfigurationData configurationData)
        {
            // CompareVersions returns only 1 or -1, so ">= 0" means the configured value is at
            // least the default. For example "4.0" is kept, while "2.5" or text that won't parse
            // becomes "3.0".
            string validSeleniumIEDriverVersion = CompareVersions(configurationData.SeleniumIEDriverVersion, PlayerConfigurationData.DefaultSeleniumIEDriverVersion) >= 0
                ? configurationData.SeleniumIEDriverVersion
                : PlayerConfigurationData.DefaultSeleniumIEDriverVersion;

            configurationData.SeleniumIEDriverVersion = validSeleniumIEDriverVersion;
        }

        private object FindAppPathFromRegistry(string appName)
        {
            // Tries the per-user registration first, then the machine-wide one. Registry.GetValue
            // returns null when the key is missing, and null here means not found.
            var appPath = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\App Paths\" + appName, "", null);

            if (appPath != null)
            {
                return appPath;
            }

            appPath = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\App Paths\" + appName, "", null);

            if (appPath != null)
            {
                return appPath;
            }

            return null;
        }

        private void ChooseSeleniumChromeDriverVersion(PlayerConfigurationData configurationData)
        {
            if (!configurationData.OverrideSeleniumChromeDriverVersion)
            {
                object chromeFileLocation = this.FindAppPathFromRegistry("chrome.exe");

                if (chromeFileLocation != null)
                {
                    this.logger.Info("Chrome: " + FileVersionInfo.GetVersionInfo(chromeFileLocation.ToString()).FileVersion);
                    configurationData.SeleniumChromeDriverVersion = GetSeleniumDriverVersion(FileVersionInfo.GetVersionInfo(chromeFileLocation.ToString()).FileVersion, 72, PlayerConfigurationData.DefaultSeleniumChromeDriverVersion);
                }
                else
                {
                    this.logger.Info("Couldn't find Chrome version");
                    configurationData.SeleniumChromeDriverVersion = PlayerConfigurationData.DefaultSeleniumChromeDriverVersion;
                }
            }
        }

        private void ChooseSeleniumEdgeDriverVersion(PlayerConfigurationData configurationData)
        {
            // This also checks the Chrome override flag, so setting it keeps the Edge version from
            // the file as well.
            if (!configurationData.OverrideSeleniumChromeDriverVersion)
            {
                var edgeFileLocation = this.FindAppPathFromRegistry("msedge.exe");

                if (edgeFileLocation != null)
                {
                    this.logger.Info("Edge: " + FileVersionInfo.GetVersionInfo(edgeFileLocation.ToString()).FileVersion);
                    configurationData.SeleniumEdgeDriverVersion = GetSeleniumDriverVersion(FileVersionInfo.GetVersionInfo(edgeFileLocation.ToString()).FileVersion, 104, PlayerConfigurationData.DefaultSeleniumEdgeDriverVersion);
                }
                else
                {
                    this.logger.Info("Couldn't find Edge version");
                    configurationData.SeleniumEdgeDriverVersion = PlayerConfigurationData.DefaultSeleniumEdgeDriverVersion;
                }
            }
        }
        private string GetSeleniumDriverVersion(string fileVersion, int minimalVersion, string defaultVersion)
        {
            try
            {
                // Takes the text before the first dot as the major number. With no dot, IndexOf
                // gives -1 and Substring throws; a null version also throws. Either way the
                // exception is logged and the default is returned.
                int driverVersion = int.Parse(fileVersion.Substring(0, fileVersion.IndexOf('.')));

                // The test is strictly greater, so a major version equal to minimalVersion still
                // gets defaultVersion.
                if (driverVersion > minimalVersion)
                {
                    return driverVersion + ".0";
                }
            }
            catch (System.Exception e)
            {
                this.logger.WarnException("Failed parsing version from registry settings", e);
            }

            return defaultVersion;
        }

        private int CompareVersions(string version1, string version2)
        {
            try
            {
                float currentValue = float.Parse(version1);
                float defaultValue = float.Parse(version2);

                // Parses with the current culture and compares as floats, so with a "." decimal
                // separator "3.10" reads as 3.1 and ranks below "3.5". A parse failure is logged
                // and returns -1.
                return currentValue >= defaultValue ? 1 : -1;
            }
            catch (System.Exception e)
            {
                this.logger.WarnException("Failed parsing version from user settings", e);
                return -1;
            }
        }
    }
}
