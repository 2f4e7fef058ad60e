using System.Collections.Generic;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Application-wide settings of a rules file: other hosts that count as the same application
    /// and the date formats the application shows and the recorder writes.
    /// </summary>
    public class ApplicationInformation
    {
        public List<string> SameApplicationUrls { get; set; }
        public string AppDateFormat { get; set; }
        public string RecordedDateFormat { get; set; }
    }
}
