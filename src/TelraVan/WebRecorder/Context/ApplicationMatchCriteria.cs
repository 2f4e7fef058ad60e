using System.Text.RegularExpressions;
using HtmlAgilityPack;
using TelraVan.WebRecorder.Model;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Tells whether a web event belongs to the application of a rules file: MatchExpression is a
    /// regular expression on the tab title or the URL, or an XPath on the page, as
    /// IdentificationType says.
    /// </summary>
    public class ApplicationMatchCriteria
    {
        public string RulesFileName { get; set; }
        public string ApplicationName { get; set; }
        public IdentificationType IdentificationType { get; set; }
        public string MatchExpression { get; set; }
        public bool IsIgnoreApplication { get; set; }

        /// <summary>
        /// On a match, sets appName and rulesFileName from these criteria and returns true;
        /// otherwise leaves both unchanged.
        /// </summary>
        public bool ApplicationMatched(WebEvent webEvent, ref string appName, ref string rulesFileName)
        {
            if (string.IsNullOrEmpty(MatchExpression) || webEvent.RawEvent == null)
            {
                return false;
            }

            bool matched;
            switch (IdentificationType)
            {
                case IdentificationType.TabName:
                    matched = webEvent.RawEvent.TabTitle != null && Regex.IsMatch(webEvent.RawEvent.TabTitle, MatchExpression);
                    break;
                case IdentificationType.Url:
                    matched = webEvent.RawEvent.Url != null && Regex.IsMatch(webEvent.RawEvent.Url, MatchExpression);
                    break;
                default:
                    if (webEvent.RawEvent.HtmlDom == null)
                    {
                        return false;
                    }
                    HtmlDocument html = new HtmlDocument();
                    html.LoadHtml(webEvent.RawEvent.HtmlDom);
                    matched = html.DocumentNode.SelectSingleNode(MatchExpression) != null;
                    break;
            }

            if (matched)
            {
                appName = ApplicationName;
                rulesFileName = RulesFileName;
            }
            return matched;
        }
    }
}
