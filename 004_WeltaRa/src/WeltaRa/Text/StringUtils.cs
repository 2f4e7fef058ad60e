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
    }
}
