namespace TelraVan.WebRecorder.Model
{
    /// <summary>
    /// The application a web event belongs to. RulesFileName is the key of its rules file in
    /// WebRecorderContext.RuleFiles, or null when no rules file matched.
    /// </summary>
    public class ApplicationDetails
    {
        public string ApplicationName { get; set; }
        public string ApplicationDescription { get; set; }
        public string RulesFileName { get; set; }

        /// <summary>
        /// The name shown for the application: its name, followed by its description when there
        /// is one, e.g. "SAP Fiori - Orders".
        /// </summary>
        public string AppDisplayName
        {
            get { return string.IsNullOrEmpty(ApplicationDescription) ? ApplicationName : ApplicationName + " - " + ApplicationDescription; }
        }
    }
}
