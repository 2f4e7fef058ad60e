/*
 * Declares reading the rules container and returning the rules keyed by string.
 */
using System.Collections.Generic;
using WebRecorder.Common.Context;

namespace TelraVan.Rules.Reader
{
    public interface IRulesReader
    {
        RulesContainer Read();
        Dictionary<string, RuleObject> GetRulesDictionary();
    }
}
