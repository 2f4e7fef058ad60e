using WeltaRa.Text;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// The SAP user's date and decimal formats, as recorded with a step or read from the current
    /// system. Either may be null when unknown.
    /// </summary>
    public class UserFormatsData
    {
        public SapDateFormat DateFormat { get; set; }

        /// <summary>
        /// The decimal notation key of the user (DCPFM), e.g. "X" for 1,234,567.89.
        /// </summary>
        public string DecimalFormat { get; set; }
    }
}
