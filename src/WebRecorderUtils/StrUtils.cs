/*
 * Static string helpers for recorded web events: stripping a value attribute from an element's
 * markup, picking an identifier for an element, building event names from window message names,
 * and comparing URLs loosely. Each method works on its arguments alone, and only GetElementId uses
 * shared state, which is the class logger.
 */
using System;
using HtmlAgilityPack;
using NLog;

namespace WebRecorderUtils
{
    public class StrUtils
    {
        private const string AttributeExtractionExceptionMessage = "Exception while trying to extract an HTML element's attribute value.";
        #region static methods
        /// <summary>
        /// Returns the markup with the first occurrence of value= removed, or returns it unchanged
        /// when that text is absent; a null argument throws.
        /// </summary>
        public static String RemoveValueAttribute(string domElement)
        {
            if (domElement.IndexOf("value=") < 0)
            {
                return domElement;
            }

            // An unquoted value is cut up to the next space. If no space follows it, the value
            // is cut up to the closing bracket, or to the end of the string.
            if (domElement.IndexOf("value=\"") < 0)
            {
                int valueStart = domElement.IndexOf("value=");
                int valueEnd = domElement.IndexOf(" ", valueStart);
                if (valueEnd < 0)
                {
                    valueEnd = domElement.IndexOf(">", valueStart);
                    return domElement.Substring(0, valueStart) + (valueEnd < 0 ? "" : domElement.Substring(valueEnd));
                }
                // Skips the space found after the value, so one space is removed along with it;
                // for example "<input value=ab id=x>" gives "<input id=x>".
                return domElement.Substring(0, valueStart) + domElement.Substring(valueEnd + 1);
            }

            // The +7 skips past "value=\"" and the cut skips the closing quote and one space
            // after it, if any. For example, "<input value=\"ab\" id=x>" gives "<input id=x>".
            int quoteEnd = domElement.IndexOf("\"", domElement.IndexOf("value=") + 7);
            int cut = (quoteEnd + 1 < domElement.Length && domElement[quoteEnd + 1] == ' ') ? quoteEnd + 2 : quoteEnd + 1;
            return domElement.Substring(0, domElement.IndexOf("value=")) + domElement.Substring(cut);

        }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static string GetElementId(string domElement)
        {
            // Stays the result when no element is parsed, none of the fallbacks yields a value, or
            // an exception is caught.
            string toReturn = "None";

            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(domElement);
                // Takes the first element in document order, so only the outermost tag of the
                // markup is examined; the preference is id, then name, then the node's XPath, then
                // its first child's and then its last child's XPath.
                HtmlNode inputNode = doc.DocumentNode.SelectSingleNode("//*");
                if (inputNode != null)
                {
                    if (inputNode.Attributes["id"] != null)
                    {
                        toReturn = inputNode.Attributes["id"].Value;
                    }
                    else
                    {
                        if (inputNode.Attributes["name"] != null)
                        {
                            toReturn = inputNode.Attributes["name"].Value;
                        }
                        else
                        {
                            if (inputNode.XPath != null)
                            {
                                toReturn = inputNode.XPath;
                            }
                            else
                            {
                                if (inputNode.FirstChild.XPath != null)
                                {
                                    toReturn = inputNode.FirstChild.XPath;
                                }
                                else
                                {
                                    if (inputNode.LastChild.XPath != null)
                                    {
                                        toReturn = inputNode.LastChild.XPath;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Failures are logged only at debug level, and the method still returns whatever
                // toReturn holds.
                logger.Debug(AttributeExtractionExceptionMessage, err);
            }

            return toReturn;
        }

        public static string GetMouseEventStr(string prefix, string eventType)
        {
            // Lowercases, then removes every "wm_"; for example, prefix "on" with "WM_LBUTTONDOWN"
            // gives "onlbuttondown".
            string toReturn = eventType.ToLowerInvariant();
            toReturn = toReturn.Replace("wm_", "");
            return prefix + toReturn;
        }

        public static bool CompareUrls(string urlToCompare, string otherUrl)
        {
            string url1 = urlToCompare.Replace("http://", "").Replace("https://", "").Replace("www.", "").Trim();
            string url2 = otherUrl.Replace("http://", "").Replace("https://", "").Replace("www.", "").Trim();
            return url1.Equals(url2);
        }



        #endregion


    }
}
