using TelraVan.WebRecorder.Model;
using HtmlAgilityPack;

namespace WebRecorder.Rules
{
    /// <summary>
    /// This interface represents Rule Discovery handler
    /// </summary>
    public interface IRuleDiscoveryHandler
    {
        /// <summary>
        /// Discovers the rule.
        /// </summary>
        /// <param name="webEvent">The web event.</param>
        /// <param name="html">The HTML.</param>
        /// <returns>RuleDiscoveryResult.</returns>
        RuleDiscoveryResult Discover(WebEvent webEvent, HtmlDocument html, string appRuleFileName, WebAction prevAction);
    }
}
