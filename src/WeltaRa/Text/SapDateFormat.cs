using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace WeltaRa.Text
{
    /// <summary>
    /// One of SAP's user date formats (the DATFM setting of the user master). Name is the pattern
    /// as SAP shows it, e.g. "DD.MM.YYYY"; Value is the DATFM key, e.g. "1". Dates are written and
    /// read in the format's calendar, which is Gregorian unless one is given.
    /// </summary>
    public class SapDateFormat
    {
        private readonly string name;
        private readonly string value;
        private readonly Calendar calendar;
        private readonly Regex parseRegex;

        public SapDateFormat(string name, string value) : this(name, value, new GregorianCalendar())
        {
        }

        public SapDateFormat(string name, string value, Calendar calendar)
        {
            this.name = name;
            this.value = value;
            this.calendar = calendar;
            this.parseRegex = new Regex("^" + ToRegexPattern(name) + "$");
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        protected Calendar Calendar
        {
            get { return calendar; }
        }

        /// <summary>
        /// Writes the date as SAP shows it in this format, e.g. 2020-12-31 as "31.12.2020".
        /// </summary>
        public virtual string ConvertDateToSapString(DateTime date)
        {
            return FormatParts(calendar.GetYear(date).ToString("D4"), calendar.GetMonth(date), calendar.GetDayOfMonth(date), null);
        }

        /// <summary>
        /// Reads text written in this format. Surrounding spaces are ignored; text of another
        /// shape or an impossible date gives false.
        /// </summary>
        public virtual bool TryConvertStringToDate(string dateStr, out DateTime date)
        {
            date = default(DateTime);
            Match match = dateStr == null ? Match.Empty : parseRegex.Match(dateStr.Trim());
            if (!match.Success)
            {
                return false;
            }
            try
            {
                date = ToDateTime(match);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Like TryConvertStringToDate, but text that does not read as a date gives
        /// default(DateTime).
        /// </summary>
        public DateTime ConvertStringToDate(string dateStr)
        {
            DateTime date;
            TryConvertStringToDate(dateStr, out date);
            return date;
        }

        /// <summary>
        /// Rewrites a date written in this format in the target format. Text that is not a date
        /// of this format is returned as it is.
        /// </summary>
        public string ConvertDateStringToTargetFormat(SapDateFormat targetFormat, string dateStr)
        {
            DateTime date;
            if (targetFormat == null || !TryConvertStringToDate(dateStr, out date))
            {
                return dateStr;
            }
            return targetFormat.ConvertDateToSapString(date);
        }

        public override string ToString()
        {
            return name + " (" + value + ")";
        }

        protected virtual DateTime ToDateTime(Match match)
        {
            return calendar.ToDateTime(int.Parse(match.Groups["y"].Value), int.Parse(match.Groups["m"].Value),
                int.Parse(match.Groups["d"].Value), 0, 0, 0, 0);
        }

        /// <summary>
        /// Puts the parts into the name's pattern: YYYY or YY take the year text, MM and DD the
        /// two-digit month and day, G the era symbol.
        /// </summary>
        protected string FormatParts(string year, int month, int day, string era)
        {
            return name.Replace("YYYY", year).Replace("YY", year).Replace("MM", month.ToString("D2"))
                .Replace("DD", day.ToString("D2")).Replace("G", era);
        }

        private static string ToRegexPattern(string pattern)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                string rest = pattern.Substring(i);
                if (rest.StartsWith("YYYY"))
                {
                    sb.Append(@"(?<y>\d{4})");
                    i += 3;
                }
                else if (rest.StartsWith("YY"))
                {
                    sb.Append(@"(?<y>\d{1,2})");
                    i += 1;
                }
                else if (rest.StartsWith("MM"))
                {
                    sb.Append(@"(?<m>\d{1,2})");
                    i += 1;
                }
                else if (rest.StartsWith("DD"))
                {
                    sb.Append(@"(?<d>\d{1,2})");
                    i += 1;
                }
                else if (pattern[i] == 'G')
                {
                    sb.Append("(?<g>" + SapJapaneseDateFormat.EraSymbolsPattern + ")");
                }
                else
                {
                    sb.Append(Regex.Escape(pattern[i].ToString()));
                }
            }
            return sb.ToString();
        }
    }
}
