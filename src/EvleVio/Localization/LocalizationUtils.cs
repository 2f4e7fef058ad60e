using System.Threading;

namespace EvleVio.Localization
{
    /// <summary>
    /// Helpers for threads the Player does not start itself (e.g. SAP GUI scripting events).
    /// </summary>
    public static class LocalizationUtils
    {
        /// <summary>
        /// Gives the calling thread the UI language of the localized strings, so that texts and
        /// logs written from it use the language the user chose.
        /// </summary>
        public static void FixCurrentUiCulture()
        {
            if (CyvovelStrings.Culture != null)
            {
                Thread.CurrentThread.CurrentUICulture = CyvovelStrings.Culture;
            }
        }
    }
}
