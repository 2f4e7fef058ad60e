/*
 * Enumerates ways to derive a label parameter: a count, a regex, node lines or the outer HTML.
 */
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace TelraVan.Rules
{
    public enum LabelParamMethod
    {
        Count,
        RegEx,
        HtmlNodesAsStringLines,
        GetOuterHTMLString
    }
}
