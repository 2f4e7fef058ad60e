/*
 * Declares an internal builder that maps an HTML node, its label path, the previous action and a
 * date format to named message parameters. The web event and the earlier labels are optional.
 */
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using System.Collections.Generic;

namespace TelraVan.Rules
{
    internal interface IMessageParametersBuilder
    {
        Dictionary<string, WebActionMessageParameter> GetDisplayArgsOut(
            HtmlNode node,
            List<LabelPath> labelsPath,
            WebAction prevAction,
            string dateFormat,
            WebEvent webEvent = null,
            Dictionary<(string Type, string InputValue), string> previousLabels = null);
    }
}
