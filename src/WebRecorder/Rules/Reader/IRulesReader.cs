using System.Collections.Generic;
using WebRecorder.Common.Context;

namespace WebRecorder.Rules.Reader
{
    /// <summary>
    /// This interface represents a rules reader
    /// </summary>
    public interface IRulesReader
    {
        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns>List&lt;RuleObject&gt;.</returns>
        RulesContainer Read();

        /// <summary>
        /// Returns all rules keyed by rule id, keeping one rule per id.
        /// </summary>
        Dictionary<string, RuleObject> GetRulesDictionary();
    }
}
