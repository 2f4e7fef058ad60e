/*
 * Sets Internet Explorer's protected-mode value for security zones 1 to 4 to 0 in the current
 * user's registry, and later writes back the values it found there. Both the key path and the
 * value name come from player settings, and nothing runs unless the change setting is on. Each
 * write first records the old value in a shared map. Reset replays that map, so it only restores
 * something after a successful enable. Every failure is logged, not thrown.
 */
using System;
using System.Collections.Generic;
using NLog;
using TelraVan.Interfaces.Player;
using Microsoft.Win32;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class ProtectionModeChangerForIeSelenium
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        readonly IPlayerSettingsProvider playerSettingsProvider;
        /// <summary>
        /// Zone number to protected-mode value as read before the last write; cleared at the start
        /// of every change.
        /// </summary>
        readonly Dictionary<int,int> prevSettingDictionary = new Dictionary<int, int>();

        public ProtectionModeChangerForIeSelenium(IPlayerSettingsProvider playerSettingsProvider)
        { this.playerSettingsProvider = playerSettingsProvider; }

        public void EnableProtectionModeRegistryForAllSites()
        {
            try
            {
                if (playerSettingsProvider.GetSettings().ShouldChangeIEBrowserProtectionModeRegistry)
                {
                    TryEnableProtectionModeRegistryForAllSites();
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed To Change IE Browser Protection Mode ", ex);
            }
        }

        public void ResetIeBrowserProtectionMode()
        {
            try
            {
                if (playerSettingsProvider.GetSettings().ShouldChangeIEBrowserProtectionModeRegistry)
                {
                    // Passes a copy because the change clears this map first, which would
                    // otherwise empty the input before it is read. After a reset, the map holds
                    // the values that were just overwritten.
                    ChangeIeProtectionModeForAllZonesByDictionary(new Dictionary<int, int>(this.prevSettingDictionary));
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed To Reset IE Browser Protection Mode ", ex);
            }
        }

        void TryEnableProtectionModeRegistryForAllSites()
        {
            Dictionary<int, int> valuesDictionary = new Dictionary<int, int>();
            // Builds {1:0, 2:0, 3:0, 4:0}.
            for (int zone = 1; zone < 5; zone++)
            {
                valuesDictionary.Add(zone, 0);
            }
            ChangeIeProtectionModeForAllZonesByDictionary(valuesDictionary);
        }

        void ChangeIeProtectionModeForAllZonesByDictionary(Dictionary<int, int> valuesDictionary)
        {
            this.prevSettingDictionary.Clear();
            RegistryKey zoneKeyParent = Registry.CurrentUser.OpenSubKey(playerSettingsProvider.GetSettings().IEBrowserSecuritySettingKeyRegistry, true);
            // If the parent key is missing, nothing changes and the map stays empty, so a later
            // reset restores nothing.
            if (zoneKeyParent != null)
            {
                foreach (int zoneIndex in valuesDictionary.Keys)
                {
                    RegistryKey zoneKey = zoneKeyParent.OpenSubKey(zoneIndex.ToString(), true);
                    // Zones without a subkey are skipped and left out of the map.
                    if (zoneKey != null)
                    {
                        UpdateProtectionModeValueAndUpdatePrevValueMap(valuesDictionary[zoneIndex], zoneKey, zoneIndex);
                    }
                }
            }
        }

        void UpdateProtectionModeValueAndUpdatePrevValueMap(int protectionModeValue, RegistryKey zoneKey, int zoneIndex)
        {
            object value = zoneKey.GetValue(playerSettingsProvider.GetSettings().IEBrowserProtectionModeRegistryAttribute);
            // A zone that lacks the value is neither written nor recorded. Each recorded value
            // must parse as an int, otherwise the exception ends the loop, leaving earlier zones
            // changed.
            if (value != null)
            {
                this.prevSettingDictionary.Add(zoneIndex, int.Parse(value.ToString()));
                zoneKey.SetValue(playerSettingsProvider.GetSettings().IEBrowserProtectionModeRegistryAttribute, protectionModeValue);
                zoneKey.Close();
            }
        }
    }
}
