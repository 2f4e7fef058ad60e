/*
 * Locates the live page element for a recorded web instruction by trying a series of lookup
 * strategies through a Selenium integrator and checking each hit against what was recorded. Find
 * builds an ordered strategy list from the instruction and from an optional rule looked up by the
 * instruction's ruleId. It runs the strategies in turn and stops at the first element that either
 * came from the ID lookup or passes ValidateElementOrHisParent. Every strategy funnels into
 * FindElementBy and Find, which query the driver and pick one element when several match. The
 * isValidXpathLength field carries state from the XPath strategies into validation, and SetRules
 * must be called before Find.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using HtmlAgilityPack;
using System.Linq;
using WeltaRa.Text;
using System.Text.RegularExpressions;
using NLog;
using OpenQA.Selenium;
using TelraVan.Player.PlayableScript;
using System.Text;
using PlayerLogic.Interfaces.WebPlayer;
using TelraVan.WebRecorder;
using TelraVan.Interfaces.Player;
using WebRecorder.Common.Context;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class SeleniumElementFinder : IElementFinder
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IPlayerSettingsProvider playerSettingsProvider;
        /// <summary>
        /// Set by the full and partial XPath strategies when they find an element, reset after each
        /// strategy in Find that yields no accepted element, and read by ValidatedElement to allow
        /// the long-text exemption.
        /// </summary>
        private bool isValidXpathLength;
        /// <summary>
        /// Rule table keyed by rule id; Find calls TryGetValue on it directly, so it must be
        /// assigned through SetRules before the first Find.
        /// </summary>
        private Dictionary<string, RuleObject> rules;
        /// <summary>
        /// Cleared by the first driver query in Find(By, ...) and set back to true in the finally
        /// block of the public Find.
        /// </summary>
        private bool isFirstUsedFindMethod = true;
        /// <summary>
        /// Static and case-insensitive, so "ID" and "id" both count as native; HashSet.Add ignores
        /// duplicates, so each new instance leaves the shared set unchanged.
        /// </summary>
        private static HashSet<string> nativeAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Fills the shared native-attribute set that ValidatedElement uses to split a recorded
        /// element's attributes into native and non-native ones.
        /// </summary>
        public SeleniumElementFinder(IPlayerSettingsProvider playerSettingsProvider)
        {
            this.playerSettingsProvider = playerSettingsProvider;
            nativeAttributes.Add("id");
            nativeAttributes.Add("title");
            nativeAttributes.Add("href");
            nativeAttributes.Add("accept");
            nativeAttributes.Add("accept-charset");
            nativeAttributes.Add("accesskey");
            nativeAttributes.Add("action");
            nativeAttributes.Add("align");
            nativeAttributes.Add("alt");
            nativeAttributes.Add("async");
            nativeAttributes.Add("autocomplete");
            nativeAttributes.Add("background");
            nativeAttributes.Add("bgcolor");
            nativeAttributes.Add("border");
            nativeAttributes.Add("capture");
            nativeAttributes.Add("charset");
            nativeAttributes.Add("checked");
            nativeAttributes.Add("code");
            nativeAttributes.Add("codebase");
            nativeAttributes.Add("cols");
            nativeAttributes.Add("colspan");
            nativeAttributes.Add("contextmenu");
            nativeAttributes.Add("hreflang");
            nativeAttributes.Add("class");
            nativeAttributes.Add("type");
            nativeAttributes.Add("method");
        }
        public void SetRules(Dictionary<string, RuleObject> rules) {
            this.rules = rules;
        }

        /// <summary>
        /// Returns a wrapper around the chosen live element, or null when no strategy produced an
        /// acceptable one. The instruction is mutated along the way: its DomElementXpath and
        /// DomElementText may be rewritten here and in FindElementByXPath, and runByJs may be set.
        /// </summary>
        public IElementWrapper Find(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            IElementWrapper elementWrapper = null;
            IWebElement seleniumElement = null;
            IWebElement firstFoundedSeleniumElement = null;
            bool validElementFound = false;
            // Stays true only while the ID strategy is the one being run. Elements it returns skip
            // validation, and Salesforce pages stop the search if it fails.
            bool isFindElementById = true;
            var findFunctions = new List<Func<IWebElement>>();

            RuleObject ruleObject;
            // TryGetValue leaves ruleObject null when the id has no rule, which sends the code to
            // the default branch unless the ul case applies.
            this.rules.TryGetValue(instruction.ruleId, out ruleObject);
            // List selections with a value and no typed keys replace the recorded XPath with a
            // search under the enclosing ul for an element whose text equals the selected value,
            // and drop the ID strategy.
            if (HtmlStringHelper.IsInUlElement(instruction.DomElementXpath) && (instruction.ActionType == PlayableScriptWebActionType.SELECT) &&
                    !String.IsNullOrEmpty(instruction.SelectedValue) && String.IsNullOrEmpty(instruction.SendKeys))
            {
                isFindElementById = false;
                instruction.DomElementXpath = GetSiblingXpath("ul", instruction.SelectedValue, instruction);
                instruction.DomElementText = instruction.SelectedValue;
            }
            else if (ruleObject != null && ruleObject.PartialXpathForFindSibling != null){
                isFindElementById = false;
                if(!instruction.DomElementXpath.Contains(ruleObject.PartialXpathForFindSibling)){
                    instruction.DomElementXpath = ConcatSiblingXpath(ruleObject.PartialXpathForFindSibling, instruction.SelectedValue, instruction);
                    instruction.DomElementText = instruction.SelectedValue;
                }
            }
            else
            {
                // Only in this branch does the ID lookup run, and it runs first, so
                // isFindElementById is true for exactly its iteration.
                findFunctions.Add(() => FindElementById(webAutomationIntegrator, instruction, false));
            }
            // Structural and attribute strategies follow in fixed order; each returns null when
            // its recorded value is empty, so they cost a driver query only when there is
            // something to search by.
            findFunctions.AddRange(new Func<IWebElement>[] {
                () => FindElementByFullXPath(webAutomationIntegrator, instruction, false),
                () => FindElementByPartialXPath(webAutomationIntegrator, instruction, false),
                () => FindElementByTagComparison(instruction, webAutomationIntegrator, false),
                () => FindElementByName(webAutomationIntegrator, instruction, false),
                () => FindElementByTitle(webAutomationIntegrator, instruction, false),
            });
            // Radio buttons get two label-text searches, the selected value first and the recorded
            // text second; both pass true so any number of matches is accepted.
            if (HtmlStringHelper.IsInputRadioButton(instruction.DomElementTagName, instruction.DomElementType))
            {
                findFunctions.Add(() => FindRadioButtonElementByFullText(webAutomationIntegrator, instruction, true, instruction.SelectedValue));
                findFunctions.Add(() => FindRadioButtonElementByFullText(webAutomationIntegrator, instruction, true, instruction.DomElementText));
            }
            // Text searches are added for every element except text inputs, after all other
            // strategies, since they match on page text rather than structure.
            if (!HtmlStringHelper.IsInputText(instruction.DomElementTagName, instruction.DomElementType))
            {
                findFunctions.Add(() => FindElementByFullText(webAutomationIntegrator, instruction, true, instruction.DomElementText));
                findFunctions.Add(() => FindElementByContainingTextLines(webAutomationIntegrator, instruction, true, instruction.DomElementText));
            }

            try
            {
                foreach (var findFunction in findFunctions)
                {
                    seleniumElement = findFunction();
                    // On Salesforce pages a recorded id that finds nothing ends the whole search;
                    // firstFoundedSeleniumElement is still null then, so the fallback below yields
                    // null and Find returns null.
                    if (SalesforceInstructionWithIdNotFound(instruction, isFindElementById, seleniumElement))
                        break;
		    // Non-null elements only come back from Find(By, ...) when the integrator is a
		    // SeleniumIntegrator, so the cast below does not produce null here.
		    if (seleniumElement != null)
                    {
                        SeleniumIntegrator seleniumIntegrator = webAutomationIntegrator as SeleniumIntegrator;
                        SeleniumElementWrapper seleniumeElementWrapper = new SeleniumElementWrapper(seleniumElement);
                        seleniumIntegrator.HighlightElement(seleniumeElementWrapper, true);
                        // The first hit is kept even if it fails validation so
                        // ChooseWhenToAssignFirstFoundedElement can fall back to it.
                        if (firstFoundedSeleniumElement == null)
                            firstFoundedSeleniumElement = seleniumElement;

                        if (isFindElementById || ValidateElementOrHisParent(seleniumElement, instruction, webAutomationIntegrator)){ 
                            validElementFound = true;
                            break;
                        }
                    }

                    // After any strategy that did not end the loop, later strategies are validated
                    // and the XPath-length flag from this attempt is discarded so it cannot exempt
                    // a later hit.
                    isFindElementById = false;
                    isValidXpathLength = false;
                }
                // When nothing validated, seleniumElement holds the last strategy's result
                // (possibly an unvalidated hit), so it is replaced by the fallback choice.
                if (!validElementFound)
                    seleniumElement = ChooseWhenToAssignFirstFoundedElement(instruction, firstFoundedSeleniumElement);

                if (seleniumElement != null)
                {
                    elementWrapper = new SeleniumElementWrapper(seleniumElement);
                }
                if (ruleObject != null && ruleObject.RunByJs) instruction.runByJs = true;                
            }
            finally
            {
                // Runs even when a strategy throws, so the next Find starts with the flag reset.
                isFirstUsedFindMethod = true;
            }
            return elementWrapper;
        }

        /// <summary>
        /// Returns the first unvalidated hit only when there is no recorded text, the URL contains
        /// "salesforce" or the selected value is exactly "Input", and the element's location has
        /// both X and Y above zero; otherwise null. NavigationUrl must be non-null.
        /// </summary>
        private static IWebElement ChooseWhenToAssignFirstFoundedElement(PlayableScriptWebInstruction instruction, IWebElement firstFoundedSeleniumElement)
        {
            //at the moment we will use this only for some cases since we don't know if this is really the correct behevior.
            IWebElement seleniumElement = null;
            if (String.IsNullOrEmpty(instruction.DomElementText) && firstFoundedSeleniumElement != null)
            {
                if (instruction.NavigationUrl.Contains("salesforce") ||
                    instruction.SelectedValue == "Input")
                {
                    if (firstFoundedSeleniumElement.Location.X > 0)
                    {
                        if (firstFoundedSeleniumElement.Location.Y > 0)
                        {
                            seleniumElement = firstFoundedSeleniumElement;
                        }
                    }
                }
            }
            return seleniumElement;
        }

        /// <summary>
        /// True only for a failed ID lookup that had a non-empty recorded id on a URL containing
        /// "salesforce"; Find uses it to stop trying the remaining strategies.
        /// </summary>
        private static bool SalesforceInstructionWithIdNotFound(PlayableScriptWebInstruction instruction, bool isFindElementByIdFunction, IWebElement seleniumElement)
        {
            return isFindElementByIdFunction && seleniumElement == null && !String.IsNullOrEmpty(instruction.DomElementId) && instruction.NavigationUrl.Contains("salesforce");
        }

        /// <summary>
        /// Input tags always pass. For other tags the element must match the recorded text (or pass
        /// the attribute check), then the optional HTML similarity check, then the tag name; each
        /// failure returns false.
        /// </summary>
        private bool ValidatedElement(IWebElement currentSeleniumElement, PlayableScriptWebInstruction instruction)
        {
            if (!HtmlStringHelper.IsInput(instruction.DomElementTagName))
            {
                if (!string.IsNullOrEmpty(instruction.DomElementText))
                {
                    // The text mismatch is tolerated without further checks when the
                    // long-text-and-long-XPath exemption applies; otherwise attributes get a
                    // second chance.
                    if (InstructionTextDoesntEqualSeleniumElementText(currentSeleniumElement, instruction) &&
                        !InstructionLongTextAndLongXpath(currentSeleniumElement, instruction, isValidXpathLength))
                    {
                        logger.Warn($"Failed to validate element by InstructionTextDoesntEqualSeleniumElementText, trying by attributes");
                        bool isElementValidByParams = false;
                        // The attribute check needs the same tag name (case-insensitive) and
                        // recorded markup; without them isElementValidByParams stays false and
                        // validation fails.
                        if (!string.IsNullOrEmpty(instruction.DomElementTagName) && !string.IsNullOrEmpty(currentSeleniumElement.TagName) && currentSeleniumElement.TagName.ToLower() == instruction.DomElementTagName.ToLower() && !string.IsNullOrEmpty(instruction.DomElementHtml))
                        {
                            HtmlDocument recordElementDoc = new HtmlDocument();
                            // The recorded markup is parsed and its first node is taken as the
                            // recorded element.
                            recordElementDoc.LoadHtml(instruction.DomElementHtml.RemoveNewLines());
                            HtmlNode recordWebDomElement = recordElementDoc.DocumentNode.FirstChild;
                            // The set removes repeated attribute names before the comparison loop.
                            HashSet<string> recordedDomAttributesDictionary = new HashSet<string>();
                            var currentRecordedElementAttributesList = recordWebDomElement.Attributes.Select(x => x.Name).ToList();
                            recordedDomAttributesDictionary.UnionWith(currentRecordedElementAttributesList);

                            List<string> nonNativeAttributesInRecordedElement = new List<string>();
                            List<string> nativeAttributesInRecordedElement = new List<string>();
                            List<string> missingNotNativeAttributes = new List<string>();
                            List<string> MissingNativeAttributes = new List<string>();
                            List<string> classMatch = new List<string>();
                            List<string> classMissing = new List<string>();
                            bool byClass = false;
                            foreach (string attribute in recordedDomAttributesDictionary)
                            {
                                // cyvovel-event is excluded from the comparison.
                                if (attribute != "cyvovel-event")
                                {
                                    bool isNativeAttribute = nativeAttributes.Contains(attribute);
                                    if (!isNativeAttribute)
                                    {
                                        nonNativeAttributesInRecordedElement.Add(attribute);
                                    }
                                    else
                                    {
                                        nativeAttributesInRecordedElement.Add(attribute);
                                    }

                                    // GetAttribute returning null counts the attribute as missing
                                    // on the live element; an empty string counts as present.
                                    string currentAttribute = currentSeleniumElement.GetAttribute(attribute);
                                    if (currentAttribute == null)
                                    {
                                        logger.Info("did not find attribute" + attribute);
                                        if (isNativeAttribute)
                                        {
                                            MissingNativeAttributes.Add(attribute);
                                        }
                                        else
                                        {
                                            missingNotNativeAttributes.Add(attribute);
                                        }
                                    }
                                    else if(attribute == "class" && currentAttribute != "")
                                    {
                                        //using class check instead
                                        byClass = true;
                                        // Only the class tokens of the live element are checked
                                        // against the recorded list, so extra recorded classes are
                                        // not counted. For example, live "btn primary" against
                                        // recorded "btn" gives classMatch [btn] and classMissing
                                        // [primary].
                                        string[] classList = currentAttribute.Split(' ');
                                        string[] recordedDomClassList = recordWebDomElement.Attributes["class"].Value.Split(' ');
                                        foreach(string className in classList)
                                        {
                                            //remove highlight since it should be considered as comperative
                                            if (className != "highlight")
                                            {
                                                if (recordedDomClassList.Contains(className))
                                                {
                                                    classMatch.Add(className);
                                                }
                                                else
                                                {
                                                    classMissing.Add(className);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // With one to three non-native attributes, all of them must be present
                            // and at least one native attribute must have been recorded. With four
                            // or more, up to two may be missing. With none, this rule leaves the
                            // result false.
                            if (nonNativeAttributesInRecordedElement.Count > 0)
                            {
                                if (nonNativeAttributesInRecordedElement.Count <= 3)
                                {
                                    if (missingNotNativeAttributes.Count == 0 && nativeAttributesInRecordedElement.Count > 0)
                                    {
                                        isElementValidByParams = true;
                                    }
                                }
                                else if (missingNotNativeAttributes.Count <= 2)
                                {
                                    isElementValidByParams = true;
                                }
                            }

                            //instead of checking by attributes we'll use class
                            if (byClass)
                            {
                                // The class rule can only turn the result to true: more than three
                                // shared classes, or no live class absent from the recording. For
                                // example, 2 matches and 1 missing keep whatever the attribute
                                // rule decided.
                                if(classMatch.Count >  3 || classMissing.Count == 0)
                                {
                                    isElementValidByParams = true;
                                }
                            }

                            string params_msg = "element Validatoin returns: " + isElementValidByParams.ToString()
                                + " nonNativeAttributesInRecordedElement: {" + String.Join(",", nonNativeAttributesInRecordedElement)
                                + " nativeAttributesInRecordedElement: {" + String.Join(",", nativeAttributesInRecordedElement)
                                + "} missingNonNativeAttributes: {" + String.Join(",", missingNotNativeAttributes)
                                + "} missingNativeAttributes: {" + String.Join(",", MissingNativeAttributes)
                                + "} matchesByClass: {" + String.Join(",", classMatch)
                                + "} missingByClass: {" + String.Join(",", classMissing)
                                + "}";
                            logger.Info(params_msg);
                        }
                        if (!isElementValidByParams)
                            return false;
                    }
                }
                // The markup similarity check runs only when the player setting enables it and the
                // instruction has no recorded text but has recorded HTML.
                if (this.playerSettingsProvider.GetSettings().IsRunPlayerHtmlElementValidation && string.IsNullOrEmpty(instruction.DomElementText) &&
                    !string.IsNullOrEmpty(instruction.DomElementHtml) && !ValidateHtmlElement(currentSeleniumElement, instruction))
                {
                    logger.Warn($"Failed to validate element by ValidateHtmlElement");
                    return false;
                }
                // Tag names are compared case-insensitively; the check is skipped when either side
                // is empty.
                if (!string.IsNullOrEmpty(instruction.DomElementTagName) && !string.IsNullOrEmpty(currentSeleniumElement.TagName) &&
                    currentSeleniumElement.TagName.ToLower() != instruction.DomElementTagName.ToLower())
                {
                    logger.Warn($"Failed to validate element by TagName");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts the element if it or its immediate parent (found with the ".." XPath) passes
        /// ValidatedElement; the parent is only checked after the element itself fails.
        /// </summary>
        private bool ValidateElementOrHisParent(IWebElement currentSeleniumElement, PlayableScriptWebInstruction instruction,
            IWebAutomationIntegrator webAutomationIntegrator)
        {
            Boolean isParentElementValid = false;
            Boolean isChildElementValid = ValidatedElement(currentSeleniumElement, instruction);
            if (!isChildElementValid)
            {
                IWebElement parentSeleniumElement = null;
                logger.Info("Element is inValid checking the parent element");
                parentSeleniumElement = currentSeleniumElement.FindElement(By.XPath(".."));
                isParentElementValid = ValidatedElement(parentSeleniumElement, instruction);
            }

            if (isChildElementValid || isParentElementValid)
            {
                if (isChildElementValid)
                    logger.Info("child element validation passed");
                else
                    logger.Info("parent element validation passed");
                return true;
            }
            else
            {
                logger.Info("child and parent element validation failed");
                return false;
            }
        }

        /// <summary>
        /// Normalises all texts by removing every character that is not a letter, digit or
        /// underscore and lowercasing, so "Save &amp; Close!" and "save close" both become
        /// "saveclose". Returns true only when the recorded text differs from the visible text, the
        /// value attribute and textContent alike.
        /// </summary>
        private static bool InstructionTextDoesntEqualSeleniumElementText(IWebElement currentSeleniumElement, PlayableScriptWebInstruction instruction)
        {

            string playbackTagValue = Regex.Replace(String.IsNullOrEmpty(instruction.DomElementText) ? "" : instruction.DomElementText, @"[^\w\d]", "").ToLower();
            string currentTagValue = Regex.Replace(String.IsNullOrEmpty(currentSeleniumElement.Text) ? "" : currentSeleniumElement.Text, @"[^\w\d]", "").ToLower();
            string currentTagInnerText = Regex.Replace(String.IsNullOrEmpty(currentSeleniumElement.GetAttribute("textContent")) ? "" : currentSeleniumElement.GetAttribute("textContent"), @"[^\w\d]", "").ToLower();
            string currentTagValueFromValueAttribute = Regex.Replace(String.IsNullOrEmpty(currentSeleniumElement.GetAttribute("value")) ? "" : currentSeleniumElement.GetAttribute("value"), @"[^\w\d]", "").ToLower();
            return playbackTagValue != currentTagValue
                && playbackTagValue != currentTagValueFromValueAttribute
                && playbackTagValue != currentTagInnerText;
        }

        /// <summary>
        /// Exempts clicks whose display text is exactly the screenshot-reference template, whose
        /// recorded text is longer than 20 characters, and whose element was found through an XPath
        /// flagged as long. DomElementText must be non-null, which ValidatedElement checks before
        /// calling.
        /// </summary>
        private static bool InstructionLongTextAndLongXpath(IWebElement currentSeleniumElement, PlayableScriptWebInstruction instruction, bool isValidXpathLength)
        {
            return (instruction.DisplayText == "Click on element ({screenshot_reference})" && instruction.DomElementText.Length > 20) && isValidXpathLength;
        }

        /// <summary>
        /// Rejects the live element when its outerHTML length differs from the recorded markup by
        /// more than 45% of the recorded length. For example, 200 recorded against 300 live gives
        /// 0.5, which fails.
        /// </summary>
        private static bool ValidateHtmlElement(IWebElement currentSeleniumElement, PlayableScriptWebInstruction instruction)
        {
            string currentSeleniumOuterHtml = currentSeleniumElement.GetAttribute("outerHTML");
            string recordHtml = instruction.DomElementHtml;
            if (Math.Abs( recordHtml.Length - currentSeleniumOuterHtml.Length) / (double)recordHtml.Length > 0.45)
            {
                return false;
            }

            // Words are space-separated tokens; each live token absent from the recorded token
            // list counts once per occurrence.
            var currentSeleniumOuterHtmlList = currentSeleniumOuterHtml.Split(' ').ToList();
            var recordHtmlList = recordHtml.Split(' ').ToList();
            double disimilarWords = 0;
            foreach (string word in currentSeleniumOuterHtmlList)
            {
                if (!recordHtmlList.Contains(word))
                {
                    disimilarWords++;
                }
            }

            // Fails only when both the unmatched-token ratio and the edit distance per live
            // character exceed 0.3. The && short-circuits, so the quadratic edit distance is
            // computed only when the token ratio is already over 0.3.
            if (disimilarWords / recordHtmlList.Count > 0.3 && ComputeEditDistance(recordHtml, currentSeleniumOuterHtml) / (double)currentSeleniumOuterHtml.Length > 0.3)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The Levenshtein edit distance, so larger means more
        /// different. Memory is (n+1)×(m+1) ints. For example, "kitten" and "sitting" give 3.
        /// </summary>
        public static int ComputeEditDistance(string s, string t)
        {
            // An empty or null side makes the distance the length of the other side, because every
            // character of it must be inserted; two empty inputs give 0.
            if (String.IsNullOrEmpty(s))
            {
                if (String.IsNullOrEmpty(t))
                    return 0;
                return t.Length;
            }
            if (String.IsNullOrEmpty(t))
            {
                return s.Length;
            }

            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            int i = 0, j = 0;
            // Row and column zero hold the cost of turning a prefix into the empty string: d[i,0]
            // = i and d[0,j] = j. The post-increment stores the current index and then advances
            // it.
            while (i <= n)
            {
                d[i, 0] = i++;
            }
            while (j <= m)
            {
                d[0, j] = j++;
            }

            for (i = 1; i <= n; i++)
            {
                for (j = 1; j <= m; j++)
                {
                    // Each cell takes the cheapest of deleting from s, inserting from t, or
                    // substituting, where a substitution of equal characters costs nothing.
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

                    int deletionCost = d[i - 1, j] + 1;
                    int insertionCost = d[i, j - 1] + 1;
                    int substitutionCost = d[i - 1, j - 1] + cost;
                    d[i, j] = Math.Min(Math.Min(deletionCost, insertionCost), substitutionCost);
                }
            }

            return d[n, m];
        }

        /// <summary>
        /// Uses a separately recorded tag-comparison XPath as is; an empty one skips the driver
        /// query.
        /// </summary>
        private IWebElement FindElementByTagComparison(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator,
            bool isFindingElementByTextMethod)
        {
            if (String.IsNullOrEmpty(instruction.DomElementTagComparisonXpath))
                return null;

            var element = FindElementByXPath(instruction.DomElementTagComparisonXpath,
                webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            if (element != null)
                logger.Info("Found element using TagName Comparison");
            return element;
        }

        /// <summary>
        /// Keeps asking the remover for a shorter XPath while it reports that a first tag can be
        /// removed, and stops at the first shortened XPath that finds an element.
        /// </summary>
        private IWebElement FindElementByPartialXPath(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            if (String.IsNullOrEmpty(instruction.DomElementXpath))
                return null;

            var xpathFirstTagRemover = new XpathFirstTagRemover(instruction.DomElementXpath);
            IWebElement element = null;
            while (xpathFirstTagRemover.IsXpathFirstTagCanBeRemoved())
            {
                element = FindElementByXPath(xpathFirstTagRemover.GetXpathWithRemovedFirstTag(), webAutomationIntegrator, instruction,
                   isFindingElementByTextMethod);
                if (element != null)
                {
                    logger.Info("Found element using Partial XPath");
                    // Records whether the successful partial XPath counts as long, for the
                    // long-text exemption in validation.
                    isValidXpathLength = xpathFirstTagRemover.IsLongPartialXpath();
                    break;
                }
            }

            return element;
        }

        private IWebElement FindElementByFullXPath(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            // The XPath doubles as the search value, so an empty recorded XPath returns null
            // without a query.
            var element = FindAndCheckElementByXPath(instruction.DomElementXpath, instruction.DomElementXpath,
                webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            if (element != null)
            {
                // Split('/') counts the leading empty segment, so "/a/b/c/d/e/f/g/h/i/j" gives 11
                // parts; a path of ten or more steps counts as long.
                isValidXpathLength = instruction.DomElementXpath.Split('/').Length > 10;
                logger.Info("Found element using Full XPath");
            }

            return element;
        }

        private IWebElement FindElementByFullText(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod, string textToSearchBy)
        {
            IWebElement element = null;
            if (!string.IsNullOrEmpty(textToSearchBy))
            {
                // The text is wrapped in single quotes if it contains a double quote, otherwise in
                // double quotes, and line breaks are stripped before matching.
                char quotationMarkType = textToSearchBy.IndexOf('"') > -1 ? '\'' : '"';
                // string() is the concatenated text of an element and its descendants, so wrappers
                // with no other text match too; the caller passes true, and Find then takes the
                // last match, which for nested matches in document order is the innermost one.
                var xpath = string.Format("//*[string()={1}{0}{1}]", Regex.Replace(textToSearchBy, @"\n|\r", string.Empty), quotationMarkType);
                element = FindAndCheckElementByXPath(xpath, textToSearchBy, webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            }

            if (element != null)
                logger.Info("Found element using Full Text");

            return element;
        }

        private IWebElement FindRadioButtonElementByFullText(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod, string textToSearchBy)
        {
            if (!string.IsNullOrEmpty(textToSearchBy))
            {
                // Quotes default to single here and switch to double when the text contains a
                // single quote. The XPath matches radio inputs whose first following text node
                // contains the text.
                char quotationMarkType = textToSearchBy.IndexOf('\'') > -1 ? '"' : '\'';
                var xpath = string.Format("//input[@type='radio'][following-sibling::text()[position()=1][contains(., {1}{0}{1})]]", Regex.Replace(textToSearchBy, @"\n|\r", string.Empty), quotationMarkType);
                return FindAndCheckElementByXPath(xpath, textToSearchBy, webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            }
            return null;
        }

        private IWebElement FindElementByContainingTextLines(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod, string textToSearchBy)
        {
            IWebElement element = null;
            if (!string.IsNullOrEmpty(textToSearchBy))
            {
                // Empty lines are dropped, so text that is only line breaks yields no array
                // entries and no query.
                var textLines = textToSearchBy.Split(new [] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                if (textLines != null && textLines.Length != 0)
                {
                    char quotationMarkType = textToSearchBy.IndexOf('\'') > -1 ? '"' : '\'';
                    var builder = new StringBuilder("//*[");
                    builder.AppendFormat("contains(string(),{1}{0}{1})", textLines[0], quotationMarkType);
                    for (int i = 1; i < textLines.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(textLines[i]))
                            builder.AppendFormat(" and contains(string(),{1}{0}{1})", textLines[i], quotationMarkType);
                    }
                    builder.Append("]");
                    element = FindAndCheckElementByXPath(builder.ToString(), textToSearchBy, webAutomationIntegrator,
                        instruction, isFindingElementByTextMethod);
                }
            }

            if (element != null)
                logger.Info("Found element using Text Lines");

            return element;
        }

        private IWebElement FindElementByTitle(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            // The title is placed inside double quotes; an empty title returns null before any
            // query.
            var element = FindAndCheckElementByXPath(string.Format("//*[@title=\"{0}\"]", instruction.DomElementTitle), instruction.DomElementTitle, webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            if (element != null)
                logger.Info("Found element using Title");
            return element;
        }

        private IWebElement FindElementByName(IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            var element = FindAndCheckElementByName(instruction.DomElementName, webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            if (element != null)
                logger.Info("Found element using Name");

            return element;
        }

        private IWebElement FindElementById(IWebAutomationIntegrator webAutomationIntegrator,
            PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            var element = FindAndCheckElementById(instruction.DomElementId, webAutomationIntegrator, instruction,
                isFindingElementByTextMethod);
            if (element != null)
                logger.Info("Found element using ID");
            return element;
        }

        private string GetSiblingXpath(string parent ,string searchTextElement, PlayableScriptWebInstruction instruction)
        {
            int indx = instruction.DomElementXpath.LastIndexOf(parent);
            string xpathToParent = instruction.DomElementXpath.Substring(0, indx + parent.Length);
            char quotationMarkType = searchTextElement.IndexOf('"') > -1 ? '\'' : '"';   
            return String.Format("{0}//*[translate(string(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={2}{1}{2}]", xpathToParent,
             searchTextElement.ToLower(), quotationMarkType);//converting the string to lowercase
        }
        /// <summary>
        /// Appends the rule's fragment to the full recorded XPath and then the same
        /// case-insensitive text predicate. searchTextElement must be non-null, since IndexOf is
        /// called on it.
        /// </summary>
        private string ConcatSiblingXpath(string parentXpath, string searchTextElement, PlayableScriptWebInstruction instruction)
        {
            char quotationMarkType = searchTextElement.IndexOf('"') > -1 ? '\'' : '"';   
            return String.Format("{0}{1}//*[translate(string(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={3}{2}{3}]",
                 instruction.DomElementXpath, parentXpath,
             searchTextElement.ToLower(), quotationMarkType);//converting the string to lowercase
        }
        /// <summary>
        /// An empty search value means the strategy has nothing to look for, so null is returned
        /// without touching the driver.
        /// </summary>
        private IWebElement FindAndCheckElementByXPath(string xpath, string xpathSearchValue, IWebAutomationIntegrator webAutomationIntegrator,
            PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            if (String.IsNullOrEmpty(xpathSearchValue))
                return null;
            return FindElementByXPath(xpath, webAutomationIntegrator, instruction, isFindingElementByTextMethod);
        }

        private IWebElement FindElementByXPath(string xpath, IWebAutomationIntegrator webAutomationIntegrator,
            PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            // On URLs containing "force", a recorded XPath containing "svg" is cut before its
            // first "svg", and the character in front of it is dropped too, so
            // "/html/body/div/svg/path" becomes "/html/body/div". The instruction is updated as
            // well, so later strategies and later calls use the shortened path.
            if (xpath == instruction.DomElementXpath && xpath.Contains("svg") && instruction.NavigationUrl.Contains("force"))//if nested SVG tags are used
            {
                string updatedXpath = xpath.Substring(0, xpath.IndexOf("svg") - 1);
                xpath = updatedXpath;
                instruction.DomElementXpath = updatedXpath;
            }
            // The same truncation is applied at "option", for example
            // "/html/body/select/option[3]" becomes "/html/body/select"; it runs after the svg
            // step on the possibly shortened XPath.
            if (xpath == instruction.DomElementXpath && xpath.Contains("option") && instruction.NavigationUrl.Contains("force"))//can't find option element by its xpath
            {
               string updatedXpath = xpath.Substring(0, xpath.IndexOf("option") - 1);
               xpath = updatedXpath;
               instruction.DomElementXpath = updatedXpath;
             }
            return FindElementBy(By.XPath(xpath), webAutomationIntegrator, instruction, isFindingElementByTextMethod);
        }

        private IWebElement FindAndCheckElementByName(string elementValue, IWebAutomationIntegrator webAutomationIntegrator,
            PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            if (String.IsNullOrEmpty(elementValue))
                return null;
            return FindElementBy(By.Name(elementValue), webAutomationIntegrator, instruction, isFindingElementByTextMethod);
        }

        private IWebElement FindAndCheckElementById(string elementValue, IWebAutomationIntegrator webAutomationIntegrator,
            PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            if (String.IsNullOrEmpty(elementValue))
                return null;
            return FindElementBy(By.Id(elementValue), webAutomationIntegrator, instruction, isFindingElementByTextMethod);
        }

        /// <summary>
        /// Turns the two expected lookup failures, no such element and a driver timeout, into null
        /// so Find can move on to the next strategy; any other exception propagates out of Find.
        /// </summary>
        private IWebElement FindElementBy(By findBy, IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction, bool isFindingElementByTextMethod)
        {
            try
            {
                return Find(findBy, webAutomationIntegrator, instruction, isFindingElementByTextMethod);
            }
            catch (NoSuchElementException)
            {
                logger.Info($"No Such Element - find by: {findBy}");
                return null;
            }
            catch (WebDriverTimeoutException)
            {
                logger.Info($"WebDriverTimeoutException - Could not find the element - find findBy: {findBy}");
                return null;
            }
        }

        private IWebElement Find(By findBy, IWebAutomationIntegrator webAutomationIntegrator, PlayableScriptWebInstruction instruction,
            bool isFindingElementByTextMethod)
        {
            IWebElement element = null;
            // Any integrator other than SeleniumIntegrator yields null for every strategy.
            if (webAutomationIntegrator is SeleniumIntegrator)
            {
                if (isFirstUsedFindMethod)
                {
                    isFirstUsedFindMethod = false;
                }
                var iWebElements = (webAutomationIntegrator as SeleniumIntegrator).FindElements(findBy);
                // | binds tighter than &&, so this reads found-any && (exactly-one | text-method):
                // one match, or any number for text strategies, goes straight to the default pick.
                // Zero matches go to the multiple-match path, which returns null for an empty
                // list.
                if (ElementsFound(iWebElements) && iWebElements.Count == 1 | isFindingElementByTextMethod)
                {
                    element = GetDefaultFoundedElement(findBy, iWebElements);
                }
                else
                {
                    element = FindElementCaseThereAreMultipleMatches(findBy, instruction, iWebElements);
                }
				
                if (element == null)
                    logger.Info($"No element - find by: {findBy}");
            }
            return element;
        }

        private static bool ElementsFound(ReadOnlyCollection<IWebElement> elements)
        {
            return elements != null && elements.Any();
        }

        /// <summary>
        /// Narrows matches to those with the recorded tag name, compared case-insensitively;
        /// DomElementTagName must be non-null. One survivor is returned, several are decided by
        /// text, and none gives null.
        /// </summary>
        private IWebElement FindElementCaseThereAreMultipleMatches(By findBy,
            PlayableScriptWebInstruction instruction, IEnumerable<IWebElement> elements)
        {
            IWebElement element = null;
            var elementsWithSameTag = elements.Where(e => e.TagName.ToLowerInvariant() == instruction.DomElementTagName.ToLowerInvariant()).ToList();
            if (!elementsWithSameTag.Any())
            {
                logger.Info($"No element with same tag: {instruction.DomElementTagName} - find by: {findBy}");
                return null;
            }
            if (elementsWithSameTag.Count == 1)
            {
                element = GetDefaultFoundedElement(findBy, elementsWithSameTag);
            }
            else if (elementsWithSameTag.Count > 1)
            {
                element = GetElementByTextAttribute(findBy, instruction.DomElementText, elementsWithSameTag);
            }
            return element;
        }

        private IWebElement GetElementByTextAttribute(By findBy, string playbackElementText,
            List<IWebElement> elementsWithSameTag)
        {
            if (!String.IsNullOrEmpty(playbackElementText))
            {
                // Picks the first element whose visible text equals the recorded text after
                // removing everything except letters, digits and underscores and lowercasing; null
                // if none match or there is no recorded text.
                var elementSelected = elementsWithSameTag.FirstOrDefault(x => Regex.Replace(x.Text, @"[^\w\d]", "")
                                                                                                   .ToLower() == Regex.Replace(playbackElementText, @"[^\w\d]", "").ToLower());

                logger.Info($"Found more then one element that answers the condition - find by: {findBy}, Getting the first element from the returned elements that have the inner text: {playbackElementText}, element found: {ElementToString(elementSelected)}");
                return elementSelected;
            }
            return null;
        }

        /// <summary>
        /// Returns the last element of the sequence, or null when it is empty; for a single match
        /// that is the match itself.
        /// </summary>
        private IWebElement GetDefaultFoundedElement(By findBy, IEnumerable<IWebElement> elementsWithSameTag)
        {
            var element = elementsWithSameTag.LastOrDefault();
            logger.Info($"Found one element that answers the condition - find by: {findBy}, element found: {ElementToString(element)}");
            return element;
        }

        /// <summary>
        /// Formats text, tag and location for log messages, and an empty string for null.
        /// </summary>
        private string ElementToString(IWebElement element)
        {
            if (element != null)
                return $"Text: {element.Text}, TagName: {element.TagName}, Location: {element.Location}, ";
            return string.Empty;
        }
    }
}
