using HtmlAgilityPack;
using TelraVan.WebRecorder.Model;

namespace WebRecorder.Rules
{

    /// <summary>
    /// Supplies a result when no rule file matches, and for scroll events.
    /// </summary>
    public interface IDefaultRulesHandler
    {
        RuleDiscoveryResult FindDefaultRule(HtmlDocument html, string elementTagName, string eventType, WebEvent webEvent);
    }
}
