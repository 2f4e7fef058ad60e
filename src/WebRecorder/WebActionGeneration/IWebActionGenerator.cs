using TelraVan.WebRecorder.Model;

namespace WebRecorder.WebActionGeneration
{
    /// <summary>
    /// Turns web events into web actions.
    /// </summary>
    public interface IWebActionGenerator
    {
        /// <summary>
        /// Processes the specified web events.
        /// </summary>
        /// <param name="webEvents">The web events.</param>
        void Process(WebEvent webEvents);
    }
}
