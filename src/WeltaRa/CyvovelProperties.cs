namespace WeltaRa
{
    /// <summary>
    /// Limits the site sends with the recording data and the recorders read while they record.
    /// </summary>
    public class CyvovelProperties
    {
        public static readonly CyvovelProperties Instance = new CyvovelProperties();

        /// <summary>
        /// The largest web page (HTML, in bytes) a web step keeps.
        /// </summary>
        public int WebHtmlByteSizeLimit { get; private set; }

        private CyvovelProperties()
        {
        }

        public void Initialize(int webHtmlByteSizeLimit)
        {
            WebHtmlByteSizeLimit = webHtmlByteSizeLimit;
        }
    }
}
