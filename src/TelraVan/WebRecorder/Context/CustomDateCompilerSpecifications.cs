/*
 * Holds the settings a custom date compiler needs: a method name plus day, month and year
 * specification strings and a month-numbering flag. The static classes collect the allowed method
 * names and date descriptors as string constants, and each has a list so callers can enumerate the
 * valid choices.
 */
using System.Text.RegularExpressions;

namespace TelraVan.WebRecorder.Context
{
    // this class contains all configurable fields for any custom date compiler method
    public class CustomDateCompilerSpecifications
    {
        /// <summary>
        /// Starts as an empty string, which matches none of the names in
        /// CustomDateCompilerMethod.Methods until a caller assigns one.
        /// </summary>
        public string Method { get; set; } = string.Empty;
        public string DaySpecification { get; set; }
        public string MonthSpecification { get; set; }
        public string YearSpecification { get; set; }
        public bool IsMonthStartWith0 { get; set; } = false;

    }

    public static class CustomDateCompilerMethod
    {
        public const string Regex = "Regex";
        /// <summary>
        /// The value contains a space and differs from the identifier, so comparisons must use the
        /// constant rather than the literal name.
        /// </summary>
        public const string DateDescriptor = "Date Descriptor";
        public const string AribaCalendar = "AribaCalendar";

        /// <summary>
        /// readonly fixes only the reference; entries can still be added or removed at runtime.
        /// </summary>
        public static readonly System.Collections.Generic.List<string> Methods = new System.Collections.Generic.List<string>()
        {
            Regex,
            DateDescriptor,
            AribaCalendar
        };
    }

    public static class DateDescriptor
    {
        public const string Today = "Today";

        public static readonly System.Collections.Generic.List<string> Descriptors = new System.Collections.Generic.List<string>()
        {
            Today
        };
    }
}
