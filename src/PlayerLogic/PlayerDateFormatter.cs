/*
 * Turns dates into display strings and picks date format patterns for play parameters and script
 * instructions. Callers set Date and, for the instruction-based methods, Instruction before
 * calling; GetPlayParameterFormattedDate fills Date itself from the parameter. When the plugin
 * type calculated for the instruction is PlayableScriptPluginType.SAP, the current user's date
 * format from the app context is used; otherwise the current culture's short date pattern is used.
 */
using System;
using System.Globalization;
using WeltaRa.PlayerData;
using WeltaRa.Text;
using TelraVan;
using TelraVan.Player.PlayableScript;
using TelraVan.Player.PlayParameter;
using PlayerLogic.PlayerPlugins;

namespace PlayerLogic
{
    public class PlayerDateFormatter
    {
        public DateTime Date { get; set; }
        public PlayableScriptBaseInstruction Instruction { get; set; }

        /// <summary>
        /// Read on every call, so it follows changes to CultureInfo.CurrentCulture; under en-US it
        /// yields "M/d/yyyy".
        /// </summary>
        public static string LocaleDateFormat
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; }
        }

        public string GetPlayParameterFormattedDate(PlayParameterValue paramValue)
        {
            if (paramValue.IsDate)
            {
                // A named format takes priority over generic parsing; TryParse with the current
                // culture runs only when the name resolves to no format.
                SapDateFormat format = SapDateFormatUtils.GetFormatByName(paramValue.Format);

                if (format != null)
                {
                    Date = format.ConvertStringToDate(paramValue.Value);
                }
                else
                {
                    DateTime result;
                    // A failed parse leaves Date as it was, so a value set earlier on this
                    // instance is still what gets formatted.
                    if (DateTime.TryParse(paramValue.Value, out result))
                        Date = result;
                }
            }

            // Date still at its default means nothing was parsed, or the parameter is not a date,
            // so the raw parameter text is returned unchanged.
            if(Date != default(DateTime))
                return GetLocaleDate();

            return paramValue.Value;
        }

        public string GetDateFormatForInstruction()
        {
            // Returns null for instructions without the extended date check; Instruction must be
            // set before calling.
            if (Instruction.IsDateExtendedCheck)
            {
                PluginTypeCalculator calc = new PluginTypeCalculator();

                if (calc.Calculate(Instruction) == PlayableScriptPluginType.SAP)
                {
                    UserFormatsData userFormats = PlayerAppContext.GetInstance().CurrentUserFormats;
                    if (userFormats != null && userFormats.DateFormat != null)
                    {
                        return userFormats.DateFormat.Name;
                    }
                }

                // Reached for non-SAP instructions, and for SAP ones when the user has no date
                // format configured.
                return LocaleDateFormat;
            }

            return null;
        }

        public string GetVariableFormattedDate()
        {
            PluginTypeCalculator calc = new PluginTypeCalculator();

            if (calc.Calculate(Instruction) == PlayableScriptPluginType.SAP)
            {
                return GetSapDate();
            }

            return GetLocaleDate();
        }

        /// <summary>
        /// Only tests that the value parses under the current culture; the returned pattern is the
        /// locale's, not necessarily the layout the value was written in.
        /// </summary>
        public static string TryFindFormatForValue(string value)
        {
            DateTime dummyDate;
            if (DateTime.TryParse(value, out dummyDate))
                return LocaleDateFormat;

            return null;
        }

        private string GetSapDate()
        {
            UserFormatsData userFormats = PlayerAppContext.GetInstance().CurrentUserFormats;
            if (userFormats != null && userFormats.DateFormat != null)
            {
                return userFormats.DateFormat.ConvertDateToSapString(Date);
            }

            // With no user date format there is nothing to convert with, so the date formats to an
            // empty string.
            return string.Empty;
        }

        private string GetLocaleDate()
        {
            return Date.ToString(LocaleDateFormat);
        }
    }
}
