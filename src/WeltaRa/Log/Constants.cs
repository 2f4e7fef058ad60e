namespace WeltaRa.Log
{
    public class Constants
    {
        /// <summary>
        /// Written to the log instead of a value that must not be logged.
        /// </summary>
        public const string SensitiveString = "***";
    }
}
