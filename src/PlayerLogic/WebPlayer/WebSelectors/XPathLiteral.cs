namespace PlayerLogic.WebPlayer.WebSelectors
{
    /// <summary>
    /// Quotes a value as an XPath 1.0 string literal. XPath has no escape character, so a value
    /// holding both quote kinds is joined with concat().
    /// </summary>
    public static class XPathLiteral
    {
        /// <summary>
        /// For example, abc gives 'abc', it's gives "it's", and a value with both quote kinds gives
        /// concat('...', "'", '...').
        /// </summary>
        public static string Of(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }
    }
}
