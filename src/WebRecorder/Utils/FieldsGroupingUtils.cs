/*
 * Picks the fields grouping for a recorded web event. It looks up the event's rules file and
 * returns the first grouping whose XPath selects at least one node with non-empty text, paired
 * with those nodes. It returns null when there is no HTML, no rules file name, no groupings or no
 * match. The one-argument overload parses the event's raw HTML and delegates to the two-argument
 * one, logging a warning when the HTML is missing.
 */
using HtmlAgilityPack;
using WeltaRa.Text;
using System.Collections.Generic;
using System.Linq;
using WebRecorder.Common.Context;
using TelraVan.WebRecorder;
using NLog;
using TelraVan.WebRecorder.Context;

namespace WebRecorder.Utils
{
	public class FieldsGroupingUtils
	{

		public Pair<FieldsGrouping, HtmlNodeCollection> GetFieldsGroupingAndNodesForEvent(TelraVan.WebRecorder.Model.WebEvent webEvent)
		{
			if (webEvent.RawEvent != null && webEvent.RawEvent.HtmlDom != null)
			{
				HtmlDocument lHtml = new HtmlDocument();
				// ElementsFlags is static, so this changes how every later HtmlAgilityPack parse
				// in the process treats form elements. With the entry removed, a form's fields
				// parse as its children rather than as siblings.
				HtmlNode.ElementsFlags.Remove("form");
				lHtml.LoadHtml(webEvent.RawEvent.HtmlDom.RemoveNewLines());
				return GetFieldsGroupingAndNodesForEvent(webEvent, lHtml);
			}
			if (webEvent.RawEvent == null)
			{
				logger.Warn("GetFieldsGroupingAndNodesForEvent recieved webEvent.RawEvent=null");
			}
			else
			{
				logger.Warn("GetFieldsGroupingAndNodesForEvent recieved webEvent.RawEvent.HtmlDom=null");
			}
			return null;
		}

		public Pair<FieldsGrouping, HtmlNodeCollection> GetFieldsGroupingAndNodesForEvent(TelraVan.WebRecorder.Model.WebEvent webEvent, HtmlDocument html)
		{
			if (webEvent.AppDetails.RulesFileName == null)
			{
				return null;
			}
			RulesFile lRulesFile = WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName];


			if (lRulesFile.FieldsGrouping == null)
			{
				return null;
			}
			// The order of the groupings in the rules file decides the result; the first grouping
			// with a text-bearing node wins.
			foreach (FieldsGrouping fieldsGrouping in lRulesFile.FieldsGrouping)
			{
				// SelectNodes returns null when nothing matches; IsNodesHaveValue treats that as
				// no value.
				HtmlNodeCollection htmlNodes = html.DocumentNode.SelectNodes(fieldsGrouping.XpathMatchExpression);
				if (IsNodesHaveValue(htmlNodes))
				{
					return new Pair<FieldsGrouping, HtmlNodeCollection>(fieldsGrouping, htmlNodes);
				}
			}
			return null;
		}

		/// <summary>
		/// if one of the nodes in nodes have value - return true.
		/// </summary>
		/// <param name="nodes"></param>
		/// <returns></returns>
		private bool IsNodesHaveValue(HtmlNodeCollection nodes)
		{
			if (nodes != null && nodes.Count > 0)
			{
				// Whitespace-only inner text counts as a value, since IsNullOrEmpty rejects only
				// null and "".
				if (nodes.Any(n => !string.IsNullOrEmpty(n.InnerText)))
				{
					return true;
				}
			}
			return false;
		}

		Logger logger = LogManager.GetCurrentClassLogger();
	}
}
