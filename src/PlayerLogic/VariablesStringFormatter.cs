using System;
using System.Collections.Generic;
using System.Globalization;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic
{
    /// <summary>
    /// Puts the final values of an instruction's variables into a text, in place of their
    /// {name} placeholders. E.g. "Type {input}" with input = "abc" gives "Type abc".
    /// </summary>
    public class VariablesStringFormatter : IVariablesStringFormatter
    {
        public string FormatWithFinalValue(string variablesText, List<PlayableScriptVariable> variables)
        {
            return FormatWithFinalValue(variablesText, variables, null);
        }

        /// <summary>
        /// With a date format, a final value that reads as a date is written in that format.
        /// Placeholders of unknown names stay as written; a null text stays null.
        /// </summary>
        public string FormatWithFinalValue(string variablesText, List<PlayableScriptVariable> variables, string dateFormat)
        {
            if (string.IsNullOrEmpty(variablesText) || variables == null)
            {
                return variablesText;
            }

            foreach (PlayableScriptVariable variable in variables)
            {
                if (variable.Name != null)
                {
                    variablesText = variablesText.Replace("{" + variable.Name + "}", FormatValue(variable.FinalValue, dateFormat));
                }
            }

            return variablesText;
        }

        private string FormatValue(string value, string dateFormat)
        {
            DateTime date;
            if (!string.IsNullOrEmpty(dateFormat) && value != null && !DateTime.TryParseExact(value, dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                && DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return date.ToString(dateFormat);
            }

            return value ?? string.Empty;
        }
    }
}
