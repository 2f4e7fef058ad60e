namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Names the section of a page: when XpathMatchExpression matches, the text at
    /// SectionTextXpath is the section name.
    /// </summary>
    public class SectionDescriptionRule
    {
        public string XpathMatchExpression { get; set; }
        public string SectionTextXpath { get; set; }
        public bool AppendDefaultSectionName { get; set; }
    }
}
