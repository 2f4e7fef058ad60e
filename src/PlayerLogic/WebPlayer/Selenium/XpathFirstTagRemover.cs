using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayerLogic.WebPlayer.Selenium
{
    /// <summary>
    /// Shortens a recorded absolute XPath from its start, one tag at a time, into relative
    /// XPaths: "/html/body/div[2]/input" gives "//body/div[2]/input", then "//div[2]/input",
    /// then "//input". The last tag is never removed.
    /// </summary>
    public class XpathFirstTagRemover
    {
        /// <summary>
        /// Like the full XPath check of the finders: a path with more than 10 parts when split
        /// on slashes counts as long.
        /// </summary>
        private const int LongXpathPartsCount = 10;

        private readonly List<string> tags;
        private string currentXpath;

        public XpathFirstTagRemover(string xpath)
        {
            tags = xpath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            currentXpath = xpath;
        }

        public bool IsXpathFirstTagCanBeRemoved()
        {
            return tags.Count > 1;
        }

        public string GetXpathWithRemovedFirstTag()
        {
            tags.RemoveAt(0);
            currentXpath = "//" + string.Join("/", tags);
            return currentXpath;
        }

        /// <summary>
        /// Whether the XPath last returned is still long.
        /// </summary>
        public bool IsLongPartialXpath()
        {
            return currentXpath.Split('/').Length > LongXpathPartsCount;
        }
    }
}
