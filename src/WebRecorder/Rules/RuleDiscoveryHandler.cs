using System;
using System.Collections.Generic;
using System.Linq;
using WebRecorder.Common.Context;
using WebRecorder.Rules.Reader;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorder.Utils;
using HtmlAgilityPack;
using NLog;
using RawDataDebugUtil = WebRecorder.Utils.RawDataDebugUtil;
using System.Text;

namespace WebRecorder.Rules
{

    /// <summary>
    /// Matches each web event against rule files held in memory, keyed by file name, then by event
    /// type and main element name.
    /// </summary>
    public class RuleDiscoveryHandler : IRuleDiscoveryHandler
    {
        private MessageParametersBuilder messageParametersBuilder;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps a rule file name to that file's rules, grouped by (event type, main element) key;
        /// each group keeps the order of the rules in the file.
        /// </summary>
        private Dictionary<string, Dictionary<RuleKey, List<RuleObject>>> appRulesDictionary;
        private IRulesReader rulesReader;
        private IDefaultRulesHandler defaultRulesHandler;
        private bool readAllRuleFiles;

        public RuleDiscoveryHandler(IRulesReader rulesReader, IDefaultRulesHandler defaultRulesHandler, MessageParametersBuilder messageParametersBuilder, bool readAllRuleFiles)
        {
            this.messageParametersBuilder = messageParametersBuilder;
            this.rulesReader = rulesReader;
            this.defaultRulesHandler = defaultRulesHandler;
            this.readAllRuleFiles = readAllRuleFiles;
            appRulesDictionary = new Dictionary<string, Dictionary<RuleKey, List<RuleObject>>>();
            Init();
        }

        private void Init()
        {
            InitRulesDictionaries();
        }

        /// <summary>
        /// This method builds the in-memory dictionary of the rules file.
        /// </summary>
        private void InitRulesDictionaries()
        {
            // Rules are read once, here; later changes to the context's rule files are not seen by
            // this handler.
            foreach (var rulKeyVal in rulesReader.Read().AllRules)
            {
                InitRulesDictionary(rulKeyVal.Value, rulKeyVal.Key);
            }

        }

        /// <summary>
        /// This method builds the in-memory dictionary of the rules file.
        /// </summary>
        /// <param name="rulesList">The rules list.</param>
        private void InitRulesDictionary(List<RuleObject> rulesList, string fileName)
        {
            logger.Debug("InitRulesDictionary - loading the JSON rules file - " + fileName);


            var dictionary = new Dictionary<RuleKey, List<RuleObject>>();

            // A file with a null rule list gets no entry, so lookups for that file name always
            // miss.
            if (rulesList != null)
            {
                foreach (var rule in rulesList)
                {
                    var mainElementName = FindRuleMainElement(rule.XpathMatchExpression);
                    var ruleKey = new RuleKey(rule.EventType, mainElementName);

                    if (!dictionary.ContainsKey(ruleKey))
                    {
                        dictionary[ruleKey] = new List<RuleObject>();
                    }

                    dictionary[ruleKey].Add(rule);
                }

                // Dictionary.Add throws if two rule files have the same file name.
                this.appRulesDictionary.Add(fileName, dictionary);
            }
        }

        /// <summary>
        /// Turns "//div[@class='123' or @type='321'] :: cyvovel-event [0-2]/button ..." 
        /// into "button"
        /// </summary>
        /// <returns></returns>
        private string FindRuleMainElement(string expression)
        {
            bool startSaving = false;
            var subUntillCyvovelEvent = new StringBuilder();
            int openBracketCounter = 0;
            const char openBracket = '[', closeBracket = ']';

            int cyvovelEventIndex = expression.IndexOf(CommonConsts.CYVOVEL_EVENT_INDICATION, StringComparison.Ordinal);
            if (cyvovelEventIndex >= 0)
            {
                string allExpression = expression.Substring(0, cyvovelEventIndex);
                for (int i = allExpression.Length - 1; i >= 0; i--)
                {
                    char currentChar = allExpression[i];

                    if (currentChar == closeBracket)
                    {
                        // Brackets are counted from the right, so a ']' opens a nesting level and
                        // a '[' closes one; only an unmatched '[' starts the capture.
                        openBracketCounter++;
                    }
                    else if (currentChar == openBracket)
                    {
                        if (openBracketCounter == 0)
                        {
                            startSaving = true;
                        }
                        else
                        {
                            openBracketCounter--;
                        }
                    }
                    else if (startSaving)
                    {
                        // Capture stops at a '/' or a "::" separator, so only the element name
                        // itself is kept.
                        if (IsMainElementStartIndex(allExpression, i))
                        {
                            return subUntillCyvovelEvent.ToString();
                        }

                        subUntillCyvovelEvent.Insert(0, currentChar);
                    }
                }
            }

            return "body";
        }

        /// <summary>
        /// The "::" check needs i &gt; 1, so a "::" at the very start of the string is not treated
        /// as a boundary.
        /// </summary>
        private static bool IsMainElementStartIndex(string subUntillCyvovelEvent, int i)
        {
            return subUntillCyvovelEvent[i] == '/'
                || (i > 1 && subUntillCyvovelEvent[i] == ':' && subUntillCyvovelEvent[i-1] == ':');
        }

        /// <summary>
        /// Discovers the rule.
        /// </summary>
        /// <param name="webEvent">The web event.</param>
        /// <param name="html">The HTML.</param>
        /// <returns>RuleDiscoveryResult.</returns>
        public RuleDiscoveryResult Discover(WebEvent webEvent, HtmlDocument html, string appRuleFileName, WebAction prevAction)
        {
            logger.Debug("Searching for the matching rule pattern " + webEvent);

            string elementTagName = webEvent.RawEvent.DomElementTagName;
            string eventType = webEvent.RawEvent.RawEventType;

            string folderPath = RawDataDebugUtil.CreateRawDataDebugDirectory();
            RawDataDebugUtil.SaveHtmlToTempFile(html, folderPath);

            // The tag name is lower-cased to match keys built from XPath element names; the event
            // type is compared with case intact.
            var ruleKey = new RuleKey(eventType, elementTagName.ToLower());
            var ruleFiles = new List<string>();

            // Scrollbar and mouse scroll events always go straight to the default rules and skip
            // every rule file.
            if (webEvent.RawEvent.IsBrowserScrollBarClick || webEvent.RawEvent.IsMouseScrollEvent)
            {
                return defaultRulesHandler.FindDefaultRule(html, elementTagName, eventType, webEvent);
            }

            if (readAllRuleFiles)
            {
                var rulesFiles = WebRecorderContext.CurrentContext.RuleFiles;
                // The customer rules file always comes first, so its rules win over every other
                // file.
                ruleFiles.Add(RulesConst.CUSTOMER_RULES_FILE_NAME);

                if (rulesFiles != null)
                {
                    foreach (KeyValuePair<string, RulesFile> ruleFile in rulesFiles)
                    {
                        if (ruleFile.Value.ApplicationMatchCriteria != null && ruleFile.Value.ApplicationMatchCriteria.RulesFileName != null)
                        {
                            ruleFiles.Add(ruleFile.Value.ApplicationMatchCriteria.RulesFileName);
                        }
                    }
                }
            }
            else
            {
                ruleFiles.Add(RulesConst.CUSTOMER_RULES_FILE_NAME);

                if (appRuleFileName != null)
                {
                    ruleFiles.Add(appRuleFileName);
                }

                // Order is customer, the application's own file, then Fiori, UI5 web, UI5 and
                // general; the first file that gives a result wins.
                ruleFiles.Add(RulesConst.FIORI_RULES_FILE_NAME);
                ruleFiles.Add(RulesConst.UI5_WEB_RULES_FILE_NAME);
                ruleFiles.Add(RulesConst.UI5_RULES_FILE_NAME);
                ruleFiles.Add(RulesConst.GENERAL_RULES_FILE_NAME);
            }

            logger.Info("Start go over rule files: " + String.Join(", ", ruleFiles.ToArray()) + " for event: " + webEvent.RawEvent.WinEventIdentifier);
            foreach (var ruleFile in ruleFiles)
            {
                // A file not present in the dictionary yields null, and the search moves on to the
                // next file.
                RuleDiscoveryResult result = FindRuleInDictionary(ruleKey, html, folderPath, ruleFile, prevAction, webEvent);

                if (result != null)
                {
                    return result;
                }
            }

            logger.Warn("Matching rule pattern not found " + webEvent);

            return defaultRulesHandler.FindDefaultRule(html, elementTagName, eventType, webEvent);
        }

        private RuleDiscoveryResult FindRuleInDictionary(RuleKey ruleKey, HtmlDocument html, string folderPath, string ruleFileName, WebAction prevAction, WebEvent webEvent)
        {
            if (ruleFileName != null && appRulesDictionary.Keys.Contains(ruleFileName))
            {
                var dictionary = appRulesDictionary[ruleFileName];

                if (dictionary.Keys.Contains(ruleKey) && dictionary[ruleKey] != null)
                {
                    RuleDiscoveryResult result = GoOverRulesAndFindAMatchingOne(dictionary[ruleKey], html, ruleFileName, prevAction, folderPath, webEvent);
                    if (result != null)
                    {
                        return result;
                    }
                }

                // After the element-specific rules, rules keyed with "*" for the same event type
                // are tried as a fallback within the same file.
                var ruleKeyAllSlash = new RuleKey(ruleKey.Type, RuleKey.ALL);

                if (dictionary.Keys.Contains(ruleKeyAllSlash) && dictionary[ruleKeyAllSlash] != null)
                {
                    // The wildcard result is returned as-is, even when null, so the search falls
                    // through to the next file.
                    return GoOverRulesAndFindAMatchingOne(dictionary[ruleKeyAllSlash], html, ruleFileName, prevAction, folderPath, webEvent);
                }
            }

            return null;
        }

        private RuleDiscoveryResult GoOverRulesAndFindAMatchingOne(List<RuleObject> ruleObjects, HtmlDocument html, string ruleFileName, WebAction prevAction, string folderPath, WebEvent webEvent)
        {
            // Keeps the last rule that matched but had a too-long label; it is used only if no
            // rule in this list matches cleanly.
            RuleDiscoveryResult longLabelsResult = null;
            string toLongParamsLabels = "";
            foreach (var rule in ruleObjects)
            {
                bool findLongLabels = true;
                //we found too long labels before, no need for calculation of them. look for rule that fits.
                if (!string.IsNullOrEmpty(toLongParamsLabels))
                {
                    findLongLabels = false;
                }

                RuleDiscoveryResult currRuleResult = null;
                try
                {
                    // A rule that throws, for example through a bad XPath, is logged and skipped
                    // so the other rules can still be tried.
                    currRuleResult = CheckIfRuleAppliesByXPathMatchAndMessageParametersExistance(rule, ruleFileName, html, findLongLabels, prevAction, webEvent, folderPath);
                }
                catch (Exception e)
                {
                    logger.Warn("rule " + rule.RuleId + " cause exception " + e.StackTrace);
                    continue;
                }
                

                if (currRuleResult != null)
                {
                    //rule is ok, but no good need to continue search for better rule that also will give good labels
                    if (!string.IsNullOrEmpty(currRuleResult.tooLongLabelName))
                    {
                        longLabelsResult = currRuleResult;
                    }
                    else
                    {
                        // The first rule in list order that matches with all labels is returned at
                        // once.
                        return currRuleResult;
                    }
                }
            }

            if (longLabelsResult != null)
            {
                WriteDebugLogMessage(string.Format("Using a rule with a too long label since no other rule was found. RuleId={0}, to long label: {1}",
                    longLabelsResult.Rule.RuleId, toLongParamsLabels), webEvent.RawEvent.WinEventIdentifier);
                RawDataDebugUtil.SaveJsonRuleToTempFile(longLabelsResult.Rule, folderPath, ruleFileName);
                return longLabelsResult;
            }

            return null;
        }

        public RuleDiscoveryResult CheckIfRuleAppliesByXPathMatchAndMessageParametersExistance(RuleObject rule, string ruleFileName, HtmlDocument html, bool tooLongLabelsIsAnAcceptedRule, WebAction prevAction, WebEvent webEvent, string folderPath)
        {
            // HtmlAgilityPack returns null rather than an empty collection when nothing matches.
            HtmlNodeCollection matchingNodes = html.DocumentNode.SelectNodes(rule.XpathMatchExpression);

            if (matchingNodes != null && matchingNodes.Count > 0)
            {
                // Only the first matching node is used for labels and the result.
                HtmlNode result = matchingNodes[0];

                Dictionary<string, WebActionMessageParameter> displayArgs = messageParametersBuilder.GetDisplayArgs(result, rule, prevAction, webEvent);

                string missingParameterLabel = messageParametersBuilder.GetMissingParameterLabel(displayArgs, rule);
                // A rule whose required labels cannot all be found is rejected.
                if (missingParameterLabel != null)
                {
                    logger.Warn(string.Format("{0} {1}: Found a rule but didn't find a label for it. RuleId={2}, missing label: {3}", WebRecorderConsts.WIN_EVENT_GUID, webEvent.RawEvent.WinEventIdentifier, rule.RuleId, missingParameterLabel));
                    return null;
                }

                string tooLongLabels = messageParametersBuilder.ToLongParameterLabel(displayArgs);
                if (tooLongLabels != null)
                {
                    WriteDebugLogMessage(string.Format("Found a rule but label is too long for it {{might be used if no one else found}}. RuleId={0}, to long label: {1}", rule.RuleId, tooLongLabels), webEvent.RawEvent.WinEventIdentifier);
                    return null;
                }

                string evidenceMessage = messageParametersBuilder.FormatEvidenceMessage(rule.DisplayString, displayArgs);
                WriteDebugLogMessage(string.Format("Matching rule pattern (with all labels) found - {0}, Rule Id - {1}, Evidence - {2} ,Rule file - {3}", 
                    rule.Description, rule.RuleId, evidenceMessage, ruleFileName), webEvent.RawEvent.WinEventIdentifier);

                RawDataDebugUtil.SaveJsonRuleToTempFile(rule, folderPath, ruleFileName);
                return new RuleDiscoveryResult(rule, result, displayArgs, ruleFileName);
            }


            return null;
        }

        private void WriteDebugLogMessage(string message, string winEventIdentifier)
        {
            logger.Debug(string.Format("{0} {1}: {2}", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, message));
        }
    }

    /// <summary>
    /// Key for grouping rules; equality, hashing and ordering all use the "type_element" string.
    /// </summary>
    class RuleKey : IComparable
    {
        public const string ALL = "*";
        private string _type { get; set; }
        private string _element { get; set; }

        public string Type
        {
            get { return _type; }
        }

        public RuleKey(string type, string element)
        {
            _type = type;
            _element = element;
        }

        public override string ToString()
        {
            return _type + "_" + _element;
        }

        public int CompareTo(object obj)
        {
            if (obj is RuleKey)
            {
                RuleKey key = (RuleKey)obj;
                return ToString().CompareTo(key.ToString());
            }

            // Any non-RuleKey compares as less, so Equals is false for it.
            return -1;
        }

        public override bool Equals(System.Object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
