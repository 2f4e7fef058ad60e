/*
 * Declares one call that tries to build a rule discovery result for a web event. It uses the page
 * and component HTML, a folder path, the previous action, earlier labels keyed by type and input
 * value, and a date format.
 */
using HtmlAgilityPack;
using WebRecorder.Rules;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using System.Collections.Generic;

namespace TelraVan.Rules
{
    /// <summary>
    /// Handles automatic rule generation using AI services
    /// </summary>
    public interface IAutoGenerateRuleHandler
    {
        RuleDiscoveryResult TryGenerateRuleWithAI(
            WebEvent webEvent,
            HtmlDocument html,
            HtmlDocument componentDom,
            string folderPath,
            WebAction prevAction,
            Dictionary<(string Type, string InputValue), string> previousLabels,
            string dateFormat);
    }
}
