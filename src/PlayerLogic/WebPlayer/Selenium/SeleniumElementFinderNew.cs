/*
 * Finds the live web element that a recorded instruction points to, through a Selenium-backed
 * integrator, and wraps it, or returns null when no single element qualifies. Find parses the
 * recorded element HTML into attributes and adjusts the instruction in place. It then takes one of
 * three paths. Text inputs try the id and then XPaths. List-like targets (rule-driven siblings,
 * items in a ul, radio inputs) get a rewritten text-matching XPath. Any other element tries id,
 * XPath and tag/text/attribute searches in turn. Candidates are narrowed by tag, location, text,
 * key attributes and class until one remains. Fields carry state between these steps, so the call
 * order inside Find matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelraVan.Player.PlayableScript;
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using WebRecorder.Common.Context;
using TelraVan;
using PlayerLogic.Interfaces.WebPlayer;
using WeltaRa.Text;
using OpenQA.Selenium;
using System.Text.RegularExpressions;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Support.Extensions;
using PlayerLogic.WebPlayer.WebSelectors;

namespace PlayerLogic.WebPlayer.Selenium
{
    /// <summary>
    /// Fields are written during Find and read by the helpers it calls, so two concurrent Find
    /// calls on one instance would share them.
    /// </summary>
    public class SeleniumElementFinderNew : IElementFinder
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by each successful full or partial XPath search and kept until the next one.
        /// InstructionLongTextAndLongXpath reads it to accept a text mismatch.
        /// </summary>
        private bool isValidXpathLength;
        /// <summary>
        /// Keyed by the instruction's ruleId. SetRules must run before Find, because FixInstruction
        /// looks the rule up here.
        /// </summary>
        private Dictionary<String, RuleObject> rules;
        /// <summary>
        /// The rule for the current instruction, or null. A non-null PartialXpathForFindSibling
        /// sends the instruction down the rule-driven list path.
        /// </summary>
        private RuleObject ruleObject;
        /// <summary>
        /// Written only when IsList returns true, and read by GetCorrectXpath to choose how the
        /// list XPath is built.
        /// </summary>
        private TypeList typeList;
        /// <summary>
        /// Set when the instruction is redirected to a checkbox's parent or an svg's ancestor. It
        /// turns off class comparison in ValidateByAttributes and ValidateByClassName.
        /// </summary>
        private bool skipValidateClass;
        /// <summary>
        /// Attributes of the first node of the recorded element HTML. Most lookups compare names
        /// exactly; the radio checks lower-case them first.
        /// </summary>
        private List<HtmlAttribute> instructionAttrs;

        #region Public Methods
        /// <summary>
        /// The dictionary is kept by reference, so later changes to it are seen by FindElement
        /// calls.
        /// </summary>
        public void SetRules(Dictionary<String, RuleObject> rules)
        {
            this.rules = rules;
        }

        /// <summary>
        /// Returns null when every strategy for the chosen path fails to settle on exactly one
        /// element.
        /// </summary>
        public IElementWrapper Find(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            IElementWrapper elemWrapper = null;
            // Parsed first because FixInstruction, IsList and the filters all read
            // instructionAttrs. The HTML is expected to parse to at least one node.
            instructionAttrs = GetInstructionAttributes(instruction.DomElementHtml);

            // Must precede the type checks: it loads ruleObject, which IsList reads, and for
            // checkboxes it replaces the tag name and XPath that the checks use.
            FixInstruction(instruction);

            IWebElement seleniumElement;
            if (IsInputText(instruction))
            {
                seleniumElement = FindElementForInputText(instruction, webAutomationIntegrator);
            }
            else if (IsList(instruction))
            {
                // IsList has just set typeList, which FindElementForList reads through
                // GetCorrectXpath.
                seleniumElement = FindElementForList(instruction, webAutomationIntegrator);
            }
            else //General element
            {
                seleniumElement = FindElementForAnyElement(instruction, webAutomationIntegrator);
            }

            if (seleniumElement != null)
            {
                elemWrapper = new SeleniumElementWrapper(seleniumElement);
            }

            return elemWrapper;
        }
        #endregion

        #region Find element By type
        /// <summary>
        /// Tries the id first. The XPath search runs when the id is empty, or when the id search
        /// found nothing and the id contains a digit.
        /// </summary>
        private IWebElement FindElementForInputText(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("-Find element for input text");
            if (!string.IsNullOrEmpty(instruction.DomElementId))
            {
                var element = FindById(instruction, webAutomationIntegrator);
                // With an id that has no digit, the id result is returned even when it is null, so
                // no XPath search runs.
                if (element != null || string.IsNullOrEmpty(instruction.DomElementId) || !Regex.IsMatch(instruction.DomElementId, @"\d"))
                {
                    return element;
                }
            }

            return FindByXpath(instruction, webAutomationIntegrator);
        }

        /// <summary>
        /// The instruction's text and XPath are rewritten first. Only the full and partial XPath
        /// searches follow; the tag-comparison XPath is not tried here.
        /// </summary>
        private IWebElement FindElementForList(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("-Find element for list");
            GetCorrectXpath(instruction);
            return FindByXpathForList(instruction, webAutomationIntegrator);
        }

        /// <summary>
        /// The lambdas run in order and only as far as needed. The first non-null element is
        /// returned, so later and costlier searches are skipped.
        /// </summary>
        private IWebElement FindElementForAnyElement(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("-Find element for any element");
            var strategies = new List<Func<IWebElement>>();
            strategies.Add(() => FindById(instruction, webAutomationIntegrator));
            strategies.Add(() => FindByXpath(instruction, webAutomationIntegrator));
            strategies.Add(() => FindByTagAndTextAndAttributes(instruction, webAutomationIntegrator));

            foreach (var strategy in strategies)
            {
                var element = strategy();
                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }
        #endregion

        #region Find element By different way

        /// <summary>
        /// A match by id still goes through the tag, text and attribute filter, so a duplicated id
        /// or a tag mismatch gives null.
        /// </summary>
        private IWebElement FindById(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            if (!string.IsNullOrEmpty(instruction.DomElementId))
            {
                logger.Info("--Try to find Element By Id");
                var findBy = By.Id(instruction.DomElementId);
                var seleniumElements = FindBy(findBy, instruction, webAutomationIntegrator);
                return FilterListByTagAndTextAndUniqAttrs(instruction, seleniumElements);
            }
            return null;
        }

        /// <summary>
        /// FixXpath runs before any path is tried, so an svg sub-element is replaced by its
        /// ancestor. Each strategy's candidates are filtered on their own, and the next strategy
        /// runs only when filtering left no single element.
        /// </summary>
        private IWebElement FindByXpath(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("--Try to find element by Xpath");
            var strategies = new List<Func<List<IWebElement>>>();
            FixXpath(instruction);
            strategies.Add(() => FindByFullXpath(instruction, webAutomationIntegrator));
            strategies.Add(() => FindByPartialXpath(instruction, webAutomationIntegrator));
            strategies.Add(() => FindByTagComparison(instruction, webAutomationIntegrator));

            foreach (var strategy in strategies)
            {
                var seleniumElements = strategy();
                var element = FilterListByTagAndTextAndUniqAttrs(instruction, seleniumElements);

                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// A lone candidate is accepted without filtering. Several candidates are filtered. A null
        /// or empty result moves on to the next strategy.
        /// </summary>
        private IWebElement FindByXpathForList(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("--Try to find element by Xpath for list");
            var strategies = new List<Func<List<IWebElement>>>();
            strategies.Add(() => FindByFullXpath(instruction, webAutomationIntegrator));
            strategies.Add(() => FindByPartialXpath(instruction, webAutomationIntegrator));

            foreach (var strategy in strategies)
            {
                var seleniumElements = strategy();
                if (seleniumElements != null)
                {
                    if (seleniumElements.Count == 1)
                    {
                        return seleniumElements.FirstOrDefault();
                    }
                    else if (seleniumElements.Count > 1)
                    {
                        var element = FilterListByTagAndTextAndUniqAttrs(instruction, seleniumElements);
                        if (element != null)
                        {
                            return element;
                        }

                    }
                }
            }

            return null;
        }

        private IWebElement FindByTagAndTextAndAttributes(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            By findBy;
            var attributesByXpath = GetAttributesForXpath(instruction);
            // GetAttributesForXpath gives null for tags with no relevant attribute, and an empty
            // string when the recording lacks that attribute. Either case skips this tier.
            if (!string.IsNullOrEmpty(attributesByXpath))
            {
                if (!string.IsNullOrEmpty(instruction.DomElementText))
                {
                    logger.Info("--- Try to find element by Tag, text and attribute");
                    // The text is quoted as an XPath literal that suits the quotes it holds.
                    findBy = By.XPath(string.Format("//{0}[text()={1}][{2}]", instruction.DomElementTagName, XPathLiteral.Of(instruction.DomElementText), attributesByXpath));
                }
                else
                {
                    logger.Info("---Try to find element by Tag and attribute");
                    findBy = By.XPath(string.Format("//{0}[{1}]", instruction.DomElementTagName, attributesByXpath));
                }

                var seleniumElements = FindBy(findBy, instruction, webAutomationIntegrator);
                if (seleniumElements != null && seleniumElements.Count == 1)
                {
                    return seleniumElements.FirstOrDefault();
                }
            }

            // Falls back to the class attribute with hover classes stripped. @class must equal the
            // whole page attribute, so class order and spacing must match.
            var classAttribute = instructionAttrs.Find(a => a.Name == "class");
            if (classAttribute != null)
            {
                var notHoverClass = GetNonHoverClass(classAttribute);
                var classAttr = "@class='" + notHoverClass + "'";
                if (!string.IsNullOrEmpty(instruction.DomElementText))
                {
                    logger.Info("---Try to find element by Tag, text and class name");
                    findBy = By.XPath(string.Format("//{0}[text()={1}][{2}]", instruction.DomElementTagName, XPathLiteral.Of(instruction.DomElementText), classAttr));
                }
                else
                {
                    logger.Info("--Try to find element by Tag and class name");
                    findBy = By.XPath(string.Format("//{0}[{1}]", instruction.DomElementTagName, classAttr));
                }

                var seleniumElements = FindBy(findBy, instruction, webAutomationIntegrator);

                if (seleniumElements != null && seleniumElements.Count == 1)
                {
                    return seleniumElements.FirstOrDefault();
                }
            }

            return null;
        }
        #endregion

        #region Find elements list by Xpath
        //By Full Xpath
        private List<IWebElement> FindByFullXpath(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("---Try to find element by full Xpath");
            if (!string.IsNullOrEmpty(instruction.DomElementXpath))
            {
                var seleniumElements = FindBy(By.XPath(instruction.DomElementXpath), instruction, webAutomationIntegrator);
                if (seleniumElements != null && seleniumElements.Count > 0)
                {
                    // Example: "/html/body/div/ul/li/a" splits into 7 parts (a leading empty one
                    // plus six steps), which gives false. At least 10 steps are needed for true.
                    isValidXpathLength = instruction.DomElementXpath.Split('/').Length > 10;

                    return seleniumElements;
                }
            }

            return null;
        }

        //By shortens  Xpath
        private List<IWebElement> FindByPartialXpath(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("---Try to find element by partial Xpath");
            if (!string.IsNullOrEmpty(instruction.DomElementXpath))
            {
                // The loop ends only when a shortened path matches or IsXpathFirstTagCanBeRemoved
                // turns false, so each call to GetXpathWithRemovedFirstTag must advance the
                // remover.
                var xpathFirstTagRemover = new XpathFirstTagRemover(instruction.DomElementXpath);
                while (xpathFirstTagRemover.IsXpathFirstTagCanBeRemoved())
                {
                    var seleniumElements = FindBy(By.XPath(xpathFirstTagRemover.GetXpathWithRemovedFirstTag()), instruction, webAutomationIntegrator);
                    if (seleniumElements != null && seleniumElements.Count > 0)
                    {
                        isValidXpathLength = xpathFirstTagRemover.IsLongPartialXpath();
                        return seleniumElements;
                    }
                }
            }

            return null;
        }

        private List<IWebElement> FindByTagComparison(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            logger.Info("---Try to find element by Tag Comparison Xpath");
            // An alternative recorded XPath. Unlike the other two searches, it leaves
            // isValidXpathLength unchanged.
            if (!string.IsNullOrEmpty(instruction.DomElementTagComparisonXpath))
            {
                return FindBy(By.XPath(instruction.DomElementTagComparisonXpath), instruction, webAutomationIntegrator);
            }
            return null;
        }
        #endregion

        #region Special cases
        /// <summary>
        /// Rewrites the instruction in place before the list search. DomElementText becomes the
        /// selected value unless that value is empty or "Input", and DomElementXpath becomes a
        /// text-matched path inside the list.
        /// </summary>
        private void GetCorrectXpath(PlayableScriptWebInstruction instruction)
        {
            if (!string.IsNullOrEmpty(instruction.SelectedValue) && instruction.SelectedValue != "Input")
            {
                instruction.DomElementText = instruction.SelectedValue;
            }

            // The rule's partial path is appended to the recorded XPath, and the result then
            // matches any descendant by text.
            if(typeList == TypeList.CHANGE_BY_RULE)
            {
                instruction.DomElementXpath = ConcatSiblingXpath(ruleObject.PartialXpathForFindSibling, instruction);
            }
            else if (typeList == TypeList.LIST)
            {
                instruction.DomElementXpath = GetSiblingXpath("ul", instruction);
            }
            else // TypeList.RADIO
            {
                instruction.DomElementXpath = GetRadioXpath(instruction);
            }
        }

        /// <summary>
        /// Cuts the XPath after the last "ul" and matches a descendant with the instruction's tag
        /// whose lower-cased string value equals the text. Example: "/html/body/div/ul/li[2]/a",
        /// tag "a", text "Home" gives "/html/body/div/ul//a[translate(string(),…)=\"home\"]".
        /// </summary>
        private string GetSiblingXpath(string parent, PlayableScriptWebInstruction instruction)
        {
            string text = instruction.DomElementText;
            int parentIndex = instruction.DomElementXpath.LastIndexOf(parent);
            string xpath = instruction.DomElementXpath.Substring(0, parentIndex + parent.Length);
            // Double quotes wrap the literal unless the text holds one; then single quotes are
            // used.
            char quotationMark = text.IndexOf('"') > -1 ? '\'' : '"';
            xpath = string.Format("{0}//{3}[translate(string(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={2}{1}{2}]",xpath, text.ToLower(), quotationMark, instruction.DomElementTagName);


            return xpath;
        }

        private string ConcatSiblingXpath(string parentXpath, PlayableScriptWebInstruction instruction)
        {
            string text = instruction.DomElementText;
            char quotationMark = text.IndexOf('"') > -1 ? '\'' : '"';
            return string.Format("{0}{1}//*[translate(string(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz')={3}{2}{3}]", instruction.DomElementXpath, parentXpath, text.ToLower(), quotationMark);
        }

        private string GetRadioXpath(PlayableScriptWebInstruction instruction)
        {
            string text = instruction.DomElementText;
            char quotationMark = text.IndexOf('"') > -1 ? '\'' : '"';
            if (instructionAttrs.Find(a => a.Name.ToLower() == "value") != null)
            {
                return string.Format("{0}[@type='radio' and @name='{1}' and @value={3}{2}{3}]", "//input", instructionAttrs.Find(a => a.Name.ToLower() == "name").Value, text, quotationMark);
            }

            return instruction.DomElementXpath;
        }
        #endregion

        #region Base actions
        /// <summary>
        /// Only the two Selenium lookup exceptions become null; any other exception reaches the
        /// caller. Callers treat null and an empty list alike.
        /// </summary>
        private List<IWebElement> FindBy(By findBy, PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            try
            {
                return FindBySelenium(findBy, webAutomationIntegrator);
            }
            catch (NoSuchElementException)
            {
                logger.Info(string.Format("| No Such Element - find by: {0}", findBy));
                return null;
            }
            catch (WebDriverTimeoutException)
            {
                logger.Info(string.Format("| WebDriverTimeoutException - Could not find the element - find findBy: {0}", findBy));
                return null;
            }
        }

        /// <summary>
        /// Only a SeleniumIntegrator is searched. Any other integrator gives null from every
        /// lookup, so Find returns null.
        /// </summary>
        private List<IWebElement> FindBySelenium(By findBy, IWebAutomationIntegrator webAutomationIntegrator)
        {
            var seleniumIntegrator = webAutomationIntegrator as SeleniumIntegrator;
            if (seleniumIntegrator != null)
            {
                var seleniumElements = seleniumIntegrator.FindElements(findBy).ToList();
                logger.Info(string.Format("| Found {0} elements - find findBy: {1}", seleniumElements.Count, findBy));

                return seleniumElements.ToList();

            }
            return null;
        }
        #endregion

        #region Validate list of elements
        /// <summary>
        /// Narrows in stages: tag and location first, then text (except for inputs), then
        /// attributes and class.
        /// </summary>
        private IWebElement FilterListByTagAndTextAndUniqAttrs(PlayableScriptWebInstruction instruction, List<IWebElement> seleniumElements)
        {
            if (seleniumElements == null || seleniumElements.Count == 0) return null;
            var seleniumElementsWithSameTag = seleniumElements.Where(e => e.TagName.ToLowerInvariant() == instruction.DomElementTagName.ToLowerInvariant() && IsLocationValid(e, instruction)).ToList();
            if (!seleniumElementsWithSameTag.Any())
            {
                logger.Info(string.Format("| No element found with same tag: {0}, or locastion is 0,0", instruction.DomElementTagName));
                return null;
            }

            // Input tags skip text matching and go straight to attribute filtering.
            if (!string.IsNullOrEmpty(instruction.DomElementText) && instruction.DomElementTagName.ToLowerInvariant() != "input")
            {
                var seleniumElementsWithSameText = seleniumElementsWithSameTag.FindAll(seleniumElement => ValidateByText(instruction, seleniumElement));
                if (seleniumElementsWithSameText.Count == 1)
                {
                    logger.Info(string.Format("| Find one element with same text: {0}", ElementToString(seleniumElementsWithSameText.FirstOrDefault())));
                    return seleniumElementsWithSameText.FirstOrDefault();
                }
                else if (seleniumElementsWithSameText.Any())
                {
                    // When several elements share the text and attributes cannot single one out,
                    // the code falls through to attribute filtering over every same-tag element. A
                    // text mismatch therefore does not rule an element out by itself.
                    var element = ValidateByAttributes(instruction, seleniumElementsWithSameText);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }

            return ValidateByAttributes(instruction, seleniumElementsWithSameTag);
        }

        /// <summary>
        /// Checks href for links and title for img and input. One attribute match is returned
        /// directly. Otherwise the class stage runs: one class match wins, several give null, and
        /// none falls through to null. With class checks skipped, only a single remaining element
        /// is accepted.
        /// </summary>
        private IWebElement ValidateByAttributes(PlayableScriptWebInstruction instruction, List<IWebElement> seleniumElements)
        {

            List<IWebElement> seleniumElementsWithUniqAttrs;
            List<string> attrList = GetRelevantAttrForTagName(instruction.DomElementTagName);
            if (attrList.Any())
            {
                seleniumElementsWithUniqAttrs = seleniumElements.FindAll(seleniumElement => ValidateByUniqAttrs(instruction, seleniumElement, attrList));
                if (seleniumElementsWithUniqAttrs.Count == 1)
                {
                    logger.Info(string.Format("| Find one element with same uniq attrs: {0}", ElementToString(seleniumElementsWithUniqAttrs.FirstOrDefault())));
                    return seleniumElementsWithUniqAttrs.FirstOrDefault();
                }
            }
            else
            {
                // Tags with no relevant attribute skip the attribute stage and carry every
                // candidate into the class stage.
                seleniumElementsWithUniqAttrs = seleniumElements;
            }

            if (seleniumElementsWithUniqAttrs.Any())
            {
                if (!skipValidateClass)
                {
                    // The loose percentage comparison applies only when exactly one candidate
                    // remains; with several candidates the class must match exactly.
                    var seleniumElementsWithSameClass = seleniumElementsWithUniqAttrs.FindAll(seleniumElement => ValidateByClassName(instruction, seleniumElement, seleniumElementsWithUniqAttrs.Count == 1));

                    if (seleniumElementsWithSameClass.Count == 1)
                    {
                        logger.Info(string.Format("| Find one element with same uniq attrs and class: {0}", ElementToString(seleniumElementsWithUniqAttrs.FirstOrDefault())));
                        return seleniumElementsWithSameClass.FirstOrDefault();
                    }
                    else if (seleniumElementsWithSameClass.Any())
                    {
                        logger.Info(string.Format("| Find more then one element with same uniq attrs and class: {0}", instruction.DomElementText));
                        return null;
                    }
                }
                else
                {
                    if (seleniumElementsWithUniqAttrs.Count == 1)
                    {
                        logger.Info(string.Format("| Find one element: {0}", ElementToString(seleniumElementsWithUniqAttrs.FirstOrDefault())));
                        return seleniumElementsWithUniqAttrs.FirstOrDefault();
                    }
                    else
                    {
                        logger.Info(string.Format("| Find more then one element with same uniq attrs: {0}", instruction.DomElementText));
                        return null;
                    }
                }
            }

            logger.Info("| No element found with same text and uniq attrs and class");
            return null;
        }

        /// <summary>
        /// A text mismatch is tolerated when InstructionLongTextAndLongXpath holds.
        /// </summary>
        private bool ValidateByText(PlayableScriptWebInstruction instruction, IWebElement seleniumElement)
        {
            if (string.IsNullOrEmpty(instruction.DomElementText))
            {
                return false;
            }

            if (InstructionTextDoesntEqualSeleniumElementText(instruction, seleniumElement) && !InstructionLongTextAndLongXpath(instruction))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops every non-word character and lower-cases, then compares with the element's Text,
        /// textContent and value. Matching any one of them counts as equal. Example: "Sign In!" and
        /// "sign in" both become "signin".
        /// </summary>
        private bool InstructionTextDoesntEqualSeleniumElementText(PlayableScriptWebInstruction instruction, IWebElement currentSeleniumElement)
        {
            var instructionTextClean = Regex.Replace(string.IsNullOrEmpty(instruction.DomElementText) ? "" : instruction.DomElementText, @"[^\w\d]", "").ToLower();
            var seleniumElementTextClean = Regex.Replace(string.IsNullOrEmpty(currentSeleniumElement.Text) ? "" : currentSeleniumElement.Text, @"[^\w\d]", "").ToLower();
            var seleniumElementTextContentClean = Regex.Replace(string.IsNullOrEmpty(currentSeleniumElement.GetAttribute("textContent")) ? "" : currentSeleniumElement.GetAttribute("textContent"), @"[^\w\d]", "").ToLower();
            var seleniumElementValueClean = Regex.Replace(string.IsNullOrEmpty(currentSeleniumElement.GetAttribute("value")) ? "" : currentSeleniumElement.GetAttribute("value"), @"[^\w\d]", "").ToLower();
         
            return instructionTextClean != seleniumElementTextClean && instructionTextClean != seleniumElementValueClean && instructionTextClean != seleniumElementTextContentClean;
        }

        /// <summary>
        /// Applies only to the plain click display text. Example: "Read the full terms and
        /// conditions" cleans to 29 characters, which is over 20, so a mismatch is allowed if the
        /// last XPath match was long.
        /// </summary>
        private bool InstructionLongTextAndLongXpath(PlayableScriptWebInstruction instruction)
        {
            if (instruction.DisplayText == "Click on element ({screenshot_reference})")
            {
                var text = string.IsNullOrEmpty(instruction.DomElementText) ? "" : instruction.DomElementText;
                text = Regex.Replace(text, @"[^\w\d]", "");
                if (text.Length > 20 && isValidXpathLength)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An attribute missing from the recording is not checked. Values that are present must
        /// match the page value exactly, including case.
        /// </summary>
        private bool ValidateByUniqAttrs(PlayableScriptWebInstruction instruction, IWebElement element, List<string> attrList)
        {
            foreach (var attr in attrList)
            {
                var findByAttr = instructionAttrs.Find(a => a.Name == attr);
                if (findByAttr != null)
                {
                    if (findByAttr.Value != element.GetAttribute(attr))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// The recorded class has hover classes stripped; the page class only has double spaces
        /// collapsed and is trimmed.
        /// </summary>
        private bool ValidateByClassName(PlayableScriptWebInstruction instruction, IWebElement element, bool validateByPercent)
        {
            var classAttribute = instructionAttrs.Find(a => a.Name == "class");
            if (!skipValidateClass && classAttribute != null)
            {
                // If element doesnt have more then one element with same attributes we don't validate class because sometimes web srever generate random classes
                if (!validateByPercent)
                {
                    if (GetNonHoverClass(classAttribute) != element.GetAttribute("class").Replace("  ", " ").Trim())
                        return false;
                }
                else
                {
                    var instClasses = GetNonHoverClass(classAttribute).Split(' ').ToList();
                    var elClasses = element.GetAttribute("class").Replace("  ", " ").Trim().Split(' ').ToList();
                    var exceptInst = instClasses.Except(elClasses).Count();
                    var exceptEl = elClasses.Except(instClasses).Count();
                    // The share of differing classes must be at most 0.3. Example: recorded "btn
                    // primary big" against page "btn primary active" gives (1+1)/(3+1)=0.5, so it
                    // is rejected. Recorded "btn primary x y" against "btn primary x y z" gives
                    // 1/(4+1)=0.2, so it is accepted.
                    if (Math.Abs((exceptInst + exceptEl) / ((double)instClasses.Count + exceptEl)) > 0.3 )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// An element at exactly (0,0) is accepted only if it is displayed or the instruction opens
        /// a URL. Any other location is accepted.
        /// </summary>
        private bool IsLocationValid(IWebElement element, PlayableScriptWebInstruction instruction)
        {
            if (element.Location.Equals(new System.Drawing.Point(0, 0)))
            {
                return element.Location.Equals(new System.Drawing.Point(0, 0)) &&
                    (element.Displayed || instruction.ActionType == PlayableScriptWebActionType.OPEN_URL);
            }

            return true;
        }
        #endregion

        #region Comparing special cases
        /// <summary>
        /// Both checks ignore case. An input with no recorded type is not treated as a text input.
        /// </summary>
        private bool IsInputText(PlayableScriptWebInstruction instruction)
        {
            return !string.IsNullOrEmpty(instruction.DomElementType) && !string.IsNullOrEmpty(instruction.DomElementTagName) && instruction.DomElementType.ToLowerInvariant() == "text" &&
                   instruction.DomElementTagName.ToLowerInvariant() == "input";
        }

        /// <summary>
        /// Checked in order: a rule with a sibling path, then a click with a selected value and no
        /// typed keys inside a ul, then a radio input with a value attribute. typeList is left
        /// unchanged when none applies.
        /// </summary>
        private bool IsList(PlayableScriptWebInstruction instruction)
        {
            bool isList = false;
            if(ruleObject != null && ruleObject.PartialXpathForFindSibling != null)
            {
                typeList = TypeList.CHANGE_BY_RULE;
                isList = true;
            }
            else if (HtmlStringHelper.IsInUlElement(instruction.DomElementXpath) && instruction.ActionType == PlayableScriptWebActionType.CLICK
             && !string.IsNullOrEmpty(instruction.SelectedValue) && string.IsNullOrEmpty(instruction.SendKeys))
            {
                typeList = TypeList.LIST;
                isList = true;
            }
            else if (!string.IsNullOrEmpty(instruction.DomElementType) && !string.IsNullOrEmpty(instruction.DomElementTagName) && instruction.DomElementType.ToLowerInvariant() == "radio"
              && instruction.DomElementTagName.ToLowerInvariant() == "input" && instructionAttrs.Find(a => a.Name.ToLower() == "value") != null)
            {
                typeList = TypeList.RADIO;
                isList = true;
            }

            return isList;
        }

        /// <summary>
        /// The tag name is compared without regard to case. For any other tag the list is empty,
        /// which skips attribute checks.
        /// </summary>
        private List<string> GetRelevantAttrForTagName(string elementType)
        {
            var attrList = new List<string>();
            elementType = elementType.ToLower();
            if (elementType == "a")
            {
                attrList.Add("href");
            }
            else if (elementType == "img" || elementType == "input")
            {
                attrList.Add("title");
            }

            return attrList;
        }

        private List<HtmlAttribute> GetInstructionAttributes(string elementHtml)
        {
            var htmlDocument = new HtmlDocument();
            // Newlines are removed before parsing, and the attributes come from the document's
            // first child node.
            htmlDocument.LoadHtml(StringUtils.RemoveNewLines(elementHtml));

            HtmlNode htmlNode = htmlDocument.DocumentNode;
            return htmlNode.FirstChild.Attributes.ToList();
        }

        private string GetAttributesForXpath(PlayableScriptWebInstruction instruction)
        {
            var attrList = GetRelevantAttrForTagName(instruction.DomElementTagName);
            foreach (var attr in attrList)
            {
                var resAttr = instructionAttrs.Where(a => a.Name == attr).Select(a => ("@" + a.Name) + "=\"" + a.Value + "\"").ToList();
                return string.Join(" and ", resAttr);
            }
            return null;
        }

        /// <summary>
        /// Drops each class containing "hover" in any case. Example: "btn btn-Hover active" becomes
        /// "btn active".
        /// </summary>
        private static string GetNonHoverClass(HtmlAttribute classAttr)
        {
            var notHoverClass = "";
            foreach (var value in classAttr.Value.Split(' '))
            {
                if (!value.ToLower().Contains("hover"))
                {
                    notHoverClass += " " + value;
                }
            }

            notHoverClass = notHoverClass.Trim();
            return notHoverClass;
        }

        private string ElementToString(IWebElement element)
        {
            if (element != null)
            {
                return string.Format("Text: {0}, TagName: {1}, Location: {2}, ", element.Text, element.TagName, element.Location);
            }
            return string.Empty;
        }

        private void FixInstruction(PlayableScriptWebInstruction instruction)
        {
            // TryGetValue sets ruleObject to null when no rule exists, so a previous instruction's
            // rule does not carry over.
            rules.TryGetValue(instruction.ruleId, out ruleObject);

            instruction.runByJs = ruleObject != null && ruleObject.RunByJs;

            // Forcing CLICK here also lets an option inside a ul qualify for the LIST case in
            // IsList, which requires a click.
            if (instruction.DomElementXpath != null && instruction.DomElementXpath.Contains("/option"))
            {
                instruction.ActionType = PlayableScriptWebActionType.CLICK;
            }

            if (instruction.DomElementText == "&nbsp;")
            {
                instruction.DomElementText = "";
            }

            if (instructionAttrs != null && instructionAttrs.Find(a => a.Name == "type") != null && instructionAttrs.Find(a => a.Name == "type").Value.ToLower() == "checkbox")
            {
                // A checkbox is replaced by its parent. The last path step is dropped, and the
                // parent's tag is taken from between the last '/' and the '[' after it. Example:
                // ".../div[3]/input" becomes ".../div[3]" with tag "div". A parent step without an
                // index yields its whole name as the tag.
                String xpath = instruction.DomElementXpath.Substring(0, instruction.DomElementXpath.LastIndexOf('/'));
                instruction.DomElementXpath = xpath;
                int startindex = instruction.DomElementXpath.LastIndexOf('/') + 1;
                instruction.DomElementTagName = instruction.DomElementXpath.Substring(startindex).Split('[')[0];
                skipValidateClass = true;
            }
        }

        /// <summary>
        /// Cuts the XPath just before the first "svg" and takes the remaining last step's tag.
        /// Example: "/html/body/button[2]/svg/path" becomes "/html/body/button[2]" with tag
        /// "button".
        /// </summary>
        private void FixXpath(PlayableScriptWebInstruction instruction)
        {
            if (instruction.DomElementXpath != null && instruction.DomElementXpath.Contains("/svg"))
            {
                String xpath = instruction.DomElementXpath.Substring(0, instruction.DomElementXpath.IndexOf("svg") - 1);
                instruction.DomElementXpath = xpath;
                int startindex = instruction.DomElementXpath.LastIndexOf('/') + 1;
                instruction.DomElementTagName = instruction.DomElementXpath.Substring(startindex).Split('[')[0];
                skipValidateClass = true;
            }
        }
        #endregion
    }
}
