using System.Collections.Generic;
using WebRecorder.Common.Context;

namespace WebRecorder.Rules.Reader
{
    /// <summary>
    /// Holds the list of rule objects with corresponding application match criteria
    /// </summary>
    public class RulesContainer
    {
        /// <summary>
        /// Pairs of rules file name and that file's rules; a list, so duplicate names and source
        /// order are kept.
        /// </summary>
        public List<KeyValuePair<string, List<RuleObject>>> AllRules { get; set; }

        public RulesContainer()
        {
            AllRules = new List<KeyValuePair<string, List<RuleObject>>>();
        }
    }
}
