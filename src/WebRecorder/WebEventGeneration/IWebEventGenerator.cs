using TelraVan.WebRecorder.Model;

namespace WebRecorder.WebEventGeneration
{
    /// <summary>
    /// Represents the known WebEvent builder.
    /// </summary>
    public interface IWebEventGenerator
    {
        /// <summary>
        /// Processes the specified raw event.
        /// </summary>
        /// <param name="rawEvent">The raw event.</param>
        void Process(WebRawEvent rawEvent);
    }
}
