using System.Collections.Generic;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// A group of fields on a page, found by XPath, announced once with its display string when
    /// the user enters it.
    /// </summary>
    public class FieldsGrouping
    {
        public string FieldGroupId { get; set; }
        public string XpathMatchExpression { get; set; }
        public string DisplayString { get; set; }
        public List<LabelPath> Labels { get; set; }
    }
}
