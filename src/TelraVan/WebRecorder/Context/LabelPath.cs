using System.Collections.Generic;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// How one named label of a rule is read from the page: an XPath from the event node, an
    /// XPath parameter method, or the labels of the previous action's rule.
    /// </summary>
    public class LabelPath
    {
        public string LabelName { get; set; }
        public string ExtractLabelPath { get; set; }
        public string DefaultLabelValue { get; set; }

        /// <summary>
        /// Name of a LabelParamMethod member, or null when the label is a plain XPath.
        /// </summary>
        public string ParamMethod { get; set; }
        public string ParamArgument { get; set; }
        public string ExtractXPathParamDataXPath { get; set; }
        public bool IsLabelFromParam { get; set; }
        public List<LabelFromPreviousRule> LabelsFromPreviousAction { get; set; }
        public bool IsInputLabel { get; set; }

        /// <summary>
        /// Null when the rules file does not say.
        /// </summary>
        public bool? IsEditable { get; set; }

        /// <summary>
        /// "true" lets the label be empty without the rule counting as unmatched.
        /// </summary>
        public string AllowEmptyLabel { get; set; }
    }
}
