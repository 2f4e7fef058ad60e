using System.Collections;
using System.Linq;

namespace WeltaRa.Text
{
    /// <summary>
    /// String helpers shared by the recorder and the player.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Removes carriage returns and line feeds, e.g. before HTML is loaded for XPath matching.
        /// </summary>
        public static string RemoveNewLines(this string text)
        {
            return text.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }
        /// <summary>
        /// The text between the first prefix and the first suffix after it (case-insensitive), or
        /// null when either is missing.
        /// </summary>
        public static string getStr(string text, string prefix, string suffix)
        {
            int start = text.IndexOf(prefix, global::System.StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return null;
            }
            start += prefix.Length;
            int end = text.IndexOf(suffix, start, global::System.StringComparison.OrdinalIgnoreCase);
            return end < 0 ? null : text.Substring(start, end - start);
        }

        /// <summary>
        /// The items joined with ", " (an empty string for null), for log messages.
        /// </summary>
        public static string listToString(IEnumerable items)
        {
            return items == null ? "" : string.Join(", ", items.Cast<object>());
        }
    }
}
