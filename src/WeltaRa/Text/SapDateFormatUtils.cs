using System;
using System.Collections.Generic;
using System.Globalization;

namespace WeltaRa.Text
{
    /// <summary>
    /// The SAP user date formats (DATFM 1-9, A-C) and their lookups.
    /// </summary>
    public static class SapDateFormatUtils
    {
        /// <summary>
        /// In DATFM order; where two formats share a name, lookups by name or by shape find the
        /// first.
        /// </summary>
        private static readonly List<SapDateFormat> Formats = new List<SapDateFormat>
        {
            new SapDateFormat("DD.MM.YYYY", "1"),
            new SapDateFormat("MM/DD/YYYY", "2"),
            new SapDateFormat("MM-DD-YYYY", "3"),
            new SapDateFormat("YYYY.MM.DD", "4"),
            new SapDateFormat("YYYY/MM/DD", "5"),
            new SapDateFormat("YYYY-MM-DD", "6"),
            new SapJapaneseDateFormat("GYY.MM.DD", "7"),
            new SapJapaneseDateFormat("GYY/MM/DD", "8"),
            new SapJapaneseDateFormat("GYY-MM-DD", "9"),
            new SapDateFormat("YYYY/MM/DD", "A", new HijriCalendar()),
            new SapDateFormat("YYYY/MM/DD", "B", new UmAlQuraCalendar()),
            new SapDateFormat("YYYY/MM/DD", "C", new PersianCalendar())
        };

        /// <summary>
        /// The trace key is the DATFM key the recorder writes ("1".."9", "A".."C"). Null or an
        /// unknown key gives null.
        /// </summary>
        public static SapDateFormat GetFormatByTraceKey(string traceKey)
        {
            return Formats.Find(format => String.Equals(format.Value, traceKey, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Looks a format up by its pattern name, e.g. "DD.MM.YYYY", ignoring case. Null or an
        /// unknown name gives null.
        /// </summary>
        public static SapDateFormat GetFormatByName(string name)
        {
            return Formats.Find(format => String.Equals(format.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Finds the first format in which the value reads as a date, e.g. "31.12.2020" gives
        /// "DD.MM.YYYY". Null when none does.
        /// </summary>
        public static SapDateFormat FindFormat(string value)
        {
            DateTime date;
            return Formats.Find(format => format.TryConvertStringToDate(value, out date));
        }
    }
}
