/*
 * Returns the first element carrying the cyvovel-event attribute, found with the shared
 * CommonConsts XPath, or null when the document has none.
 */
using HtmlAgilityPack;

namespace TelraVan.WebRecorder
{
    public class CyvovelEventNodeGetter
    {
        public HtmlNode GetCyvovelEventNode(HtmlDocument html)
        {
            HtmlNodeCollection cyvovelEventElementsCollection = html.DocumentNode.SelectNodes(CommonConsts.XPATH_FOR_CYVOVEL_EVENT_NODE);
            if (cyvovelEventElementsCollection == null || cyvovelEventElementsCollection.Count <= 0)
            {
                return null;
            }

            return cyvovelEventElementsCollection[0];
        }
    }
}
