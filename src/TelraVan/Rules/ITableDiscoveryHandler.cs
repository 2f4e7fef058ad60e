using HtmlAgilityPack;
using WebRecorder.Rules;
using System.Collections.Generic;

namespace TelraVan.Rules
{
    /// <summary>
    /// Handles table discovery and analysis operations.
    /// Provides cohesive functionality for detecting and processing table structures.
    /// </summary>
    public interface ITableDiscoveryHandler
    {
        /// <summary>
        /// Determines whether table data can possibly be generated based on rule discovery results and HTML structure.
        /// </summary>
        /// <param name="ruleDiscovery">The rule discovery result containing HTML node information</param>
        /// <param name="html">The HTML document to analyze</param>
        /// <returns>True if table analysis should continue, false otherwise</returns>
        bool CheckPossibiltyOfGeneratingTableData(RuleDiscoveryResult ruleDiscovery, HtmlDocument html);
        
        /// <summary>
        /// Identifies and extracts header and cell nodes from table structures.
        /// Supports both HTML table and div-based table detection patterns.
        /// </summary>
        /// <param name="ruleDiscovery">The rule discovery result containing starting HTML node</param>
        /// <param name="html">The parent HTML document containing the table</param>
        /// <returns>A tuple containing lists of header nodes and cell nodes</returns>
        (List<HtmlNode> headerHtmlNodes, List<HtmlNode> cellHtmlNodes) GetHeaderAndCellNodes(RuleDiscoveryResult ruleDiscovery, HtmlDocument html);
    }
}
