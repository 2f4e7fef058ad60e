/*
 * Holds the result of a rule match: the rule, the matched HTML node, its message parameters and
 * the name of the rules file it came from.
 */
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using System.Collections.Generic;
using WebRecorder.Utils;
using WebRecorder.Common.Context;

namespace WebRecorder.Rules
{
	public class RuleDiscoveryResult
	{
		public RuleObject Rule { get; set; }
		public HtmlNode Node { get; set; }

		public Dictionary<string, WebActionMessageParameter> MessageParameters { get; set; }

		public string RuleFileName { get; set; }

		/// <summary>
		/// Not set by the constructor, so it stays null unless a caller assigns it.
		/// </summary>
		public string tooLongLabelName { get; set; }


		public RuleDiscoveryResult(RuleObject rule, HtmlNode node, Dictionary<string, WebActionMessageParameter> messageParameters, string ruleFileName)
        {
            this.Rule = rule;
            this.Node = node;
            this.MessageParameters = messageParameters;
			this.RuleFileName = ruleFileName;
        }
    }
}
