/*
 * Holds date, time and number formatting options plus two feature flags. It also offers a factory
 * for default values, and two helpers that derive the single separator character used in the date
 * format and in the time format.
 */
using WeltaRa.Interfaces;
using System;
using System.Linq;

namespace WeltaRa.System;

public class SystemSettings: ISystemSettings
{
    public string DateFormat { get; set; } = string.Empty;

    public string NumberGroupSeparator { get; set; } = string.Empty;

    public string NumberDecimalSeparator { get; set; } = string.Empty;

    public string TimeFormat { get; set; } = string.Empty;

    public bool UseAiAsRecordingFallback { get; set; } = false;
    public bool FormatNumberWithAllSeparators { get; set; } = false;

    public static SystemSettings DefaultSettings => new SystemSettings()
    {
        DateFormat = "MM/DD/YYYY",
        TimeFormat = "HH:mm:ss",
        NumberDecimalSeparator = ".",
        NumberGroupSeparator = ",",
        UseAiAsRecordingFallback = false,
        FormatNumberWithAllSeparators = false
    };

    public string GetDateSeparator()
    {
        if (!string.IsNullOrEmpty(DateFormat))
        {
            var separators = DateFormat.ToCharArray()
                .Where(c => !char.IsLetter(c))
                .Distinct();

            // Counts the distinct non-letter characters. "MM/DD/YYYY" yields only '/', so the
            // result is "/". "DD.MM YYYY" yields '.' and ' ', and the space is skipped, so the
            // result is ".". With two characters and no space, the first one found wins. Three or
            // more distinct characters throw.
            return separators.Count() switch
            {
                0 => string.Empty,
                1 => separators.First().ToString(),
                2 => separators.Any(c => c == ' ') ? separators.First(c => c != ' ').ToString()
                                                  : separators.First().ToString(),
                _ => throw new ArgumentException("Too many separators in date format " + DateFormat)
            };
        }
        else
            return "/";
    }

    /// <summary>
    /// Returns the first non-letter of the format, so "HH:mm:ss" gives ":". An empty format falls
    /// back to ":". A format with no non-letter yields the default char '\0' as a one-character
    /// string.
    /// </summary>
    public string GetTimeSeparator()
    {
        //get time seperator
        if (string.IsNullOrEmpty(TimeFormat))
            return ":";
        else
            return TimeFormat.ToCharArray().FirstOrDefault(c => !Char.IsLetter(c)).ToString();
    }
}
