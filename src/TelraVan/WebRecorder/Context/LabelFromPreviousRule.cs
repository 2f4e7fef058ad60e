/*
 * Refers to a label by rule id and label name, both defaulting empty.
 */
using System.Security.Cryptography;

namespace TelraVan.WebRecorder.Context
{
    public class LabelFromPreviousRule
    {
        public string RuleId { get; set; } = string.Empty;
        public string LabelName { get; set; } = string.Empty;
    }
}
