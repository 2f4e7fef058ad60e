/*
 * Finds which configured table, if any, holds the element an event occurred on, and describes that
 * table and the event's row. Generate reads the table identifiers from the rules file named by the
 * event's app details and evaluates each identifier's XPath from the event node. The first match
 * goes to BuildTableDetails, which takes the row number from display arguments built for the
 * identifier's labels. It then reads the leading cells of the nearest enclosing row through
 * GetCellValue, AppendInputValue and SafeTrim. Null is returned when the rule forces non-table
 * handling, no identifiers are configured, or no XPath matches.
 */
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.XPath;
using WebRecorder.Common.Context;
using WebRecorder.Rules;

namespace WebRecorder.WebActionGeneration
{
    /// <summary>
    /// This class generates details about table and the grid row inside it, where the event occured.
    /// </summary>
    public class WebActionTableDetailsGenerator
    {
        /// <summary>
        /// Both collaborators come from the constructor and are reused on every call: the builder
        /// supplies the row number and the getter locates the event node.
        /// </summary>
        private MessageParametersBuilder messageParametersBuilder;
        private CyvovelEventNodeGetter cyvovelEventNodeGetter;

        /// <summary>
        /// CTOR
        /// </summary>
        public WebActionTableDetailsGenerator(MessageParametersBuilder messageParametersBuilder,
            CyvovelEventNodeGetter cyvovelEventNodeGetter)
        {
            this.messageParametersBuilder = messageParametersBuilder;
            this.cyvovelEventNodeGetter = cyvovelEventNodeGetter;
        }

        public WebActionTableDetails Generate(WebEvent webEvent,
                                              HtmlDocument html,
                                              WebAction prevAction,
                                              RuleObject selectedRule,
                                              bool isIgnoredRule)
        {
            // A rule flagged IsForceNotInTable skips the table lookup entirely, so the action
            // counts as outside any table.
            if (selectedRule.IsForceNotInTable)
            {
                return null;
            }

            List<TableIdentifier> tableIdentifiers = GetTableIdentifiersConfiguration(webEvent);
            if (tableIdentifiers == null)
            {
                return null;
            }

            HtmlNode cyvovelEventNode = cyvovelEventNodeGetter.GetCyvovelEventNode(html);
            // Identifiers are tried in list order and the first one that selects a node wins, so
            // their order in the rules file decides which table is reported.
            foreach (TableIdentifier tableIdentifier in tableIdentifiers)
            {
                // Each XPath is evaluated relative to the event node, so it normally climbs to an
                // enclosing table.
                XPathNavigator eventTableNavigator = cyvovelEventNode.CreateNavigator().SelectSingleNode(tableIdentifier.CurrentTableXpath);
                if (eventTableNavigator != null)
                {
                    // The navigator was created from an HtmlNode, so the selected navigator is an
                    // HtmlNodeNavigator whose CurrentNode is the table element.
                    HtmlNode currentTableNode = ((HtmlNodeNavigator)eventTableNavigator).CurrentNode;
                    return BuildTableDetails(currentTableNode, cyvovelEventNode, tableIdentifier, prevAction, 
                        isIgnoredRule);
                }
            }

            return null;
        }

        private List<TableIdentifier> GetTableIdentifiersConfiguration(WebEvent webEvent)
        {
            if (webEvent.AppDetails.RulesFileName == null)
            {
                return null;
            }
            RulesFile currentRulesFile = WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName]; 
            // A missing list and an empty list are both reported as null, so Generate needs only
            // one check.
            if (currentRulesFile.TableIdentifiers == null || currentRulesFile.TableIdentifiers.Count == 0)
            {
                return null;
            }
            
            return currentRulesFile.TableIdentifiers;
        }

        private WebActionTableDetails BuildTableDetails(HtmlNode tableIdentifierHtmlNode,
            HtmlNode node, TableIdentifier tableIdentifier, WebAction prevAction,
            bool isIgnoredRule)
        {
            // Get current row num
            Dictionary<string, WebActionMessageParameter> currentRowValues =
                messageParametersBuilder.GetDisplayArgs(node, tableIdentifier.Labels, prevAction, null);
            // -1 means the row number is unknown, which is the result when the labels produce no
            // current-row-num parameter.
            int currentRowNum = -1;
            List<string> currentRowCellValues = new List<string>();
            if (currentRowValues.ContainsKey(WebActionTableDetailsConsts.CURRENT_ROW_NUM_PARAM))
            {
                // The parameter's Value must be an integer string; for example, "3" gives 3.
                currentRowNum = int.Parse(currentRowValues[WebActionTableDetailsConsts.CURRENT_ROW_NUM_PARAM].Value);
            }
            // The [1] on the reverse axis picks the nearest row, so for a button in a nested table
            // the inner table's tr is used, not the outer one.
            XPathNavigator currentRowNavigator = node.CreateNavigator().SelectSingleNode("ancestor-or-self::tr[1]");
            if (currentRowNavigator != null)
            {
                // Header and data cells are read together in document order.
                foreach (XPathNavigator currentCellNode in currentRowNavigator.Select("td|th"))
                {
                    // Collection stops at NUMBER_OF_CELLS_TO_SHOW_VALUES. If that were 3 and the
                    // row had 5 cells, cells 4 and 5 would be ignored.
                    if (currentRowCellValues.Count == WebActionTableDetailsConsts.NUMBER_OF_CELLS_TO_SHOW_VALUES)
                    {
                        break;
                    }
                    currentRowCellValues.Add(GetCellValue(currentCellNode));
                }
            }

            // TableId is the XPath of the matched table node itself, not the configured identifier
            // XPath, and the evidence name is always the default.
            return new WebActionTableDetails()
            {
                CurrentRowNum = currentRowNum,
                CurrentRowValues = currentRowCellValues,
                TableId = tableIdentifierHtmlNode.XPath,
                TableNameForEvidence = WebActionTableDetailsConsts.DEFAULT_TABLE_NAME
            };
        }

        /// <summary>
        /// Converts a single table cell to its text by extracting its inner texts (from deepest children) and concatinating them.
        /// Also convers inputs to their values, removes newlines and skips scripts.
        /// </summary>
        /// <returns>The cell's text or value</returns>
        private string GetCellValue(XPathNavigator currentCellNode)
        {
            // All child node types are taken, so loose text and elements both contribute.
            XPathNodeIterator cellChildrenIterator = currentCellNode.SelectChildren(XPathNodeType.All);

            StringBuilder cellValues = new StringBuilder();
            foreach (XPathNavigator cellChild in cellChildrenIterator)
            {
                // The lowercased name keeps script text out of the value whatever the tag's case.
                if (cellChild.Name.ToLowerInvariant() != WebActionTableDetailsConsts.SCRIPT_ELEMENT_NAME)
                {
                    cellValues.Append(cellChild.Value);
                    AppendInputValue(cellChild, cellValues);
                } 
            }

            // For example, " a\r\n&amp; b " loses its line breaks, is trimmed and decoded to "a&
            // b"; the second trim removes spaces produced by decoding, such as "&nbsp;5" becoming
            // "5".
            return SafeTrim(HttpUtility.HtmlDecode(cellValues.Replace("\r", "").Replace("\n", "").ToString().Trim()));
        }

        /// <summary>
        /// For inputs within the cell, we set their values as the cell's value.
        /// </summary>
        /// <param name="cellChild">The child node</param>
        /// <param name="cellValues">The resulted cell's text</param>
        private void AppendInputValue(XPathNavigator cellChild, StringBuilder cellValues)
        {
            // Only the first input matching CELL_INPUT_XPATH is used, and GetAttribute yields an
            // empty string when it has no value attribute.
            XPathNavigator cellInputChild = cellChild.SelectSingleNode(WebActionTableDetailsConsts.CELL_INPUT_XPATH);
            if (cellInputChild != null)
            {
                string inputVal = cellInputChild.GetAttribute(WebActionTableDetailsConsts.VALUE_ATTRIBUTE_NAME, "");
                cellValues.Append(inputVal);
            }
        }

        /// <summary>
        /// Trims a string safely
        /// </summary>
        private static string SafeTrim(string value)
        {
            // Null is turned into an empty string, so callers always get a non-null result.
            if (String.IsNullOrEmpty(value))
            {
                return "";
            }
            else
            {
                return value.Trim();
            }
        }
    }
}
