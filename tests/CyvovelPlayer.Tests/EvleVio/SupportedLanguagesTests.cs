using System;
using System.Globalization;
using System.Threading;
using EvleVio.Localization;
using Microsoft.Win32;
using WeltaRa.Config;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The language chosen in the settings menu is stored through AppSettings (registry), read back
    /// on the next start, and applied to the localized strings.
    /// </summary>
    public class SupportedLanguagesTests
    {
        [Fact]
        public void SaveLocale_IsReadBackAfterRestart_AndStringsAnswerInIt()
        {
            string keyPath = @"Software\CyvovelPlayerTests\" + Guid.NewGuid();
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo stringsCulture = CyvovelStrings.Culture;
            try
            {
                AppSettings.init(Registry.CurrentUser.CreateSubKey(keyPath));
                SupportedLanguages.SaveLocale(SupportedLanguages.Languages[SupportedLanguages.STR_German].LocaleName);

                // A new start: the settings are read from the registry key again.
                AppSettings.init(Registry.CurrentUser.OpenSubKey(keyPath, true));
                AppSettings.getInstance().loadLocaleSettings();
                Assert.Equal(SupportedLanguages.STR_German, SupportedLanguages.ReadCurrentLanguage());

                new LocalizationHandler();
                Assert.Equal("de-DE", CyvovelStrings.Culture.Name);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
                // Only the neutral (English) strings exist, so German falls back to them.
                Assert.Equal("Version 1.2", string.Format(CyvovelStrings.AboutVersion, "1.2"));
                Assert.Equal("Acme Test Player", string.Format(CyvovelStrings.CYVOVEL_TestPlayer, "Acme"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                CyvovelStrings.Culture = stringsCulture;
                Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
            }
        }
    }
}
