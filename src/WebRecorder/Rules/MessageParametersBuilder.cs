/*
 * Builds the named parameters that fill placeholders in a recorded web action's message. Labels
 * come from the HTML around the target element and input comes from the element or from the
 * captured event. GetDisplayArgs walks a rule's label paths and takes each value from one of three
 * sources: the previous action, an XPath-driven method (count, regex or line list), or a pattern
 * resolved by GetPatternLabel. It then adds the input value under RulesConst.INPUT_PARAMETER.
 * FormatEvidenceMessage, GetMissingParameterLabel and ToLongParameterLabel all read the resulting
 * dictionary afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.XPath;
using HtmlAgilityPack;
using NLog;
using TelraVan.WebRecorder.Context;
using TelraVan;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WebRecorder.Common.Context;
using EventListener.Common;
using PlayerLogic.WebPlayer.WebSelectors;
namespace WebRecorder.Rules
{
    /// <summary>
    /// Has no instance fields; the only shared state is the static logger, so calls on one instance
    /// do not affect each other.
    /// </summary>
    public class MessageParametersBuilder : IMessageParametersBuilder
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// We are using this function in the messaging to "extend" the MessageId with the labels extracted from the DOM.
        /// For example we take the label of the selected list.
        /// </summary>
        public Dictionary<string, WebActionMessageParameter> GetDisplayArgs(HtmlAgilityPack.HtmlNode node, RuleObject rule, WebAction prevAction, WebEvent webEvent = null)
        {
            //This section is to override the GetDisplayArgs Logic for Div[contenteditable] key 
            // as this logic is independent for Ledgend based rules and this is a custom made rule where you need the key pressed as the action parameter.
            if (rule.MessageId == "default_keyboard_rule" && webEvent != null && webEvent.RawEvent.DomElementTagName == "DIV" && webEvent.RawEvent.RawEventType == "keyboardclick")
            {
                // For the default keyboard rule on a DIV key event, the rule's labels are skipped
                // entirely and the only parameter produced is the pressed key, stored as the input
                // value.
                return GetDisplayArgsforDivKeyPress(Convert.ToString(webEvent.RawEvent.KeyPressed));
            }
            return GetDisplayArgs(node, rule.Labels, prevAction, webEvent);
        }
        public Dictionary<string, WebActionMessageParameter> GetDisplayArgs(HtmlAgilityPack.HtmlNode node, List<LabelPath> labelsPath, WebAction prevAction, WebEvent webEvent = null)
        {
            Dictionary<string, WebActionMessageParameter> paramList = new Dictionary<string, WebActionMessageParameter>();
            // Labels are added before input, so a label path whose LabelName equals
            // RulesConst.INPUT_PARAMETER makes the Add in AddInput throw, because Dictionary.Add
            // rejects duplicate keys.
            AddLabels(node, labelsPath, prevAction, webEvent, paramList);
            AddInput(node, webEvent, paramList);
            return paramList;
        }

        // Overload to take input as pressedKey arguments and set the action input.
        //The keyPressed is the BLANK/INPUT- parameter and is injected into the action processor so that we can add the value into the message parameter 
        // instead of formatting the message parameter as Blank.
        public Dictionary<string, WebActionMessageParameter> GetDisplayArgsforDivKeyPress(string keyPressed)
        {
            Dictionary<string, WebActionMessageParameter> paramList = new Dictionary<string, WebActionMessageParameter>();

            // The helper is given an empty inner text, so it returns the pressed key unchanged
            // whenever that key is not null; a null key leaves the dictionary empty.
            AddInputForDIVKeyboard(keyPressed, paramList);
            return paramList;
        }


        private void AddLabels(HtmlAgilityPack.HtmlNode node, List<LabelPath> labelsPath, WebAction prevAction, WebEvent webEvent, Dictionary<string, WebActionMessageParameter> paramList)
        {
            if (labelsPath != null)
            {
                // Each label path yields exactly one entry keyed by its LabelName, so two paths
                // sharing a name make Dictionary.Add throw an ArgumentException.
                foreach (LabelPath currLabelPath in labelsPath)
                {
                    // Source precedence is fixed: a previous-action source wins over ParamMethod,
                    // and ParamMethod wins over a plain pattern path in ExtractLabelPath.
                    if (currLabelPath.LabelsFromPreviousAction != null)
                    {
                        GetRuleLabelFromPreviousAction(prevAction, currLabelPath, paramList);
                    }
                    else
                    {
                        if (currLabelPath.ParamMethod != null)
                        {
                            AddXPathParamToParamList(node, currLabelPath, paramList);
                        }
                        else
                        {
                            // The pattern result is cleaned of HTML comments and edge '*', ':' and
                            // non-breaking spaces, so for example "*Name:" is stored as "Name".
                            var currLabel = TrimSpecialCharacters(GetPatternLabel(node, currLabelPath.ExtractLabelPath, currLabelPath.DefaultLabelValue));
                            paramList.Add(currLabelPath.LabelName, new WebActionMessageParameter(currLabelPath.LabelName, currLabel, currLabelPath));
                        }
                    }
                }
            }
        }

        private void AddInput(HtmlAgilityPack.HtmlNode node, WebEvent webEvent, Dictionary<string, WebActionMessageParameter> paramList)
        {
            // The raw event's DomElementText is what GetInputValue returns for password inputs and
            // prefers for textarea and div, so without an event those cases fall back to DOM
            // content.
            string prefix = (webEvent != null ? webEvent.RawEvent.DomElementText : string.Empty);
            string input = GetInputValue(node, prefix);
            // A null result, which occurs for element types GetInputValue does not handle, omits
            // the input parameter instead of adding an empty one.
            if (input != null)
            {
                paramList.Add(RulesConst.INPUT_PARAMETER, new WebActionMessageParameter(RulesConst.INPUT_PARAMETER, input, null));
            }
        }

        //The KeyPressed event on a DIV - does not have DomElementInnerText.
        //This function is similar to AddInput but is custom made to handle the DIV[contenteditable] case.
        private void AddInputForDIVKeyboard(string keyPressed, Dictionary<string, WebActionMessageParameter> paramList)
        {
            string input = GetInputValueForDIVKeyboard(keyPressed, "");

            if (input != null)
            {
                paramList.Add(RulesConst.INPUT_PARAMETER, new WebActionMessageParameter(RulesConst.INPUT_PARAMETER, input, null));
            }
        }

        //To get the input value for DIV keyboard. If there is a valid DomElementInnerText this function will overide the value withn the same.
        private string GetInputValueForDIVKeyboard(string pressedText, string domElementInnerText)
        {
            if (pressedText != null)
            {
                // Non-empty inner text overrides the pressed key; with the empty string passed
                // from AddInputForDIVKeyboard, the key itself is returned.
                return string.IsNullOrEmpty(domElementInnerText) ? pressedText.ToString() : domElementInnerText;
            }
            return null;
        }

        public Dictionary<string, WebActionMessageParameter> BuildParamsForSystemMessage(HtmlAgilityPack.HtmlNode node, SystemMessages systemMessagesConf, SystemMessageType systemMessageType)
        {
            // No previous action is passed, so any label path that draws from a previous action
            // produces a null entry here.
            Dictionary<string, WebActionMessageParameter> paramList = GetDisplayArgs(node, systemMessagesConf.Labels, null);

            // The message type is only added when the display string actually contains its
            // "{name}" placeholder, keeping unused parameters out of the dictionary.
            if (systemMessagesConf.DisplayString.Contains("{" + RulesConst.SYSTEM_MESSAGE_TYPE_PARAMETER + "}"))
            {
                paramList.Add(RulesConst.SYSTEM_MESSAGE_TYPE_PARAMETER, new WebActionMessageParameter(RulesConst.SYSTEM_MESSAGE_TYPE_PARAMETER, systemMessageType.ToString(), null));
            }
            return paramList;
        }
        private void AddXPathParamToParamList(HtmlAgilityPack.HtmlNode node, LabelPath currLabelPath, Dictionary<string, WebActionMessageParameter> paramList)
        {
            XPathNodeIterator xPathParamData = null;
            // The data XPath is evaluated once, relative to node; when it is absent the iterator
            // stays null, which ExecuteCountMethod turns into "0".
            if (currLabelPath.ExtractXPathParamDataXPath != null)
            {
                xPathParamData = ((HtmlNodeNavigator)node.CreateNavigator()).Select(currLabelPath.ExtractXPathParamDataXPath);
            }

            var labelParamMethod = default(LabelParamMethod);
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings; an unknown
                // name is rethrown as ArgumentException with the original kept as inner exception.
                labelParamMethod = (LabelParamMethod)Enum.Parse(typeof(LabelParamMethod), currLabelPath.ParamMethod);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException("Method not exists. please use a legal method", e);
            }

            string labelFromXPath = null;
            switch (labelParamMethod)
            {
                case LabelParamMethod.Count:
                    labelFromXPath = ExecuteCountMethod(node, xPathParamData, currLabelPath.ParamArgument);
                    // The count feeds GetParamForLabel, which either uses it as the label or
                    // substitutes it into ExtractLabelPath, such as a count of 3 selecting the
                    // third matching row.
                    labelFromXPath = GetParamForLabel(node, currLabelPath, paramList, labelFromXPath);
                    break;

                case LabelParamMethod.RegEx:
                    // The regex runs against the text of the single node found by the data XPath
                    // string, not against the iterator built above.
                    labelFromXPath = ExecuteRegExMethod(node, currLabelPath.ExtractXPathParamDataXPath, currLabelPath.ParamArgument);
                    labelFromXPath = GetParamForLabel(node, currLabelPath, paramList, labelFromXPath);
                    break;

                case LabelParamMethod.HtmlNodesAsStringLines:
                    // Unlike Count and RegEx, the joined lines are used directly as the label,
                    // ignoring IsLabelFromParam and ExtractLabelPath.
                    labelFromXPath = ExecuteHtmlNodesAsStringLines(node, xPathParamData);
                    break;

                default:
                    throw new NotImplementedException(string.Format("method: {0} was not implemented", labelParamMethod));
            }

            // A null value stored here is later reported by GetMissingParameterLabel as a missing
            // parameter.
            paramList.Add(currLabelPath.LabelName, new WebActionMessageParameter(currLabelPath.LabelName, labelFromXPath, currLabelPath));
        }

        private static string GetParamForLabel(HtmlAgilityPack.HtmlNode node, LabelPath currLabelPath, Dictionary<string, WebActionMessageParameter> paramList, string labelParamArgument)
        {
            if (currLabelPath.IsLabelFromParam)
            {
                // With IsLabelFromParam set, the raw method result, such as "3" from a count,
                // becomes the label without any DOM lookup.
                return labelParamArgument;
            }

            if (labelParamArgument != null)
            {
                // The braced XPATH_PARAM_PARAMETER placeholder in ExtractLabelPath is replaced by
                // the argument, so a path with that token inside "[...]" and an argument "3"
                // becomes an index "[3]", then resolved as an ordinary pattern label.
                string labelValueFromXPath = currLabelPath.ExtractLabelPath.Replace("{" + RulesConst.XPATH_PARAM_PARAMETER + "}", labelParamArgument);
                return TrimSpecialCharacters(GetPatternLabel(node, labelValueFromXPath, currLabelPath.DefaultLabelValue));
            }

            // A null argument, for example a regex that did not match, yields no label rather than
            // running the path with the placeholder still in it.
            return null;
        }
        private string ExecuteRegExMethod(HtmlAgilityPack.HtmlNode node, string xPathParamDataXPath, string paramArgument)
        {
            // Uses the node's text, falling back to its title and then its placeholder attribute
            // when the text is empty.
            var paramDataText = GetValueSafelyTrimmedWithTitleFallback(((HtmlNodeNavigator)node.CreateNavigator()).SelectSingleNode(xPathParamDataXPath));
            if (paramDataText != null && paramDataText.Trim().Length > 0)
            {
                // Matching ignores case; with text "Row 12 of 40" and pattern "row (\d+)", group 1
                // gives "12", while a pattern without groups returns the whole match.
                Match match = Regex.Match(paramDataText, paramArgument, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    if (match.Groups.Count > 1)
                    {
                        return match.Groups[1].Value;
                    }
                    else
                    {
                        return match.Value;
                    }
                }
            }
            return null;
        }

        private string ExecuteCountMethod(HtmlAgilityPack.HtmlNode node, XPathNodeIterator xPathParamData, string paramArgument)
        {
            if (xPathParamData == null)
            {
                // No configured data XPath counts as zero matches instead of failing.
                return "0";
            }

            return xPathParamData.Count.ToString();
        }

        private string ExecuteHtmlNodesAsStringLines(HtmlAgilityPack.HtmlNode node, XPathNodeIterator xPathParamData)
        {
            StringBuilder htmlNodesTextResult = new StringBuilder();
            // Each matched node becomes one line, HTML-decoded and stripped of newlines.
            // AppendLine also ends the last line, so nodes "A" and "B" give "A", newline, "B",
            // newline. The iterator is enumerated directly, so this method expects the data XPath
            // to be set.
            foreach (XPathNavigator dataNode in xPathParamData)
            {
                string htmlNodesData = SafeTrim(HttpUtility.HtmlDecode(dataNode.Value.Replace("\r", "").Replace("\n", "").Trim()));
                htmlNodesTextResult.AppendLine(htmlNodesData);
            }
            return htmlNodesTextResult.ToString();
        }

        private static void GetRuleLabelFromPreviousAction(WebAction prevAction, LabelPath currLabelPath, Dictionary<string, WebActionMessageParameter> paramList)
        {
            if (prevAction != null)
            {
                // Only the first entry whose RuleId equals the rule used by the previous action is
                // taken, and the method returns right after adding it.
                foreach (var labelFromPreviousAction in currLabelPath.LabelsFromPreviousAction)
                {
                    if (labelFromPreviousAction.RuleId == prevAction.UsedRule)
                    {
                        WebActionMessageParameter res;
                        // If the previous action has no parameter with this name, res stays null
                        // and the value is taken as null.
                        prevAction.MessageParameters.TryGetValue(labelFromPreviousAction.LabelName, out res);
                        paramList.Add(currLabelPath.LabelName, new WebActionMessageParameter(currLabelPath.LabelName, res?.Value, currLabelPath));
                        return;
                    }
                }
            }
            // A null previous action or no matching rule still adds the key, with a null
            // parameter, so GetMissingParameterLabel can report it.
            paramList.Add(currLabelPath.LabelName, null);
        }

        private static string GetPatternLabel(HtmlAgilityPack.HtmlNode node, string xPathStr, string defaultLabelValue)
        {
            logger.Debug("Extracting the label from the DOM");
            string label = null;
            // The path string selects a strategy by keyword: "label-for", then "closest-label",
            // then the text() forms, and otherwise a literal XPath.
            if (xPathStr.ToLower().Contains("label-for"))
            {
                string id;
                // An option has no label of its own, so the id of its parent select is used to
                // find the label.
                if (node.OriginalName.ToUpperInvariant().Equals("OPTION"))
                {
                    id = node.ParentNode.Id;
                }
                else
                {
                    id = node.Id;
                }
                string xPath = "//label[@for=" + XPathLiteral.Of(id) + "]";
                var navigator = (HtmlNodeNavigator)node.CreateNavigator();
                label = GetValueSafelyTrimmedWithTitleFallback(navigator.SelectSingleNode(xPath));
                if (string.IsNullOrEmpty(TrimSpecialCharacters(label)))
                {
                    // Second attempt: drops an "input#" fragment from the id and looks for a label
                    // whose f attribute matches it.
                    id = node.Id.Replace("input#", "");
                    xPath = "//label[@f=" + XPathLiteral.Of(id) + "]";
                    label = GetValueSafelyTrimmedWithTitleFallback(navigator.SelectSingleNode(xPath));
                }
                if (string.IsNullOrEmpty(TrimSpecialCharacters(label)))
                {
                    // Last attempt: follows aria-labelledby to a label element with that id.
                    string ariaLabelledBy = node.GetAttributeValue("aria-labelledby", "");
                    if (ariaLabelledBy != "")
                    {
                        xPath = "//label[@id=" + XPathLiteral.Of(ariaLabelledBy) + "]";
                        navigator = (HtmlNodeNavigator)node.CreateNavigator();
                        label = GetValueSafelyTrimmedWithTitleFallback(navigator.SelectSingleNode(xPath));
                    }
                }
            }
            else if (xPathStr.ToLower().Contains("closest-label"))
            {
                // The first and last characters of the path are cut off before splitting, so
                // "{closest-label:2}" becomes "closest-label:2" and gives 2 hops.
                xPathStr = xPathStr.Substring(1, xPathStr.Length - 2);
                int hops = int.Parse(xPathStr.Split(':')[1]);
                var navigator = (HtmlNodeNavigator)node.CreateNavigator();
                for (int i = 1; i <= hops; i++)
                {
                    // Each hop walks backwards through preceding siblings and then climbs to the
                    // parent. On the final hop the body runs once even with no previous sibling,
                    // so the node reached by climbing is checked itself.
                    bool firstTime = (i == hops);
                    while (navigator.MoveToPrevious() || firstTime)
                    {
                        try
                        {
                            if (firstTime)
                            {
                                firstTime = false;
                            }
                            if (navigator.Name == "form")
                            {
                                // Reaching a form ends the search with an empty string, returned
                                // directly so the default label at the end is not applied.
                                return "";
                            }
                            if (IsValidNodeForLabel(navigator))
                            {
                                label = SafeTrim(HttpUtility.HtmlDecode(navigator.Value.Replace("\r", "").Replace("\n", "").Trim()));
                                string finalLabel = TrimSpecialCharacters(label);
                                if (!string.IsNullOrEmpty(finalLabel))
                                {
                                    // When the candidate contains a nested label, that label's
                                    // text is preferred over the candidate's full text.
                                    var selectNavigator = navigator.SelectSingleNode(".//label/text()");
                                    if (selectNavigator != null)
                                    {
                                        string labelValue = SafeTrim(HttpUtility.HtmlDecode(selectNavigator.Value.Replace("\r", "").Replace("\n", "").Trim()));
                                        labelValue = TrimSpecialCharacters(labelValue);
                                        if (!string.IsNullOrEmpty(labelValue))
                                            finalLabel = labelValue;
                                    }

                                    // Labels are capped at 50 characters; ToLongParameterLabel
                                    // later treats a value of exactly 50 characters as cut.
                                    if (finalLabel.Length <= 50)
                                        return finalLabel;
                                    else
                                        return finalLabel.Substring(0, 50);
                                    
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // An error on one candidate is logged and the walk continues with the
                            // next sibling.
                            logger.ErrorException("Excpetion in loop of finding closest label", e);
                        }
                    }
                    // After the siblings run out, the search moves up one level for the next hop.
                    navigator.MoveToParent();
                }
            }
            else if (xPathStr.ToLower() == "text()" || xPathStr.ToLower() == "/text()" || xPathStr.ToLower() == "//text()" || xPathStr.ToLower() == "./text()")
            {
                // Comment nodes are removed from the node's own tree before reading InnerText,
                // which changes the DOM that the caller passed in.
                Enumerable.ToList(Enumerable.Where(node.Descendants(), n => n.NodeType == HtmlNodeType.Comment)).ForEach(n => n.Remove());
                string nodeInnerText = SafeTrim(HttpUtility.HtmlDecode(node.InnerText.Replace("\r", "").Replace("\n", "").Trim()));

                // Text of 70 or more characters is rejected, leaving label null so the default
                // value, if any, is used.
                if (nodeInnerText.Length < 70)
                {
                    label = nodeInnerText;
                }
            }
            else
            {
                // Any other path is evaluated relative to node and only its first match is used.
                var xPathNode = ((HtmlNodeNavigator)node.CreateNavigator()).SelectSingleNode(xPathStr);
                if (xPathNode != null)
                {
                    label = SafeTrim(HttpUtility.HtmlDecode(xPathNode.Value.Replace("\r", "").Replace("\n", "").Trim()));
                }


            }
            // The default applies only when the cleaned label is null or empty and a non-empty
            // default is configured.
            if (String.IsNullOrEmpty(TrimSpecialCharacters(label)) && !String.IsNullOrEmpty(defaultLabelValue))
            {
                return defaultLabelValue;
            }

            return label;
        }

        private static bool IsValidNodeForLabel(HtmlNodeNavigator navigator)
        {
            // Rejects nodes that follow an option, that are input, script or select elements, or
            // whose first child is a script or select.
            if (navigator.CurrentNode.PreviousSibling != null && new string[] { "option" }.Contains(navigator.CurrentNode.PreviousSibling.Name))
            {
                return false;
            }
            if (new string[] { "input", "script", "select" }.Contains(navigator.Name))
            {
                return false;
            }
            if (navigator.CurrentNode.FirstChild != null && new string[] { "script", "select" }.Contains(navigator.CurrentNode.FirstChild.Name))
                {
                return false;
            }
            return true;
        }

        private string GetInputValue(HtmlAgilityPack.HtmlNode node, string domElementInnerText)
        {
            if (node.Name == "input")
            {
                    // A missing type attribute reads as "na" and falls into the default branch,
                    // which returns the value attribute.
                    switch (node.GetAttributeValue("type", "na").ToLowerInvariant())
                    {
                        case "password":
                            // The value is taken from the captured event text, not from the DOM.
                            return domElementInnerText;
                        case "checkbox":
                            // Returns "Check" when the recorded checked attribute is "false", when
                            // it is absent and the element lacks checked="checked", or when it is
                            // absent and value is "off"; otherwise returns "Uncheck".
                            if ((node.GetAttributeValue(EventListenerConsts.CYVOVEL_CHECKED, "na") != "na" && node.GetAttributeValue(EventListenerConsts.CYVOVEL_CHECKED, "na") == "false") ||//IE/chrome/FF
                                (node.GetAttributeValue(EventListenerConsts.CYVOVEL_CHECKED, "na") == "na" && node.GetAttributeValue("checked", "na") != "checked") || //DOM html
                                (node.GetAttributeValue(EventListenerConsts.CYVOVEL_CHECKED, "na") == "na" && node.GetAttributeValue("value", "na") != "na" && node.GetAttributeValue("value", "na") == "off")) //Edge
                                return "Check";
                            else
                                return "Uncheck";
                        default:                                
                            // The recorded value attribute takes precedence over the DOM value
                            // attribute, with "" when neither exists, so inputs always produce an
                            // input parameter.
                            return HttpUtility.HtmlDecode(node.GetAttributeValue(EventListenerConsts.CYVOVEL_VALUE, node.GetAttributeValue("value", "")));
                    }                
            }
            if (node.Name ==  "textarea")
            {
                // Event text wins for textarea; the DOM inner text is used only when the event
                // gave none.
                if (string.IsNullOrEmpty(domElementInnerText))
                {
                    return node.InnerText;
                    }
                else
                {
                    return domElementInnerText;
                }
            }

            if (node.Name == "body")
            {
                // The "//" prefix searches from the document root, not just under body, and the
                // result is null when nothing matches.
                var htmlNodeList = node.SelectNodes("//span[text()]");
                if (htmlNodeList != null && htmlNodeList.Count > 0)
                {
                    var inputTextBuilder = new StringBuilder();
                    foreach (var htmlNode in htmlNodeList)
                    {
                        inputTextBuilder.Append(htmlNode.InnerText);
                        inputTextBuilder.Append("\n");
                    }
                    // Span texts are joined with "\n" and the trailing separator is removed, so
                    // spans "a" and "b" give "a\nb".
                    if (inputTextBuilder.Length > 1)
                    {
                        inputTextBuilder = inputTextBuilder.Remove(inputTextBuilder.Length - 1, 1);
                        return inputTextBuilder.ToString();
                    }
                }
            }
            if (node.Name == "div")
            {
                // Same rule as textarea: event text is preferred over the div's inner text.
                if (string.IsNullOrEmpty(domElementInnerText))
                    return node.InnerText;
                else
                    return domElementInnerText;
            }
            return null;
        }

        private static string SafeTrim(string value)
        {
            // Null becomes an empty string, so callers can test length without a null check.
            return value != null ? value.Trim() : "";
        }

        private static string GetValueSafelyTrimmedWithTitleFallback(XPathNavigator navigatorNode)
        {
            string resultNodeText = null;
            if (navigatorNode != null)
            {
                resultNodeText = SafeTrim(HttpUtility.HtmlDecode(navigatorNode.Value.Replace("\r", "").Replace("\n", "").Trim()));
                // Falls back first to the title attribute and then to placeholder when the text is
                // empty; the method returns null only for a null node.
                if (string.IsNullOrEmpty(resultNodeText) && navigatorNode.GetAttribute("title", "") != null)
                {
                    resultNodeText = SafeTrim(HttpUtility.HtmlDecode(navigatorNode.GetAttribute("title", "").Replace("\r", "").Replace("\n", "").Trim()));
                }
                if (string.IsNullOrEmpty(resultNodeText) && navigatorNode.GetAttribute("placeholder", "") != null)
                {
                    resultNodeText = SafeTrim(HttpUtility.HtmlDecode(navigatorNode.GetAttribute("placeholder", "").Replace("\r", "").Replace("\n", "").Trim()));
                }
            }
            return resultNodeText;
        }

        public string FormatEvidenceMessage(string evidence, Dictionary<string, WebActionMessageParameter> messageParam)
        {
            string message = evidence;
            if (messageParam == null || messageParam.Count == 0)
            {
                // A null or empty dictionary returns the evidence unchanged.
                return message;
            }

            foreach (var kvp in messageParam)
            {
                // Null parameters or values become empty text, so "Select {list}" with list =
                // "Country" gives "Select Country", while a null list gives "Select ".
                // Placeholders with no matching key stay in the message.
                string value = ((kvp.Value != null) && (kvp.Value.Value != null)) ? kvp.Value.Value : string.Empty;
                message = message.Replace("{" + kvp.Key + "}", value);
            }
            return message;
        }

        public string GetMissingParameterLabel(Dictionary<string, WebActionMessageParameter> messageParameters, RuleObject rule)
        {
            foreach (var messageParam in messageParameters.Keys)
            {
                WebActionMessageParameter args;
                messageParameters.TryGetValue(messageParam, out args);
                // A parameter is missing when its entry is null, when its value equals the blank
                // marker, or when its value is empty and it is neither the input parameter nor a
                // label allowed to be empty. The first such key is returned.
                if (args == null || (string.IsNullOrEmpty(args.Value) 
                    && messageParam != RulesConst.INPUT_PARAMETER 
                    && !AllowEmptyLabel(rule.Labels, messageParam))
                    || args.Value == RulesConst.BLANK_PARAMETER)
                {
                    return messageParam;
                }
            }

            return null;
        }

        public string ToLongParameterLabel(Dictionary<string, WebActionMessageParameter> messageParameters)
        {
            foreach (var messageParam in messageParameters.Keys)
            {
                WebActionMessageParameter args;
                messageParameters.TryGetValue(messageParam, out args);
                // A length of exactly 50 matches the closest-label cap, marking the value as
                // possibly cut.
                if (args != null && !string.IsNullOrEmpty(args.Value) && args.Value.Length == 50)
                {
                    // Prefixes "~" and appends "..." to the parameter's string form, then re-adds
                    // the entry. The method returns at once so that enumeration does not continue
                    // over the changed dictionary.
                    args.Value = "~" + args?.ToString() + "...";
                    messageParameters.Remove(messageParam);
                    messageParameters.Add(messageParam, args);
                    return messageParam;
                }
            }

            return null;
        }

        private bool AllowEmptyLabel(List<LabelPath> labels, string key)
        {
            foreach (var label in labels)
            {
                // Only the exact lowercase string "true" enables empty labels; the first label
                // with a matching name decides.
                if (label.LabelName == key && label.AllowEmptyLabel != null && label.AllowEmptyLabel == "true")
                {
                    return true;
                }
            }
            return false;
        }


        private static string TrimSpecialCharacters(string label)
        {
            char[] charArray = new char[] { '*', ':', '\u00A0' };
            if (label != null)
            {
                // HTML comments are removed, and then '*', ':' and non-breaking spaces are trimmed
                // from both ends, so "<!--x-->Email:*" becomes "Email".
                label = Regex.Replace(label, @"<!--.*?-->", string.Empty, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
                label = label != null ? label.Trim(charArray) : label;
            }

            return label;
        }
    }
}
