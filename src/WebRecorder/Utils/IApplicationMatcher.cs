using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace WebRecorder.Utils
{
    /// <summary>
    /// This interface represents an application type matcher
    /// </summary>
    public interface IApplicationMatcher
    {
        /// <summary>
        /// Matches the application.
        /// </summary>
        /// <param name="webEvent">The web event.</param>
        /// <returns>ApplicationDetails.</returns>
        ApplicationDetails MatchApplication(WebEvent webEvent);
    }
}
