/*
 * Declares rule discovery for a web event against an HTML document and a named app rule file. It
 * also declares reloading the rules, optionally from a test rules folder.
 */
using HtmlAgilityPack;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using System.Collections.Generic;

namespace TelraVan.Rules
{
    public interface IRuleDiscoveryHandler
    {
        public RuleDiscoveryResult Discover(WebEvent webEvent,
            HtmlDocument html,
            string appRuleFileName,
            WebAction prevAction,
            Dictionary<(string Type, string InputValue), string> previousLabels,
            string dateFormat);

        void ReloadRules(string testRulesFolder = null);
    }
}
