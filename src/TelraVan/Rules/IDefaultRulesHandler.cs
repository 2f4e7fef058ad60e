using HtmlAgilityPack;
using TelraVan.WebRecorder.Model;

namespace TelraVan.Rules
{
    /// <summary>
    /// Interface for handling default rule processing and application.
    /// Provides cohesive operations for default rule lookup and state management.
    /// </summary>
    public interface IDefaultRulesHandler
    {
        /// <summary>
        /// Attempts to find a default rule for the given context.
        /// </summary>
        /// <param name="html">The HTML document context</param>
        /// <param name="elementTagName">HTML element tag name</param>
        /// <param name="eventType">Type of web event</param>
        /// <param name="webEvent">Web event containing node information</param>
        /// <returns>Rule discovery result if a default rule is found and valid</returns>
        RuleDiscoveryResult FindDefaultRule(
            HtmlDocument html,
            string elementTagName,
            string eventType,
            WebEvent webEvent);
    }
}
