namespace WeltaRa.Interfaces
{
    /// <summary>
    /// The user's date, time and number formats.
    /// </summary>
    public interface ISystemSettings
    {
        string DateFormat { get; set; }
        string NumberGroupSeparator { get; set; }
        string NumberDecimalSeparator { get; set; }
        string TimeFormat { get; set; }
        bool UseAiAsRecordingFallback { get; set; }
        bool FormatNumberWithAllSeparators { get; set; }
        string GetDateSeparator();
        string GetTimeSeparator();
    }
}
