using System.Globalization;
using System.Threading;
using NLog;

namespace EvleVio.Localization
{
    /// <summary>
    /// Applies the language the user chose (SupportedLanguages, stored in the application
    /// settings) to the localized strings and to the UI thread. The default choice (no locale
    /// stored) keeps the system's UI language.
    /// </summary>
    public class LocalizationHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public LocalizationHandler()
        {
            ApplyCurrentLocale();
        }

        public void ApplyCurrentLocale()
        {
            string locale = SupportedLanguages.ReadCurrentLocale();
            CultureInfo culture = locale != null ? new CultureInfo(locale) : CultureInfo.CurrentUICulture;
            CyvovelStrings.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Logger.Info("Application language: " + culture.Name);
        }
    }
}
