/*
 * Builds lowercase XPath-style paths made of tag[n] steps, where n counts earlier siblings with
 * the same tag, plus one. Build walks a live mshtml element up through parentElement to the top.
 * BuildWithDepthLimit walks an HtmlAgilityPack node up through ParentNode but keeps at most the
 * given number of nearest steps.
 */
using HtmlAgilityPack;
using mshtml;
using System;

namespace WebRecorderUtils
{
    public class XPathBuilder
    {
        public string Build(mshtml.IHTMLDocument2 doc, mshtml.IHTMLElement elem)
        {
            return GetXPathToNodeWithNodeName(elem).ToLowerInvariant();
        }

        public string BuildWithDepthLimit(HtmlNode htmlNode, int depth)
        {
            return GetXPathToNodeWithNodeNameAndDepthLimit(htmlNode, depth).ToLowerInvariant();
        }

        private string GetNode(IHTMLElement child)
        {
            int sameNodeCount = 1;
            // Example: with children div, span, div, the second div gives "div[2]"; an element not
            // found among its parent's children throws.
            foreach (IHTMLElement sibling in (IHTMLElementCollection)child.parentElement.children)
            {
                if (sibling == child)
                { return string.Format("{0}[{1}]", sibling.tagName, sameNodeCount); }
                if (sibling.tagName == child.tagName)
                { sameNodeCount++; }
            }
            throw new InvalidOperationException("Child node somehow not found in its parent's ChildNodes property.");
        }

        private string GetNode(HtmlNode node)
        {
            int sameNodeCount = 1;
            // ChildNodes also holds text and comment nodes, but only nodes with the same name
            // raise the count.
            foreach (HtmlNode sibling in node.ParentNode.ChildNodes)
            {
                if (sibling == node)
                { return string.Format("{0}[{1}]", sibling.Name, sameNodeCount); }
                if (sibling.Name == node.Name)
                { sameNodeCount++; }
            }
            throw new InvalidOperationException("Child node somehow not found in its parent's ChildNodes property.");
        }

        private string GetXPathToNodeWithNodeName(IHTMLElement node)
        {
            // The topmost element adds no step, so the path begins with "/" followed by its
            // child's step; for example, "/body[1]/div[2]" when html is topmost.
            if (node.parentElement == null)
            {
                return "";
            }
            else
            {
                return string.Format("{0}/{1}", GetXPathToNodeWithNodeName(node.parentElement), GetNode(node));
            }
        }

        private string GetXPathToNodeWithNodeNameAndDepthLimit(HtmlNode node, int depth)
        {
            if(depth <= 0)
            {
                return string.Empty;
            }
            if (node.ParentNode == null)
            {
                return string.Empty;
            }
            // Each call decrements depth, so depth 2 yields only the last two steps, such as
            // "/div[1]/span[3]"; a depth of zero or less gives an empty string.
            return string.Format("{0}/{1}", GetXPathToNodeWithNodeNameAndDepthLimit(node.ParentNode, depth=depth-1), GetNode(node));
        }

        private int GetNodePosition(IHTMLElement child){
            // Unlike GetNode, counts every child whatever its tag, starting at one.
            int sameNodeCount = 1;
            foreach (object sibling in (IHTMLElementCollection)child.parentElement.children)
            {

                if ((IHTMLElement)sibling == child) { return sameNodeCount; }
                sameNodeCount++;
            }
            throw new InvalidOperationException("Child node somehow not found in its parent's ChildNodes property.");
          }

        private string GetXPathToNode(IHTMLElement node) {


            if (node.parentElement == null)
            {
                return "";
            }
            else
            {
                // Each step is node()[n], using the all-children position from GetNodePosition.
                return string.Format("{0}/node()[{1}]", GetXPathToNode(node.parentElement), GetNodePosition(node));
            }
        }
    }
}
