using System.Collections.Generic;
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace WebRecorder.Rules
{
    /// <summary>
    /// Builds the display arguments of a rule from the matched node and the label paths.
    /// </summary>
    internal interface IMessageParametersBuilder
    {
        /// <summary>
        /// webEvent is optional and may be null.
        /// </summary>
        Dictionary<string, WebActionMessageParameter> GetDisplayArgs(HtmlNode node, List<LabelPath> labelsPath, WebAction prevAction, WebEvent webEvent = null);
    }
}
