using System;
using System.Text.RegularExpressions;

namespace WeltaRa.Text
{
    /// <summary>
    /// SAP's Japanese date formats (DATFM 7, 8, 9, "GYY.MM.DD"): the year is counted in the
    /// Japanese era, which is written as one letter before it, e.g. 2020-12-31 is "R02.12.31".
    /// </summary>
    public class SapJapaneseDateFormat : SapDateFormat
    {
        /// <summary>
        /// Era letters (and their kanji) with the first day of each era, newest first.
        /// </summary>
        private static readonly string[] EraSymbols = { "R", "H", "S", "T", "M" };
        private static readonly string[] EraKanji = { "令", "平", "昭", "大", "明" };
        private static readonly DateTime[] EraStarts =
        {
            new DateTime(2019, 5, 1), new DateTime(1989, 1, 8), new DateTime(1926, 12, 25),
            new DateTime(1912, 7, 30), new DateTime(1868, 9, 8)
        };

        internal const string EraSymbolsPattern = "[RHSTM令平昭大明]";

        public SapJapaneseDateFormat(string name, string value) : base(name, value)
        {
        }

        public override string ConvertDateToSapString(DateTime date)
        {
            int era = 0;
            while (era < EraStarts.Length - 1 && date < EraStarts[era])
            {
                era++;
            }
            int yearInEra = date.Year - EraStarts[era].Year + 1;
            return FormatParts(yearInEra.ToString("D2"), date.Month, date.Day, EraSymbols[era]);
        }

        protected override DateTime ToDateTime(Match match)
        {
            string symbol = match.Groups["g"].Value;
            int era = Array.IndexOf(EraSymbols, symbol);
            if (era < 0)
            {
                era = Array.IndexOf(EraKanji, symbol);
            }
            return new DateTime(EraStarts[era].Year + int.Parse(match.Groups["y"].Value) - 1,
                int.Parse(match.Groups["m"].Value), int.Parse(match.Groups["d"].Value));
        }

        /// <summary>
        /// Removes the era symbols, so "R02.12.31" gives "02.12.31".
        /// </summary>
        public static string RemoveJapanesesYearSimbolCharacters(string value)
        {
            if (value == null)
            {
                return null;
            }
            return Regex.Replace(value, EraSymbolsPattern, string.Empty);
        }
    }
}
