/*
 * Keeps one process-wide context holding the rule files, keyed by string, and the list of their
 * application match criteria. The initializer fills both from the same dictionary. Both properties
 * stay null until Initialize runs, and their internal setters limit replacement to this assembly.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace TelraVan.WebRecorder.Context
{
    public class WebRecorderContext
    {
        /// <summary>
        /// Created once in the static constructor, so every CurrentContext access returns this same
        /// instance.
        /// </summary>
        private static readonly WebRecorderContext context;

        static WebRecorderContext()
        {
            context = new WebRecorderContext();
        }

        private WebRecorderContext()
        {
        }

        public static WebRecorderContext CurrentContext => context;

        public Dictionary<string, RulesFile> RuleFiles { get; internal set; }   

        public List<ApplicationMatchCriteria> ApplicationMatchCriteriaList { get; internal set; }

    }

    public class WebRecorderContextOneTimeInitializer
    {
        public void Initialize(Dictionary<string, RulesFile> ruleFiles)
        {
            WebRecorderContext.CurrentContext.RuleFiles = ruleFiles;
            // The list follows the dictionary's enumeration order and is a separate copy, so later
            // changes to the stored dictionary do not update it.
            WebRecorderContext.CurrentContext.ApplicationMatchCriteriaList = 
                ruleFiles.Select(cf => cf.Value.ApplicationMatchCriteria).ToList();
        }
    }


}
