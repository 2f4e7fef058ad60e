using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WebRecorder.Common.Context;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using HtmlAgilityPack;
using NLog;

namespace WebRecorder.Rules.Reader
{
    /// <summary>
    /// This class responsible to read rules from a directory and create dictionary by rule id for app match criteria.
    /// </summary>
    public class RulesReader : IRulesReader
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Reads the rules.
        /// </summary>
        /// <returns>List&lt;RuleObject&gt;.</returns>
        public RulesContainer Read()
        {
            return HandleRules();
        }

        /// <summary>
        /// Builds a lookup by rule id across all rule files in the context. For a duplicate id, the
        /// first rule kept is the one met first, and the duplicate is logged.
        /// </summary>
        public Dictionary<string, RuleObject> GetRulesDictionary()
        {
            var rulesDictionary = new Dictionary<string, RuleObject>();
            {
                // Throws if the context has no rule files dictionary.
                foreach (RulesFile ruleFile in WebRecorderContext.CurrentContext.RuleFiles.Values)
                {
                    List<RuleObject> ruleObjects = ruleFile.Rules;

                    if (ruleObjects == null)
                    {
                        continue;
                    }

                    foreach (RuleObject rule in ruleObjects)
                    {
                        try
                        {
                            rulesDictionary.Add(rule.RuleId, rule);
                        }
                        catch (System.ArgumentException)
                        {
                            logger.Error("duplicate rule id: " + rule.RuleId);
                        }
                    }
                }
            }

            return rulesDictionary;
        }

        /// <summary>
        /// Handles the rules read logic
        /// </summary>
        /// <returns>RulesContainer.</returns>
        private RulesContainer HandleRules()
        {
            logger.Trace("HandleRules method starts");
            var rulesContainer = new RulesContainer();

            // Each file's ApplicationMatchCriteria must be non-null here, or this loop throws.
            foreach (var rulesFile in WebRecorderContext.CurrentContext.RuleFiles.Values)
            {
                List<RuleObject> rules = rulesFile.Rules;
                // The key is the rules file name from the match criteria, not the dictionary key
                // of the context.
                var keyValuePair = new KeyValuePair<string, List<RuleObject>>(rulesFile.ApplicationMatchCriteria.RulesFileName, rules);
                rulesContainer.AllRules.Add(keyValuePair);
            }

            logger.Trace("HandleRules method ends");
            return rulesContainer;
        }

        private static IEnumerable<FileSystemInfo> GetRuleFilesFromFolder(string folderName)
        {
            // Only .json files whose name contains "_RULES" are selected; the match is
            // case-sensitive.
            var files = new DirectoryInfo(folderName).GetFileSystemInfos().Where(file => file.Extension == ".json" && file.Name.Contains("_RULES"));
            return files;
        }
    }
}
