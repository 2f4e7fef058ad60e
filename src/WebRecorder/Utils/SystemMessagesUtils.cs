/*
 * Finds system messages on a recorded page and checks whether elements are visible. For an event,
 * it loads the page HTML, picks the rules file named by the event's application details, or
 * "FIORI_RULES" when none is named. It returns the first system message whose XPath matches nodes
 * that have text. Visibility is judged only from the inline style attributes of a node and its
 * ancestors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using NLog;
using WeltaRa.Text;

namespace WebRecorder.Utils
{
	public class SystemMessagesUtils
	{
		private Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Parses the event's HTML anew on every call.
		/// </summary>
		public Boolean IsEventContainsSystemMessage(WebEvent webEvent)
		{
			return GetSystemMessageAndNodesForEvent(webEvent) != null;
		}

		public TelraVan.WebRecorder.Pair<SystemMessages, HtmlNodeCollection> GetSystemMessageAndNodesForEvent(WebEvent webEvent)
		{
			if (webEvent.RawEvent != null && webEvent.RawEvent.HtmlDom != null)
			{
				HtmlDocument html = new HtmlDocument();
				// Changes HtmlAgilityPack's static parsing flags for the whole process, so form
				// elements hold their children as nested nodes in this and every later parse.
				HtmlNode.ElementsFlags.Remove("form");
				html.LoadHtml(webEvent.RawEvent.HtmlDom.RemoveNewLines());

				return GetSystemMessageAndNodesForEvent(webEvent, html);
			}

			else
			{
                if (webEvent.RawEvent == null) {
                    logger.Warn("GetSystemMessageAndNodesForEvent recieved webEvent.RawEvent=null");
                }
                else {
                    logger.Warn("GetSystemMessageAndNodesForEvent recieved webEvent.RawEvent.HtmlDom=null");
                }
				return null;
			}
		}

		public TelraVan.WebRecorder.Pair<SystemMessages, HtmlNodeCollection> GetSystemMessageAndNodesForEvent(WebEvent webEvent, HtmlDocument html)
		{
			RulesFile rulesFile = null;			 

			// Only the fallback lookup is guarded; if it throws, the method reports no message.
			if(webEvent.AppDetails.RulesFileName == null)
			{
				try
				{
					rulesFile = WebRecorderContext.CurrentContext.RuleFiles["FIORI_RULES"];
				}
				catch (Exception)
				{
					return null;
				}
			}
			else
			{
				rulesFile = WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName];
			}

			if (rulesFile.SystemMessages == null) {
				return null;
			}
			// The first message in the file order with a matching node that has text wins.
			foreach (SystemMessages sm in rulesFile.SystemMessages) {
				HtmlNodeCollection nodes = html.DocumentNode.SelectNodes(sm.XpathMatchExpression);

				if(IsNodesHaveValue(nodes)) {
					return new TelraVan.WebRecorder.Pair<SystemMessages, HtmlNodeCollection>(sm, nodes);
				}
			}

			return null;
		}

		/// <summary>
		/// True when at least one node has non-empty inner text; whitespace counts as text.
		/// </summary>
		private Boolean IsNodesHaveValue(HtmlNodeCollection nodes)
		{
			if (nodes != null && nodes.Count > 0)
			{
				if (nodes.Any(n => string.IsNullOrEmpty(n.InnerText) == false))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Recurses up to the root, so a display:none or visibility:hidden style on any ancestor
		/// hides the node.
		/// </summary>
		public static bool IsNodeVisible(HtmlNode node) {
			HtmlAttribute styleAttribute = node.Attributes["style"];
			bool bStyleCheckSaysVisible = styleAttribute == null ? true : CheckStyleVisibility(styleAttribute.Value);

			if (bStyleCheckSaysVisible && node.ParentNode != null) {
				return IsNodeVisible(node.ParentNode);
			}
			else {
				return bStyleCheckSaysVisible;
			}
		}

		/// <summary>
		/// Example: "Display: None; color:red" gives {display: none, color: red}. A later duplicate
		/// key overwrites an earlier one, and for "a:b:c" only "b" is kept as the value.
		/// </summary>
		private static Dictionary<string, string> ParseHtmlStyleString(string style) {
			Dictionary<string, string> styleDictionary = new Dictionary<string, string>();

			style = style.ToLowerInvariant();
			string[] keyValuePairs = style.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string keyValue in keyValuePairs) {
				// Only "name:value" pairs are kept
				if (keyValue.Contains(':')) 
				{
					string[] splitResult = keyValue.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

					if (splitResult.Length > 1)
					{
						// clean from empty spaces
						styleDictionary[splitResult[0].Trim()] = splitResult[1].Trim();
					}
				}
			}

			return styleDictionary;
		}

		private static bool CheckStyleVisibility(string style) {
			// No "style" attribute - so node is considered visible
			if (string.IsNullOrEmpty(style))
				return true;

			Dictionary<string, string> styleDictionary = ParseHtmlStyleString(style);	// The "style"=&gt;"attribute" dictionary. The keys contains the style attributes names ("display", "visibility")

			// Check if "style" has display attribute
			if (styleDictionary.Keys.Contains("display"))
			{
				string displayValue = styleDictionary["display"];	// "display" attribute value. It could be "none", "inline", "block"
				if (displayValue != null && displayValue.Equals("none"))
				{
					// The node has display:none, return false
					return false;
				}
			}

			// Check if "style" has visibility attribute
			if (styleDictionary.Keys.Contains("visibility"))
			{
				string visibility = styleDictionary["visibility"];	// "visibility" attribute value. It could be "visible", "hidden"
				if (visibility != null && visibility.Equals("hidden"))
				{
					// The node has visibility:hidden, return false
					return false;
				}
			}

			return true;
		}
	}
}
