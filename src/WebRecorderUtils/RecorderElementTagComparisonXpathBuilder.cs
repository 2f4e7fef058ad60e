using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using PlayerLogic.WebPlayer.WebSelectors;
using TelraVan.WebRecorder.Model;

namespace WebRecorderUtils
{
    /// <summary>
    /// Builds the tag comparison XPath of a recorded element: its tag name compared together with
    /// the attributes it had when recorded. The player falls back to it when the element's id and
    /// XPath no longer find it.
    /// </summary>
    public class RecorderElementTagComparisonXpathBuilder
    {
        /// <summary>
        /// The recorder's own marking attributes, such as cyvovel-event, start with this.
        /// </summary>
        private const string RecorderAttributePrefix = "cyvovel";

        /// <summary>
        /// Attributes that change while the user works with the element, so they cannot identify
        /// it on playback.
        /// </summary>
        private static readonly HashSet<string> ChangingAttributes = new HashSet<string> { "value", "style", "checked", "selected" };

        /// <summary>
        /// Returns null when the event's element HTML holds no element. Example: the element
        /// &lt;input id="user" type="text" cyvovel-event="keyboardclick"&gt; gives
        /// //input[@id='user' and @type='text'].
        /// </summary>
        public string Build(WebRawEvent rawEvent)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(rawEvent.HtmlDomElement);
            HtmlNode elementNode = doc.DocumentNode.SelectSingleNode("//*");
            if (elementNode == null)
            {
                return null;
            }

            List<string> conditions = elementNode.Attributes
                .Where(attribute => !attribute.Name.ToLowerInvariant().StartsWith(RecorderAttributePrefix) &&
                                    !ChangingAttributes.Contains(attribute.Name.ToLowerInvariant()) &&
                                    !string.IsNullOrEmpty(attribute.Value))
                .Select(attribute => "@" + attribute.Name + "=" + XPathLiteral.Of(HtmlEntity.DeEntitize(attribute.Value)))
                .ToList();

            string xpath = "//" + elementNode.Name;
            if (conditions.Count > 0)
            {
                xpath += "[" + string.Join(" and ", conditions.ToArray()) + "]";
            }
            return xpath;
        }
    }
}
