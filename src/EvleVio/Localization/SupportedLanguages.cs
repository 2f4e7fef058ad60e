/*
 * Lists the languages the UI can switch to, keyed by English display name, each with a culture
 * code and a flag image. The chosen culture code is read and written through the AppSettings
 * singleton. ReadCurrentLanguage turns the stored code back into a display name. The "(default)"
 * entry, whose code is null, stands for no explicit choice.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using EvleVio.Properties;
using WeltaRa.Config;

namespace EvleVio.Localization
{
	public static class SupportedLanguages
	{
	    public const string STR_Default = "(default)";
	    public const string STR_Japanese = "Japanese";
	    public const string STR_JaJP = "ja-JP";
	    public const string STR_English = "English";
	    public const string STR_EnUS = "en-US";
	    public const string STR_Spanish = "Spanish";
	    public const string STR_SPA = "es-ES";
	    public const string STR_Russian = "Russian";
	    public const string STR_RuRU = "ru-RU";
	    public const string STR_French = "French";
	    public const string STR_FrFR = "fr-FR";
	    public const string STR_German = "German";
	    public const string STR_DeDE = "de-DE";
	    public const string STR_Portuguese = "Portuguese";
	    public const string STR_PtBR = "pt-BR";
	    public const string STR_Chinese = "Chinese";
	    public const string STR_ZhCN = "zh-CN";

	    static SupportedLanguages()
		{
            // Built once before first use. Each culture code appears once, so the reverse lookup
            // in ReadCurrentLanguage matches at most one key.
            Languages = new Dictionary<string, SupportedLanguge>
	            {
	                { STR_Default, new SupportedLanguge(null,Resources.flag_icon_windows) },
	                { STR_English, new SupportedLanguge(STR_EnUS,Resources.flag_icon_USA) },
	                { STR_Chinese, new SupportedLanguge(STR_ZhCN, Resources.flag_icon_China) },
	                { STR_German, new SupportedLanguge(STR_DeDE, Resources.flag_icon_Germany) },
	                { STR_Japanese, new SupportedLanguge(STR_JaJP, Resources.flag_icon_Japan) },
	                { STR_French, new SupportedLanguge(STR_FrFR, Resources.flag_icon_France) },
	                { STR_Spanish, new SupportedLanguge(STR_SPA, Resources.flag_icon_Spain) },
	                { STR_Russian, new SupportedLanguge(STR_RuRU, Resources.flag_icon_Russia) },
	                { STR_Portuguese, new SupportedLanguge(STR_PtBR, Resources.flag_icon_Brazil) },
	            };
		 }

		/// <summary>
		/// Immutable pair of culture code and flag image for one table entry.
		/// </summary>
		public class SupportedLanguge
		{
		    private readonly string localeName;   
		    private readonly Image image;

		    public SupportedLanguge(string localeName, Image image)
		    {
		        this.localeName = localeName;
		        this.image = image;
		    }

		    public string LocaleName
		    {
		        get { return localeName; }
		    }

		    public Image Image
		    {
		        get { return image; }
		    }

		}

        public static Dictionary<string, SupportedLanguge> Languages { get; private set; }

        /// <summary>
        /// Reverse lookup by linear scan, so a stored "de-DE" returns "German". A null locale,
        /// including one from a failed read, or a code not in the table such as "it-IT", returns
        /// "(default)".
        /// </summary>
        public static string ReadCurrentLanguage()
        {
            var locale = ReadCurrentLocale();
            if (locale != null)
            {
                foreach (var key in Languages.Keys)
                {
                    if (Languages[key].LocaleName == locale)
                        return key;
                }
            }
            return STR_Default;
        }

        /// <summary>
        /// Any exception from the settings store is swallowed and reported as null, which
        /// ReadCurrentLanguage treats as the default language.
        /// </summary>
        public static string ReadCurrentLocale()
        {
            try
            {
                return AppSettings.getInstance().ApplicationLocale;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the code into the shared settings and persists it at once. Nothing here applies
        /// the new culture to the running UI.
        /// </summary>
        public static void SaveLocale(string chosenLocale)
        {
            AppSettings.getInstance().ApplicationLocale = chosenLocale;
            AppSettings.getInstance().storeSettings();
        }
    }
}
