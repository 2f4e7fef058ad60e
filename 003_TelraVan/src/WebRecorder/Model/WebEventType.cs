namespace TelraVan.WebRecorder.Model
{
    /// <summary>
    /// Kinds of event that the web recorder raises.
    /// </summary>
    public enum WebEventType
    {
        UserAction,
        Message,
        WebNavigation,
        ExpectedWindow,
        /// <summary>
        /// Ends the recording.
        /// </summary>
        Stop,
        FieldGrouping
    }
}
