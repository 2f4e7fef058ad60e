namespace WebRecorder.Rules
{
    /// <summary>
    /// Enum LabelParamMethod
    /// </summary>
    public enum LabelParamMethod
    {
        /// <summary>
        /// Ways a label parameter value can be derived from the page.
        /// </summary>
        Count,
        RegEx,
        HtmlNodesAsStringLines
    }
}
