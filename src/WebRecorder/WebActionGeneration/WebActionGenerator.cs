/*
 * Turns recorded browser events into WebAction records and passes each one to the step generator.
 * Process sends fallback and dummy events straight through and sends ordinary events to Generate.
 * Generate may put a navigation action and a system message action ahead of the event's own
 * actions; each is built from a copy of the raw event stamped one tick earlier. GenerateWebAction
 * then picks Enter/Return handling, keystrokes outside the page, or rule discovery against the
 * parsed DOM, and stamps application-change, previous-action and rules-file data on the results.
 * The instance keeps state across calls: the previous action and node, queued keystrokes, an open
 * control waiting for its closing action, a held lookup click, the current field group, and the
 * last system message per browser window. All of this steers how later events become actions, so
 * the results depend on the order in which events are processed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using EventListener.Common;
using HtmlAgilityPack;
using NLog;
using WeltaRa.Text;
using WebRecorder.Rules;
using TelraVan;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;
using WebRecorder.Common.Context;
using WebRecorder.Utils;
using WebRecorder.WebStepGeneration;
using Screenshot = Cyvovel.Model.Screenshot;
using CommandTypes = TelraVan.Player.Commands.CommandTypes;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace WebRecorder.WebActionGeneration
{
    public class WebActionGenerator : IWebActionGenerator
    {
        /// <summary>
        /// Format for the log line written when a navigation or system message event arrives before
        /// any action exists. The arguments are the win-event GUID constant, the event's identifier
        /// and a label naming the kind of event.
        /// </summary>
        private const string WebEventWithNoPreviousAction = "{0} {1}: {2} with no previous action occured";

        /// <summary>
        /// Handle of the browser window behind the last action checked for an application change.
        /// "0" (IntPtr.Zero as text) means no window is known yet, so the first real handle never
        /// counts as a change.
        /// </summary>
        private string lastBrowserHwnd = IntPtr.Zero.ToString();
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private RuleDiscoveryHandler ruleDiscoveryHandler;
        private WebActionTableDetailsGenerator webActionTableDetailsGenerator;

        /// <summary>
        /// Event behind the last batch of the event's own actions. Generate sets it only when that
        /// batch is non-empty, and GeneratedNavigationEvent compares each new event against it.
        /// </summary>
        private WebEvent prevEvent;
        /// <summary>
        /// Last action of the last user-driven batch (see UpdatePrevData). Together with
        /// prevWebFallbackAction it decides whether navigation and system message events may
        /// produce actions. It is also handed to rule discovery and to the table details generator.
        /// </summary>
        private WebAction prevAction;
        private WebAction prevWebFallbackAction;
        /// <summary>
        /// Last system message action seen in Generate. It keeps the same message id from being
        /// added twice in a row at window close or stop, and it is reset to null whenever an event
        /// yields no message.
        /// </summary>
        private WebAction prevActionSystemMsg;

        public WebEvent PrevEvent { get { return prevEvent; } }

        /// <summary>
        /// Keystroke actions created without a rule since the last Chrome click or Enter.
        /// HandleKeyboardPressingInAddressBar marks them as address-bar typing when the page URL
        /// differs from the address bar, then empties the list.
        /// </summary>
        private List<WebAction> pressWithoutRule = new List<WebAction>();
        /// <summary>
        /// DOM node matched for the last user action. When it is set, GenerateNavigationWebAction
        /// asks WebNavigationHelper whether this node could have caused the navigation.
        /// </summary>
        private HtmlNode prevActionNode;

        private ScreenshotsManager screenshotsManager;
        private WebStepGenerator webStepGenerator;
        private IApplicationMatcher applicationMatcher;
        private WebEntityQueue<WebAction> actionQueue;
        private MessageParametersBuilder messageParametersBuilder;
        private SystemMessagesUtils systemMessagesUtils;
        private FieldsGroupingUtils fieldsGroupingUtils;
        private RecorderElementTagComparisonXpathBuilder recorderElementTagComparisonXpathBuilder;

        /// <summary>
        /// Control opened by a rule with OpenControlOfType and not yet closed. While it is set,
        /// each discovered rule is checked against it, and it is cleared once the closing action is
        /// built and passes validation.
        /// </summary>
        private OpenedControlDetails openedControlDetails;

        /// <summary>
        /// lastGroupFieldIdInUse is the formatted text of the field group whose group action was
        /// last emitted, and it is passed to the step generator with every action. currGroupFieldId
        /// is the text of the group seen most recently. Both start empty, so they compare equal
        /// until a group is found.
        /// </summary>
        private string lastGroupFieldIdInUse = string.Empty;
        private string currGroupFieldId = string.Empty;

        /// <summary>
        /// Keyed by the raw event's DomBrowserHwnd. It holds the last system message emitted for
        /// each browser window, so IsNewSystemMessage can drop repeats per window.
        /// </summary>
        private Dictionary<string, WebAction> lastSystemMessageActionPerConfiguration = new Dictionary<string, WebAction>();

        /// <summary>
        /// Action of a lookup-open rule, held back until a lookup-select-value rule supplies its
        /// sendKeys. While it is held, ignored actions are not added to the list.
        /// </summary>
        private WebAction lookupClickWebAction = null;

        public WebActionGenerator(ScreenshotsManager screenshotsManager,
            WebStepGenerator webStepGenerator,
            IApplicationMatcher applicationMatcher,
            RuleDiscoveryHandler ruleDiscoveryHandler,
            MessageParametersBuilder messageParametersBuilder,
            SystemMessagesUtils systemMessagesUtils,
            FieldsGroupingUtils fieldsGroupingUtils,
            WebActionTableDetailsGenerator webActionTableDetailsGenerator,
            RecorderElementTagComparisonXpathBuilder recorderElementTagComparisonXpathBuilder)
        {
            this.screenshotsManager = screenshotsManager;
            this.ruleDiscoveryHandler = ruleDiscoveryHandler;
            this.webStepGenerator = webStepGenerator;
            this.applicationMatcher = applicationMatcher;
            this.messageParametersBuilder = messageParametersBuilder;
            this.systemMessagesUtils = systemMessagesUtils;
            this.fieldsGroupingUtils = fieldsGroupingUtils;
            this.webActionTableDetailsGenerator = webActionTableDetailsGenerator;
            this.recorderElementTagComparisonXpathBuilder = recorderElementTagComparisonXpathBuilder;
        }

        /// <summary>
        /// Routes the event. Web fallback events and events with a non-default DummyReason become
        /// single actions; all other events go through Generate. Each resulting action is sent to
        /// the step generator in list order, together with the field group text as it stands after
        /// the whole event was processed. Exceptions are logged with the event and are not
        /// rethrown.
        /// </summary>
        public void Process(WebEvent webEvent)
        {
            logger.Info("***Simple Mouse Flow: start to web event into a web action");
            try
            {
                List<WebAction> webActions = new List<WebAction>();
                if (webEvent.RawEvent.IsWebFallback)
                {
                    webActions.Add(CreateWebFallbackAction(webEvent, webEvent.DummyReason));

                }
                else if (webEvent.DummyReason != default(DummyReason))
                {
                    webActions.Add(CreateDummyAction(webEvent, webEvent.DummyReason));
                }
                else
                {
                    webActions.AddRange(this.Generate(webEvent));
                }

                foreach (var webAction in webActions)
                {
                    this.webStepGenerator.Process(webAction, this.lastGroupFieldIdInUse);
                }
            }
            catch (Exception e)
            {
                string logString = "Failure during WebAction Generation";
                if (webEvent != null) logString += " from webEvent: " + webEvent;
                logger.ErrorException(logString, e);
                CreateDummyAction(webEvent, DummyReason.FailureOccured);
            }
        }

        /// <summary>
        /// Builds a placeholder action for an event that cannot become a normal one. It returns
        /// null unless the raw event has a screenshot with a non-empty id; in that case the
        /// evidence points the reader to that screenshot.
        /// </summary>
        private WebAction CreateDummyAction(WebEvent webEvent, DummyReason dummyReason)
        {
            var result = new WebAction
            {
                WebEvent = webEvent,
                DummyReason = dummyReason,
                SkipMeInStepBreakingLogics = false
            };

            if (result.WebEvent.RawEvent.Screenshot != null && !string.IsNullOrEmpty(result.WebEvent.RawEvent.Screenshot.ScreenshotId))
            {
                result.Evidence = "See Screenshot";
            }
            else
            {
                logger.Info("Failed to send dummy action to server, because we have no screenshot. webEvent: " + webEvent);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Fallback actions carry no rule data. The application name is "Chrome NA" when the
        /// browser type-and-version string contains the Chrome enum name, and "IE NA" otherwise;
        /// scrollbar clicks are marked ignored. Storing the action in prevWebFallbackAction lets
        /// later navigation and system message events pass the previous-action check in
        /// GenerateWebAction.
        /// </summary>
        private WebAction CreateWebFallbackAction(WebEvent webEvent, DummyReason dummyReason)
        {
            var result = new WebAction
            {
                WebEvent = webEvent,
                DummyReason = dummyReason,
                SkipMeInStepBreakingLogics = false,
                IsWebFallback = true,
                Evidence = "Click on element",
                ApplicationName = webEvent.RawEvent.BrowserTypeAndVersion.Contains(WebRecorderBrowserType.Chrome.ToString()) ? "Chrome NA" : "IE NA",
                IgnoreRule = webEvent.RawEvent.IsBrowserScrollBarClick
            };

            prevWebFallbackAction = result;
            return result;
        }

        /// <summary>
        /// Builds up to three groups of actions in this order: a synthetic navigation action, a
        /// system message action, then the actions for the event itself. The derived events are
        /// stamped one tick earlier so they replay before the event's own action.
        /// </summary>
        private List<WebAction> Generate(WebEvent webEvent)
        {
            logger.Info("***Simple Mouse Flow: starting to generate web action");
            List<WebAction> actionsCreated = new List<WebAction>();

            // The matched application decides the rules file used by discovery, by section names
            // and by the Application field. An application flagged as ignored in the context's
            // match criteria yields an empty list.
            webEvent.AppDetails = applicationMatcher.MatchApplication(webEvent);

            if (webEvent.AppDetails.RulesFileName != null &&
                WebRecorderContext.CurrentContext.ApplicationMatchCriteriaList.First(x => x.RulesFileName == webEvent.AppDetails.RulesFileName).IsIgnoreApplication)
            {
                return actionsCreated;
            }

            var navigationEvent = GeneratedNavigationEvent(webEvent);
            if (navigationEvent != null)
            {
                var actions = GenerateWebAction(navigationEvent);
                if (actions != null)
                {
                    actionsCreated.AddRange(actions);
                }
            }

            var systemMessageEvent = GeneratedSystemMessageEvent(webEvent);
            if (systemMessageEvent != null)
            {
                var actions = GenerateWebAction(systemMessageEvent);

                if (actions != null)
                {
                    foreach (var action in actions)
                    {
                        // Example: on a LAST_WINDOW_EVENT whose message id differs from
                        // prevActionSystemMsg, the list gets a 2-second sleep and then the
                        // message. On any other raw event type the message is not added here, yet
                        // prevActionSystemMsg is still updated to it.
                        var currentRawEventType = webEvent.RawEvent.RawEventType;

                        // If the message should be added at the time of navigation we add the delay here.
                        // A delay of two seconds is added between the navigation and a new message;
                        // a message equal to the previous one is not added again.
                        if (currentRawEventType == EventListenerConsts.LAST_WINDOW_EVENT || currentRawEventType == EventListenerConsts.STOP_EVENT)
                        {
                            if (prevActionSystemMsg == null || prevActionSystemMsg.MessageId != action.MessageId)
                            {
                                var delayAction = CreateSleepAction(2, webEvent);
                                if (delayAction != null)
                                {
                                    actionsCreated.Add(delayAction);
                                }

                                actionsCreated.Add(action);
                            }
                        }

                        prevActionSystemMsg = action;
                    }

                }
                else
                {
                    prevActionSystemMsg = null;
                }
            }
            else
            {
                prevActionSystemMsg = null;
            }

            // The event's own actions come last, after any navigation or message action built
            // above.
            var webActions = GenerateWebAction(webEvent);
            if (webActions != null)
            {
                foreach (var webAction in webActions)
                {
                    // Only the event's own actions get a cropped screenshot. prevEvent advances
                    // only here, so an event that produces no actions leaves navigation detection
                    // comparing against the older event.
                    SetActionImage(webAction);
                    logger.Info("***Simple Mouse Flow: added a web action (instruction)");
                    actionsCreated.Add(webAction);
                    prevEvent = webEvent;
                    if (webEvent.RawEvent.IsMouseScrollEvent)
                    {
                        webAction.MouseScrollEvent = true;
                    }
                }
            }

            removeSystemMessageIfAllOtherIgnored(actionsCreated);

            return actionsCreated;
        }

        /// <summary>
        /// When every action is either ignored or a system message, the system messages are dropped
        /// and only the ignored actions remain. Example: [message, ignored click] becomes [ignored
        /// click], while [message, normal click] is left as is. An empty list stays empty.
        /// </summary>
        private void removeSystemMessageIfAllOtherIgnored(List<WebAction> actionsCreated)
        {
            List<WebAction> nonSystemMessageActions = new List<WebAction>();
            var IsOnlySystemMessage = true;
            foreach (var webAction in actionsCreated)
            {
                if (!webAction.IgnoreRule && !webAction.IsSystemMessageAction)
                {
                    IsOnlySystemMessage = false;
                    break;
                }
            }

            if(!IsOnlySystemMessage)
            {
                return;
            }

            foreach (var webAction in actionsCreated)
            {
                if (!webAction.IsSystemMessageAction)
                {
                    nonSystemMessageActions.Add(webAction);
                }
            }

            actionsCreated.Clear();
            actionsCreated.AddRange(nonSystemMessageActions);
        }

        /// <summary>
        /// A navigation event is made when the event has a URL and either there is no previous
        /// event or WebNavigationHelper reports a change since prevEvent. So the first event with a
        /// URL always yields a navigation.
        /// </summary>
        private WebEvent GeneratedNavigationEvent(WebEvent webEvent)
        {
            if (webEvent.RawEvent.Url == null || (prevEvent != null && !WebNavigationHelper.ShouldNavigate(webEvent, prevEvent)))
            {
                return null;
            }

            var rawEvent = CloneRawEvent(webEvent.RawEvent);
            var navigationWebEvent = new WebEvent();
            navigationWebEvent.RawEvent = rawEvent;
            navigationWebEvent.AppDetails = webEvent.AppDetails;
            navigationWebEvent.EventType = WebEventType.NavigationEnd;
            logger.Info("Generating new navigation (Go to) event. URL: " + webEvent.RawEvent.Url + " WinEvent Identifier: " + webEvent.RawEvent.WinEventIdentifier + " Browser type: " + webEvent.RawEvent.BrowserType);

            return navigationWebEvent;
        }

        /// <summary>
        /// Detection is delegated to SystemMessagesUtils. A hit yields a SystemMessage event over a
        /// copy of the same raw data.
        /// </summary>
        private WebEvent GeneratedSystemMessageEvent(WebEvent webEvent)
        {
            if (!systemMessagesUtils.IsEventContainsSystemMessage(webEvent))
            {
                return null;
            }

            var rawEvent = CloneRawEvent(webEvent.RawEvent);
            var systemMessageWebEvent = new WebEvent
            {
                RawEvent = rawEvent,
                AppDetails = webEvent.AppDetails,
                EventType = WebEventType.SystemMessage
            };

            return systemMessageWebEvent;
        }

        /// <summary>
        /// Copies only the listed fields into a new WebRawEvent; every other field keeps its
        /// default. The screenshot is a new object carrying only Path and ScreenshotId.
        /// </summary>
        private WebRawEvent CloneRawEvent(WebRawEvent rawEvent)
        {
            WebRawEvent newRawEvent = new WebRawEvent
            {
                EventDateTime =
                    rawEvent.EventDateTime.AddTicks(-1), // To make the message action replay before the navigation command
                RawEventType = rawEvent.RawEventType,
                FrameList = rawEvent.FrameList,
                HtmlDom = rawEvent.HtmlDom,
                DomBrowserHwnd = rawEvent.DomBrowserHwnd,
                BrowserType = rawEvent.BrowserType,
                BrowserTypeAndVersion = rawEvent.BrowserTypeAndVersion,
                ZoomRatio = rawEvent.ZoomRatio,
                TabTitle = rawEvent.TabTitle,
                Url = rawEvent.Url,
                DomElementTagName = rawEvent.DomElementTagName,
            };

            if (rawEvent.Screenshot != null)
            {
                Screenshot screenshot = new Screenshot
                {
                    Path = rawEvent.Screenshot.Path,
                    ScreenshotId = rawEvent.Screenshot.ScreenshotId
                };

                newRawEvent.Screenshot = screenshot;
            }

            return newRawEvent;
        }

        /// <summary>
        /// Crops the element's area out of the saved screenshot into ActionImage. It is skipped
        /// when there is no screenshot path or when the raw event is a LAST_WINDOW_EVENT. The file
        /// is opened with FileMode.Open, so a missing file throws, and Process's handler catches
        /// it.
        /// </summary>
        private void SetActionImage(WebAction webAction)
        {
            if (webAction.ScreenshotPath != null && webAction.RawEvent.RawEventType != EventListenerConsts.LAST_WINDOW_EVENT)
            {
                using (var fileStream = File.Open(webAction.ScreenshotPath, FileMode.Open))
                {
                    var screenshot = new Bitmap(fileStream);
                    webAction.ActionImage = screenshotsManager.GetScreenshotSection(screenshot, webAction.RawEvent.GetFixedElementSectionRelativeToScreenshot(screenshot));
                }
            }
        }

        /// <summary>
        /// Builds the actions for one event by its type. Navigation start/stop and system message
        /// events return null until a previous action or fallback action exists, because those
        /// actions take their application name from it. After the chosen branch fills the list,
        /// null entries are removed, then application-change flags, previous-action state and the
        /// rules file name are applied, in that order.
        /// </summary>
        public List<WebAction> GenerateWebAction(WebEvent webEvent)
        {
            List<WebAction> webActions = new List<WebAction>();
            HtmlNode currentNode = null;

            if ((webEvent.EventType == WebEventType.NavigationStart || webEvent.EventType == WebEventType.NavigationStop))
            {
                if (prevAction == null  &&  prevWebFallbackAction == null)
                {
                    logger.Info(string.Format(WebEventWithNoPreviousAction, WebRecorderConsts.WIN_EVENT_GUID, webEvent.RawEvent.WinEventIdentifier, "LAST_WINDOW_EVENT"));
                    return null;
                }
            }

            if (webEvent.EventType == WebEventType.SystemMessage)
            {
                if (prevAction == null && prevWebFallbackAction == null)
                {
                    logger.Info(string.Format(WebEventWithNoPreviousAction, WebRecorderConsts.WIN_EVENT_GUID, webEvent.RawEvent.WinEventIdentifier, "System Message"));
                    return null;
                }
            }

            if (webEvent.EventType == WebEventType.SystemMessage)
            {
                WebAction action = GenerateSystemMessageWebAction(webEvent);
                webActions.Add(action);
            }
            else if (webEvent.EventType == WebEventType.NavigationEnd)
            {
                WebAction action = GenerateNavigationWebAction(webEvent);
                webActions.Add(action);
            }
            else if (webEvent.EventType == WebEventType.NavigationStart ||
                     webEvent.EventType == WebEventType.NavigationStop)
            {
                GenerateExpectedOrStopWebAction(webEvent, webActions);
            }
            else if (IsEnterOrReturn(webEvent))
            {
                GenerateEnterOrReturnWebAction(webEvent, webActions);
            }
            else if (webEvent.RawEvent.IsOperationOutsideHtml)
            {
                // Outside the page only KEYUP events give an action. For any other event
                // HandleActionWithoutRule returns null, and that null is removed below.
                WebAction action = HandleActionWithoutRule(webEvent);
                webActions.Add(action);
            }
            else
            {
                currentNode = TryGenerateWebActionUsingRule(webEvent, webActions);
            }

            webActions.RemoveAll(x => x == null);
            HandleApplicationChangedForCreatedActions(webActions);
            UpdatePrevData(webEvent, webActions, currentNode);
            updateRuleFileName(webEvent, webActions);

            return webActions;
        }

        /// <summary>
        /// Application is set to the rules file name, which is null when no rules file matched.
        /// Every action in the list gets it, sleeps and field group actions included.
        /// </summary>
        private static void updateRuleFileName(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            if (actionsCreated != null)
            {
                foreach (var createdAction in actionsCreated)
                {
                    createdAction.Application = webEvent.AppDetails.RulesFileName;
                }
            }
        }

        /// <summary>
        /// Navigation end and system message events leave the previous-action state alone. For
        /// other events prevAction ends up as the last action in the list; after a rule with
        /// DelaySecondsAfter that is the sleep action, not the rule's own action. An empty list
        /// changes nothing.
        /// </summary>
        private void UpdatePrevData(WebEvent webEvent, List<WebAction> actionsCreated, HtmlNode currentNode)
        {
            if (webEvent.EventType != WebEventType.SystemMessage &&
                webEvent.EventType != WebEventType.NavigationEnd)
            {
                //update prev actions info only in case this is a 
                //real user action.
                foreach (var action in actionsCreated)
                {
                    prevAction = action;
                    prevActionNode = currentNode;
                }
            }
        }

        private void HandleApplicationChangedForCreatedActions(List<WebAction> actionsCreated)
        {
            if (actionsCreated != null)
            {
                foreach (var createdAction in actionsCreated)
                {
                    HandelApplicationChangeIfNeeded(createdAction);
                }
            }
        }

        /// <summary>
        /// Returns the node the rule matched, or null when no rule matched.
        /// </summary>
        private HtmlNode TryGenerateWebActionUsingRule(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            // The DOM is parsed and rule discovery runs. A field group action may be added first,
            // then the rule-based or keystroke action. The current action, plus any closing action
            // of an open control, gets the group suffix on its message id when a group applies.
            WebAction fieldGroupingWebAction = null;
            string rulesFileName = webEvent.AppDetails.RulesFileName;
            HtmlDocument html = new HtmlDocument();
            // Removing "form" from HtmlAgilityPack's static ElementsFlags makes form elements
            // parse as ordinary containers that keep their children. The change is process-wide
            // and applies to every document parsed afterwards.
            HtmlNode.ElementsFlags.Remove("form");
            html.LoadHtml(webEvent.RawEvent.HtmlDom.RemoveNewLines());

            var resultPair = ruleDiscoveryHandler.Discover(webEvent, html, rulesFileName, prevAction);

            // A non-executable rule produces no actions. Because the list stays empty,
            // UpdatePrevData leaves prevAction and prevActionNode unchanged.
            if (resultPair != null && resultPair.Rule.IsExecutable == "false")
            {
                logger.Info("Non exectable rule was matched, skipping action generation. Rule ID=" + resultPair.Rule.RuleId);
                return resultPair.Node;
            }

            // Field grouping is skipped when the previous action was ignored, for example
            // address-bar typing. In that case the group suffix depends only on whether the last
            // and current group texts match.
            if (prevAction == null || (prevAction != null && !prevAction.IgnoreRule))
            {
                fieldGroupingWebAction = GenerateFieldGroupingWebAction(webEvent, actionsCreated, fieldGroupingWebAction, resultPair);
            }

            WebAction currentWebAction = null;
            if (resultPair != null)
            {
                currentWebAction = generateWebActionInCaseRuleDiscover(webEvent, actionsCreated, resultPair, html, currentWebAction);
            }
            else
            {
                currentWebAction = generateWebActionInCaseRuleNotDiscovered(webEvent, actionsCreated, currentWebAction);
            }

            // An IE event on an "object" element whose HTML contains ".xap" marks the action as
            // Silverlight. The tag and HTML it reads may already have been replaced with the
            // matched node's by createWebActionFromRuleDiscoveryResult.
            UpdateSilverlightAction(webEvent, currentWebAction);

            var webActionsList = new List<WebAction>() { currentWebAction };
            foreach (var action in actionsCreated)
            {
                if (action.isOpenControlType)
                {
                    webActionsList.Add(action);
                }
            }

            UpdateMessageId(fieldGroupingWebAction, webActionsList);
            return resultPair?.Node;
        }

        private static void UpdateSilverlightAction(WebEvent webEvent, WebAction currentWebAction)
        {
            if (webEvent.RawEvent.DomElementTagName != null &&
                webEvent.RawEvent.HtmlDomElement != null &&
                webEvent.RawEvent.BrowserType == WebRecorderBrowserType.IE &&
                webEvent.RawEvent.DomElementTagName.ToLower().Equals("object") &&
                webEvent.RawEvent.HtmlDomElement.Contains(".xap"))
            {
                currentWebAction.IsSilverLight = true;
            }
        }

        private WebAction GenerateFieldGroupingWebAction(WebEvent webEvent, List<WebAction> actionsCreated, WebAction fieldGroupingWebAction, RuleDiscoveryResult resultPair)
        {
            WebEvent fieldgroupWebEvent = new WebEvent
            {
                RawEvent = CloneRawEvent(webEvent.RawEvent),
                AppDetails = webEvent.AppDetails,
                EventType = WebEventType.FieldsGrouping
            };
            // The floating-area flag is true when the matched rule sits inside a control type. It
            // keeps the group text from being reset when no group is found.
            fieldGroupingWebAction = GenerateFieldGroupingWebAction(fieldgroupWebEvent, resultPair != null && resultPair.Rule.TypeControl != null && !String.IsNullOrEmpty(resultPair.Rule.TypeControl.InControlOfType));
            if (fieldGroupingWebAction != null)
            {
                actionsCreated.Add(fieldGroupingWebAction);
            }

            return fieldGroupingWebAction;
        }

        private void UpdateMessageId(WebAction fieldGroupingWebAction, List<WebAction> allCreatedWebActions)
        {
            // Example: entering group "Billing" creates a group action, and the current action
            // gets message id "<id>_GROUP_FIELDS_CHILD". The next event in the same group creates
            // no group action, but the last and current group texts still match, so the suffix is
            // added again. A null message id becomes the bare suffix.
            if (fieldGroupingWebAction != null || lastGroupFieldIdInUse == currGroupFieldId)
            {
                foreach (var webAction in allCreatedWebActions)
                {
                    if (webAction.MessageId == null)
                    {
                        webAction.MessageId = "";
                    }
                    webAction.MessageId += "_GROUP_FIELDS_CHILD";
                }
            }
        }

        private WebAction generateWebActionInCaseRuleNotDiscovered(WebEvent webEvent, List<WebAction> actionsCreated, WebAction currentWebAction)
        {
            // For events that are not KEYUP this returns null, and the null is added to the list;
            // GenerateWebAction removes it later.
            currentWebAction = HandleActionWithoutRule(webEvent);

            actionsCreated.Add(currentWebAction);

            return currentWebAction;
        }

        private WebAction generateWebActionInCaseRuleDiscover(WebEvent webEvent, List<WebAction> actionsCreated,
            RuleDiscoveryResult resultPair, HtmlDocument html, WebAction currentWebAction)
        {
            var selectedRule = resultPair.Rule;
            // An opened control is checked before the current rule can open a new one. So a rule
            // that opens a control first gives the old control a chance to emit its closing
            // action, then replaces it.
            if (openedControlDetails != null)
            {
                generateWebActionInCaseRuleDiscoveredWithOpenedController(webEvent, actionsCreated, html, selectedRule);
            }

            if (selectedRule.TypeControl != null && !String.IsNullOrEmpty(selectedRule.TypeControl.OpenControlOfType))
            {
                string rootNodeId = "";

                // LocateElementWithIdXpath is appended to the matched node's XPath to find the
                // element whose id identifies the control. Without it, the matched node's own id
                // is used.
                if (!String.IsNullOrEmpty(resultPair.Rule.TypeControl.LocateElementWithIdXpath))
                {
                    rootNodeId = html.DocumentNode.SelectSingleNode(resultPair.Node.XPath + resultPair.Rule.TypeControl.LocateElementWithIdXpath).Id;
                }
                else
                {
                    rootNodeId = resultPair.Node.Id;
                }

                openedControlDetails = new OpenedControlDetails(selectedRule, rootNodeId, resultPair.RuleFileName, webEvent);

                // The matched node's XPath is kept so the closing step can narrow the opener rule
                // to this exact element.
                openedControlDetails.xpath = resultPair.Node.XPath;
            }


            // The before-delay sleep lands after any field group action and open-control closing
            // action already in the list, but before the rule's own action.
            if (selectedRule.DelaySecondsBefore > 0)
            {
                var delayAction = CreateSleepAction(selectedRule.DelaySecondsBefore, webEvent);
                if (delayAction != null)
                {
                    actionsCreated.Add(delayAction);
                }
            }

            var keyPressed = webEvent.RawEvent.KeyPressed;
            // A rule with IgnoreRule "true", or a Tab key press, yields an ignored action. Ignored
            // actions are still added unless a lookup click is being held.
            bool isIgnoredRule = (selectedRule.IgnoreRule != null && selectedRule.IgnoreRule == "true") ||
                                 (keyPressed != null && keyPressed.Equals(Keys.Tab.ToString()));

            bool labelsFromPreviousAction = LabelsTakenFromPrevAction(selectedRule.Labels);
            currentWebAction = createWebActionFromRuleDiscoveryResult(resultPair, webEvent, isIgnoredRule,
                                                                            labelsFromPreviousAction, html);
            // Example: a click on a lookup field (IsLookupOpen) is held and not added, and a later
            // ignored action is dropped. When a rule with IsLookupSelectValue matches, the held
            // click receives that action's input label as sendKeys and is added before the select
            // action, then the hold is cleared.
            if (selectedRule.IsLookupOpen)
            {
                lookupClickWebAction = currentWebAction;
            }

            //if it is a click event we need to check if it is not an add bar operation
            //this is to check if need to add pressed keys
            if (selectedRule.EventType == EventListenerConsts.LEFT_CLICK ||
                selectedRule.EventType == EventListenerConsts.RIGHT_CLICK)
            {
                HandleKeyboardPressingInAddressBar(webEvent, currentWebAction);
            }

            if (selectedRule.IsLookupSelectValue && lookupClickWebAction != null)
            {
                // If the web action has the is lookup select value property the sendkeys property should hold the value of the click on the drop down that will be the last web action we get after we found the lookup action. The sendKeys contains the parameter name of the control
                lookupClickWebAction.sendKeys = currentWebAction.InputLabel;
                actionsCreated.Add(lookupClickWebAction);
                lookupClickWebAction = null;
            }


            if (!selectedRule.IsLookupOpen)
            {
                if (lookupClickWebAction == null || (lookupClickWebAction != null && !isIgnoredRule))
                {
                    actionsCreated.Add(currentWebAction);
                }
            }


            if (selectedRule.DelaySecondsAfter > 0)
            {
                var delayAction = CreateSleepAction(selectedRule.DelaySecondsAfter, webEvent);
                if (delayAction != null)
                {
                    actionsCreated.Add(delayAction);
                }
            }

            return currentWebAction;
        }

        private void generateWebActionInCaseRuleDiscoveredWithOpenedController(WebEvent webEvent, List<WebAction> actionsCreated, HtmlDocument html, RuleObject selectedRule)
        {
            // The closing branch runs when the current rule is not inside the opened control type
            // and an inner action has already matched. The opener rule is then re-evaluated
            // against the current DOM, narrowed to the element recorded when the control opened.
            if (selectedRule.TypeControl == null || selectedRule.TypeControl.InControlOfType != openedControlDetails.Rule.TypeControl.OpenControlOfType)
            {
                if (openedControlDetails.IsLastActionExecuted)
                {
                    //if we found an element we should modify the open control rule xpath match to override the general one to the one that we matched .
                    if (openedControlDetails.xpath != string.Empty)
                    {
                        openedControlDetails.Rule.XpathMatchExpression = openedControlDetails.xpath;
                    }

                    string baseDir = RawDataDebugUtil.CreateRawDataDebugDirectory();
                    RuleDiscoveryResult result = ruleDiscoveryHandler.CheckIfRuleAppliesByXPathMatchAndMessageParametersExistance(openedControlDetails.Rule, openedControlDetails.RuleFileName, html, false, prevAction, webEvent, baseDir);

                    // A null result leaves openedControlDetails in place, so the next event tries
                    // to close the control again.
                    if (result == null)
                    {
                        return;
                    }

                    //create the type action with the needed data for it
                    var createdAction = createWebActionFromRuleDiscoveryResult(result, webEvent, false, false, html);
                    // The inner action's parameters are merged in. Then every placeholder in the
                    // evidence must have a parameter; if any is missing, the action is dropped and
                    // the control stays open.
                    AddAllParametersFromLastControlAction(createdAction);

                    if (!ValidateCreatedActionFromOpenControl(createdAction))
                    {
                        return;
                    }

                    createdAction.isOpenControlType = true;
                    actionsCreated.Add(createdAction);
                    openedControlDetails = null;
                    return;
                }
            }

            // Inside the opened control, a matching rule marks the inner action as done and keeps
            // its parameters for the closing action. A later inner action overwrites them.
            if (selectedRule.TypeControl != null && selectedRule.TypeControl.InControlOfType == openedControlDetails.Rule.TypeControl.OpenControlOfType)
            {
                string baseDir = RawDataDebugUtil.CreateRawDataDebugDirectory();
                openedControlDetails.Rule.XpathMatchExpression = openedControlDetails.xpath;
                RuleDiscoveryResult result = ruleDiscoveryHandler.CheckIfRuleAppliesByXPathMatchAndMessageParametersExistance(selectedRule, openedControlDetails.RuleFileName, html, false, prevAction, webEvent, baseDir);
                if (result != null)
                {
                    openedControlDetails.IsLastActionExecuted = true;
                    openedControlDetails.LastActionMessageParameters = result.MessageParameters;
                }
            }
        }

        /// <summary>
        /// Collects each {name} placeholder in the evidence with a lazy regex and strips the
        /// braces. Example: "Set {date} in {field}" requires keys "date" and "field"; evidence with
        /// no placeholders passes.
        /// </summary>
        private bool ValidateCreatedActionFromOpenControl(WebAction createdAction)
        {
            bool result = true;
            Dictionary<string, WebActionMessageParameter> messageParameters = createdAction.MessageParameters;

            var arr = Regex.Matches(createdAction.Evidence, @"\{.+?\}").Cast<Match>().Select(m => m.Value).ToArray();
            foreach (var curr in arr)
            {
                var value = curr;
                if (value.Length > 0)
                {
                    value = value.Substring(1);
                    if (value.Length > 0)
                    {
                        value = value.Substring(0, value.Length - 1);
                    }
                }

                if (!messageParameters.ContainsKey(value))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        private void GeneartwOperationOutSideHtmlWebAction(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            WebAction action = HandleActionWithoutRule(webEvent);
            actionsCreated.Add(action);
        }

        /// <summary>
        /// Enter/Return becomes a "Press {input}" action whose input parameter is the key name. On
        /// Chrome it may be marked as an address-bar Enter, which also marks the queued keystrokes.
        /// </summary>
        private void GenerateEnterOrReturnWebAction(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            Dictionary<string, WebActionMessageParameter> MessageParameters = new Dictionary<string, WebActionMessageParameter>
                    {
                        {RulesConst.INPUT_PARAMETER,  new WebActionMessageParameter(RulesConst.INPUT_PARAMETER, webEvent.RawEvent.KeyPressed, null) }
                    };
            WebAction action = new WebAction
            {
                Evidence = "Press {" + RulesConst.INPUT_PARAMETER + "}",
                WebEvent = webEvent,
                UsedRule = "",
                MessageId = "",
                MessageParameters = MessageParameters,
                NavigationFlag = false,
                ApplicationName = webEvent.AppDetails.AppDisplayName,
                SkipMeInStepBreakingLogics = false,
                DomElementTagComparisonXpath = ExtractTagComparisonXpath(webEvent),
            };

            HandleKeyboardPressingInAddressBar(webEvent, action);

            actionsCreated.Add(action);
        }

        /// <summary>
        /// Expected-screenshot action for navigation start or stop. Its application name comes from
        /// prevAction, or else from the fallback action, and GenerateWebAction guarantees that one
        /// of them exists. It is ignored when the previous action was address-bar typing or an
        /// address-bar Enter; for a stop event, the event's own IsStopEventNeedToBeIgnored
        /// overrides that.
        /// </summary>
        private void GenerateExpectedOrStopWebAction(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            WebAction action = new WebAction
            {
                Evidence = "Expected Screenshot",
                WebEvent = webEvent,
                NavigationFlag = true,
                ApplicationName = (prevAction != null) ? prevAction.WebEvent.AppDetails.AppDisplayName : prevWebFallbackAction.ApplicationName,
                SkipMeInStepBreakingLogics = false,
                IgnoreRule = prevAction != null && (prevAction.IsTextAddressBarAction || prevAction.IsReturnAddresBarAction),

            };
            if (webEvent.EventType == WebEventType.NavigationStop)
            {
                action.IgnoreRule = webEvent.IsStopEventNeedToBeIgnored;
            }

            actionsCreated.Add(action);
        }

        private void GenerateNavigationWebAction(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            WebAction navigationWebAction = GenerateNavigationWebAction(webEvent);
            actionsCreated.Add(navigationWebAction);
        }
        private void GenerateMessageWebAction(WebEvent webEvent, List<WebAction> actionsCreated)
        {
            WebAction messageWebAction = GenerateSystemMessageWebAction(webEvent);
            actionsCreated.Add(messageWebAction);
        }

        private WebAction createWebActionFromRuleDiscoveryResult(RuleDiscoveryResult ruleDiscoveryResult,
            WebEvent webEvent,
            bool isIgnoredRule,
            bool labelsFromPreviousAction,
            HtmlDocument html)
        {
            Dictionary<string, WebActionMessageParameter> messageParameters = ruleDiscoveryResult.MessageParameters;
            // The matched node's XPath is always stored on the raw event. For events that are
            // neither on a tag named exactly "INPUT" nor KEYUP, the id, tag name, text and outer
            // HTML are replaced with the matched node's. Later readers such as
            // ExtractTagComparisonXpath then see the matched node.
            webEvent.RawEvent.DomElementXPath = ruleDiscoveryResult.Node.XPath;
            if (!webEvent.RawEvent.DomElementTagName.Equals("INPUT") && !webEvent.RawEvent.RawEventType.Equals(EventListenerConsts.KEYUP_STR))
            {
                webEvent.RawEvent.DomElementId = ruleDiscoveryResult.Node.Id;
                webEvent.RawEvent.DomElementTagName = ruleDiscoveryResult.Node.Name;
                webEvent.RawEvent.DomElementText = ruleDiscoveryResult.Node.InnerText;
                webEvent.RawEvent.HtmlDomElement = ruleDiscoveryResult.Node.OuterHtml;
            }

            string sectionName = GetSectionName(webEvent, html);

            // NavigationFlag defaults to true when the rule leaves it unset.
            // SkipMeInStepBreakingLogics is true when any label reads from the previous action,
            // and the table details are built with the same ignored flag.
            WebAction newWebAction = new WebAction
            {
                Evidence = ruleDiscoveryResult.Rule.DisplayString,
                WebEvent = webEvent,
                UsedRule = ruleDiscoveryResult.Rule.RuleId,
                IgnoreRule = isIgnoredRule,
                DevKey = Convert.ToBoolean(ruleDiscoveryResult.Rule.DevKey),
                StepBreak = Convert.ToBoolean(ruleDiscoveryResult.Rule.StepBreak),
                ActionClose = Convert.ToBoolean(ruleDiscoveryResult.Rule.ActionClose),
                MessageId = ruleDiscoveryResult.Rule.MessageId,
                MessageParameters = messageParameters,
                NavigationFlag = (ruleDiscoveryResult.Rule.NavigationFlag == null ||
                                  ruleDiscoveryResult.Rule.NavigationFlag == "true"),
                ApplicationName = sectionName,
                RuleFileName = ruleDiscoveryResult.RuleFileName,
                SkipMeInStepBreakingLogics = labelsFromPreviousAction,
                InputLabel = GetInputLabel(ruleDiscoveryResult),
                TableDetails = webActionTableDetailsGenerator.Generate(webEvent, html, prevAction, ruleDiscoveryResult.Rule,
                    isIgnoredRule),
                DomElementTagComparisonXpath = ExtractTagComparisonXpath(webEvent),

                // Get the LookupSelectValue type. Only if this is true the sendKeys will be updated with the drop down clicked value.
                LookupSelectValue = ruleDiscoveryResult.Rule.IsLookupSelectValue,
                CaptureElementIntoParameterInfo = GetCaptureElementInfo(webEvent)
            };

            return newWebAction;
        }

        /// <summary>
        /// Example: application name "App", description "Main" and section text "Orders" with
        /// AppendDefaultSectionName give "App - Orders | Main"; without appending, the result is
        /// "App - Orders". When no section rule yields a node, the display name is used.
        /// </summary>
        private string GetSectionName(WebEvent webEvent, HtmlDocument html)
        {
            string applicationName = webEvent.AppDetails.ApplicationName;
            string applicationDescription = webEvent.AppDetails.ApplicationDescription;
            string sectionName = GetSectionNameFromMatchRule(webEvent, html, applicationDescription, applicationName);

            if (string.IsNullOrEmpty(sectionName))
            {
                sectionName = webEvent.AppDetails.AppDisplayName;
            }

            return sectionName;
        }

        /// <summary>
        /// Section rules are tried in order, and the first whose match XPath hits and whose section
        /// XPath finds a node decides. A rule that matches but has no section node does not stop
        /// the search.
        /// </summary>
        private string GetSectionNameFromMatchRule(WebEvent webEvent, HtmlDocument html, string applicationDescription, string applicationName)
        {
            string applicationSection = null;
            if (webEvent.AppDetails.RulesFileName == null)
            {
                return null;
            }

            if (WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName] == null)
            {
                return null;
            }

            var sectionDescriptionRules = WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName]
                .SectionDescriptionRules;
            if (sectionDescriptionRules == null)
            {
                return null;
            }

            foreach (var sectionDescriptionRule in sectionDescriptionRules)
            {
                if (html.DocumentNode.SelectSingleNode(sectionDescriptionRule.XpathMatchExpression) != null)
                {
                    HtmlNode sectionNode = html.DocumentNode.SelectSingleNode(sectionDescriptionRule.SectionTextXpath);
                    if (sectionNode != null)
                    {
                        string sectionFromXpath = BuildDescription(sectionNode.InnerText, applicationDescription,
                            sectionDescriptionRule.AppendDefaultSectionName);
                        applicationSection = applicationName + sectionFromXpath;
                        break;
                    }
                }
            }

            return applicationSection;
        }

        /// <summary>
        /// With empty DOM text only the description is used, giving " - Main". With both empty the
        /// result is "", and the caller then returns just the application name.
        /// </summary>
        private string BuildDescription(string textFromDom, string currectDescription, bool appendDefaultSectionName)
        {
            string result = "";
            if (!String.IsNullOrEmpty(textFromDom))
            {
                result = " - " + textFromDom;
                if (!String.IsNullOrEmpty(currectDescription) & appendDefaultSectionName)
                {
                    result = result + " | " + currectDescription;
                }
            }
            else if (!String.IsNullOrEmpty(currectDescription))
            {
                result = " - " + currectDescription;
            }
            return result;
        }

        /// <summary>
        /// First choice is the first parameter whose label path is an input label, if it has a
        /// value. Next is the first parameter with any label path, again only if it has a value;
        /// otherwise "Input". Only the first candidate of each kind is checked.
        /// </summary>
        private string GetInputLabel(RuleDiscoveryResult ruleDiscoveryResult)
        {
            var inputLabel = ruleDiscoveryResult.MessageParameters.Values.FirstOrDefault(x => x.LabelPath != null && x.LabelPath.IsInputLabel);
            if (inputLabel != null && !string.IsNullOrEmpty(inputLabel.Value))
            {
                return inputLabel.Value;
            }

            var actionLabel = ruleDiscoveryResult.MessageParameters.Values.FirstOrDefault(x => x.LabelPath != null);
            if (actionLabel != null && !string.IsNullOrEmpty(actionLabel.Value))
            {
                return actionLabel.Value;
            }

            return "Input";
        }

        private bool LabelsTakenFromPrevAction(List<LabelPath> labelsPath)
        {
            if (labelsPath != null)
            {
                foreach (var labelPath in labelsPath)
                {
                    if (labelPath.LabelsFromPreviousAction != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When the last user action's node is known and WebNavigationHelper says it did not
        /// trigger the navigation manually, no Go-to action is made. The URL is never null here,
        /// because GeneratedNavigationEvent requires one.
        /// </summary>
        private WebAction GenerateNavigationWebAction(WebEvent navigationWebEvent)
        {
            if (prevActionNode != null &&
                !WebNavigationHelper.IsNavigationTriggeredManuallyByUser(prevActionNode))
            {
                return null;
            }

            string fullUrl = navigationWebEvent.RawEvent.Url;
            // The display URL drops the query, so "a/b?x=1" shows as "a/b", while the full URL is
            // kept as the replay parameter. A '?' at index 0 is not stripped.
            string url = fullUrl.IndexOf('?') > 0 ? fullUrl.Substring(0, fullUrl.IndexOf('?')) : fullUrl;
            Dictionary<string, WebActionMessageParameter> messageParameters = new Dictionary<string, WebActionMessageParameter>
                    {
                        {RulesConst.URL_PARAMETER, new WebActionMessageParameter(RulesConst.URL_PARAMETER, fullUrl, null) }, {RulesConst.URL_FOR_DISPALY_PARAMETER, new WebActionMessageParameter(RulesConst.URL_FOR_DISPALY_PARAMETER, url, null) }
                    };

            WebAction navigationWebAction = new WebAction
            {
                Evidence = string.Format("Go to: \"{0}\"", "{" + RulesConst.URL_FOR_DISPALY_PARAMETER + "}"),
                WebEvent = navigationWebEvent,
                MessageParameters = messageParameters,
                NavigationFlag = false,
                ApplicationName = navigationWebEvent.AppDetails.AppDisplayName,
                IsNavigationAction = true,
                SkipMeInStepBreakingLogics = true
            };

            return navigationWebAction;
        }

        /// <summary>
        /// Finds the field group around the event and formats its labels from the first matched
        /// node; a missing label value aborts with null and leaves the group state as it was. A
        /// group action is emitted only when the formatted text differs from the last one in use,
        /// so several fields in one group yield a single group action.
        /// </summary>
        private WebAction GenerateFieldGroupingWebAction(WebEvent fieldgroupWebEvent, bool inFloatingArea)
        {
            WebAction fieldGroupingWebAction = null;
            var fieldsGroupingAndNodes = fieldsGroupingUtils.GetFieldsGroupingAndNodesForEvent(fieldgroupWebEvent);
            if (fieldsGroupingAndNodes != null)
            {
                FieldsGrouping fieldsGrouping = fieldsGroupingAndNodes.Item1;
                HtmlNodeCollection nodes = fieldsGroupingAndNodes.Item2;

                if (nodes != null && nodes.Count > 0)
                {
                    HtmlNode node = nodes[0];
                    Dictionary<string, WebActionMessageParameter>
                        messageParameters = messageParametersBuilder.GetDisplayArgs(node, fieldsGrouping.Labels, null, null);

                    if (messageParameters.Values.Any(parameter => parameter == null || string.IsNullOrEmpty(parameter.Value)))
                    {
                        logger.Warn("Unknown fieldsGrouping label");
                        return null;
                    }

                    string msg = messageParametersBuilder.FormatEvidenceMessage(fieldsGrouping.DisplayString, messageParameters);
                    currGroupFieldId = msg;
                    if (lastGroupFieldIdInUse != msg)
                    {
                        lastGroupFieldIdInUse = msg;
                        fieldGroupingWebAction = new WebAction
                        {
                            Evidence = fieldsGrouping.DisplayString,
                            WebEvent = fieldgroupWebEvent,
                            NavigationFlag = false,
                            ApplicationName = fieldgroupWebEvent.AppDetails.AppDisplayName,
                            MessageParameters = messageParameters,
                            MessageId = "FIELD_GROUP",
                            UsedRule = fieldsGrouping.FieldGroupId,
                            SkipMeInStepBreakingLogics = true,
                            webActionType = "GroupField"
                        };
                    }

                    return fieldGroupingWebAction;
                }
            }

            // When no group is found outside a floating area, the last text is cleared, so
            // re-entering any group emits its action again.
            if (!inFloatingArea)
            {
                lastGroupFieldIdInUse = string.Empty;
            }

            return fieldGroupingWebAction;
        }

        /// <summary>
        /// Only the first matched node is used. An invisible message, a type configured to be
        /// ignored, or any empty parameter produces no action.
        /// </summary>
        private WebAction GenerateSystemMessageWebAction(WebEvent systemWebEvent)
        {
            var systemMessagesAndNodes = systemMessagesUtils.GetSystemMessageAndNodesForEvent(systemWebEvent);
            SystemMessages systemMessages = systemMessagesAndNodes.Item1;
            HtmlNodeCollection nodes = systemMessagesAndNodes.Item2;

            if (nodes != null && nodes.Count > 0)
            {
                HtmlNode node = nodes[0];
                if (!SystemMessagesUtils.IsNodeVisible(node))
                {
                    // If the system message is not visible there is no point in showing it.
                    return null;
                }

                SystemMessageType messageType = CalculateMessageType(node, systemMessages);
                if (messageType == SystemMessageType.Unknown)
                {
                    logger.Warn("Unknown system message: " + systemMessages.DisplayString);
                }

                var typeConf = systemMessages.GetConfigurationByType(messageType);
                if (typeConf != null && typeConf.IgnoreMessage)
                {
                    // We should not generate steps for this type
                    return null;
                }

                Dictionary<string, WebActionMessageParameter>
                    messageParameters = messageParametersBuilder.BuildParamsForSystemMessage(node, systemMessages, messageType);

                if (messageParameters.Values.Any(parameter => parameter == null || string.IsNullOrEmpty(parameter.Value)))
                {
                    return null;
                }

                WebAction systemMessageAction = new WebAction
                {
                    Evidence = systemMessages.DisplayString,
                    WebEvent = systemWebEvent,
                    NavigationFlag = false,
                    ApplicationName = (prevAction != null) ? prevAction.ApplicationName : prevWebFallbackAction.ApplicationName,
                    MessageParameters = messageParameters,
                    MessageId = systemMessages.MessageId,
                    UsedRule = RulesConst.RULE_ID_FOR_SYSTEM_MESSAGE_ACTION,
                    IsSystemMessageAction = true,
                    SystemMessageType = messageType,
                    SkipMeInStepBreakingLogics = false
                };

                // Repeats are dropped per browser window, and the stored action is replaced only
                // when a new message appears.
                if (IsNewSystemMessage(systemMessageAction))
                {
                    lastSystemMessageActionPerConfiguration[systemMessageAction.RawEvent.DomBrowserHwnd] = systemMessageAction;
                }
                else
                {
                    return null;
                }

                string msgForReportSummary = messageParametersBuilder.FormatEvidenceMessage(systemMessageAction.Evidence,
                    systemMessageAction.MessageParameters);
                logger.Info("GenerateSystemMessageWebAction() - adding " + msgForReportSummary);
                // NavigationError, Information and Error messages are added to the message handler
                // with the flag set; other types are added without it.
                bool addToLocalhost = (messageType == SystemMessageType.NavigationError || messageType == SystemMessageType.Information ||
                    messageType == SystemMessageType.Error);
                PlayerAppContext.GetInstance().WebRecordingMessagesHandler.AddMessage(msgForReportSummary, addToLocalhost);       // log error and info to localhost

                return systemMessageAction;
            }
            return null;
        }

        /// <summary>
        /// Types are tried in list order. The first one wins if its MatchXPath selects something,
        /// its type is not Unknown, and the message node has non-blank text after CR/LF removal,
        /// trimming and HTML decoding. The text check reads the navigator on the message node
        /// itself, because SelectSingleNode returns a separate navigator. A type whose XPath throws
        /// is passed over.
        /// </summary>
        private SystemMessageType CalculateMessageType(HtmlNode node, SystemMessages systemMessagesConf)
        {
            foreach (var typeConf in systemMessagesConf.MessageTypeList)
            {
                HtmlNodeNavigator nav = (HtmlNodeNavigator)node.CreateNavigator();
                try
                {
                    if (nav.SelectSingleNode(typeConf.MatchXPath) != null &&
                        !string.IsNullOrEmpty(HttpUtility.HtmlDecode(nav.Value.Replace("\r", "").Replace("\n", "").Trim())))
                    {
                        SystemMessageType messageType = typeConf.MessageType;
                        if (messageType != SystemMessageType.Unknown)
                        {
                            return messageType;
                        }
                    }
                }
                catch (Exception e)
                {
                }

            }
            return SystemMessageType.Unknown;
        }

        /// <summary>
        /// Compares against the last message stored for the same window. The message is new if none
        /// is stored, if the rule file differs, if the parameter counts differ, or if any pair at
        /// the same enumeration position differs in key or, by the != operator, in value.
        /// </summary>
        private bool IsNewSystemMessage(WebAction systemMessageAction)
        {
            WebAction previousAction;

            lastSystemMessageActionPerConfiguration.TryGetValue(systemMessageAction.RawEvent.DomBrowserHwnd, out previousAction);
            if (previousAction == null)
            {
                return true;
            }

            if (previousAction.RuleFileName != systemMessageAction.RuleFileName)
            {
                return true;
            }

            if (previousAction.MessageParameters.Count != systemMessageAction.MessageParameters.Count)
            {
                return true;
            }

            var oldActionParamsEnumerator = previousAction.MessageParameters.GetEnumerator();
            var currentActionParamsEnumerator = systemMessageAction.MessageParameters.GetEnumerator();

            for (int i = 0; i < previousAction.MessageParameters.Count; ++i)
            {
                oldActionParamsEnumerator.MoveNext();
                currentActionParamsEnumerator.MoveNext();

                if (oldActionParamsEnumerator.Current.Key != currentActionParamsEnumerator.Current.Key ||
                    oldActionParamsEnumerator.Current.Value != currentActionParamsEnumerator.Current.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Example: with lastBrowserHwnd "0", the first action in window "A" is not flagged and
        /// stores "A"; a later action in window "B" is flagged and stores "B". Actions with no
        /// handle or handle "0", and window-close or stop events, neither flag nor update.
        /// </summary>
        private void HandelApplicationChangeIfNeeded(WebAction webAction)
        {
            string currentHwnd = webAction.RawEvent.DomBrowserHwnd;
            if (currentHwnd == null || currentHwnd.Equals(IntPtr.Zero.ToString()))
            {
                return;
            }

            if (webAction.RawEvent.RawEventType.Equals(EventListenerConsts.LAST_WINDOW_EVENT) || webAction.RawEvent.RawEventType == EventListenerConsts.STOP_EVENT)
            {
                return;
            }

            // If a previous hwnd is known and it differs from the current one, the application changed.
            if (!lastBrowserHwnd.Equals(IntPtr.Zero.ToString()))
            {
                if (!lastBrowserHwnd.Equals(currentHwnd))
                {
                    webAction.IsApplicationChanged = true;
                }
            }
            lastBrowserHwnd = currentHwnd;
        }

        /// <summary>
        /// Only KEYUP events without a rule become "Press {input}" actions with the default
        /// keyboard message id. They are queued in pressWithoutRule for the address-bar check, and
        /// every other event returns null.
        /// </summary>
        private WebAction HandleActionWithoutRule(WebEvent webEvent)
        {
            WebAction newWebAction = null;
            if (webEvent.RawEvent.RawEventType == EventListenerConsts.KEYUP_STR)
            {
                Dictionary<string, WebActionMessageParameter> MessageParameters =
                    new Dictionary<string, WebActionMessageParameter>
                    {
                        {RulesConst.INPUT_PARAMETER,  new WebActionMessageParameter(RulesConst.INPUT_PARAMETER, webEvent.RawEvent.KeyPressed, null) }
                    };

                newWebAction = new WebAction
                {
                    WebEvent = webEvent,
                    ApplicationName = webEvent.AppDetails.AppDisplayName,
                    MessageParameters = MessageParameters,
                    Evidence = "Press {" + RulesConst.INPUT_PARAMETER + "}",
                    MessageId = "default_keyboard_rule",
                    NavigationFlag = false,
                    UsedRule = RulesConst.RULE_ID_FOR_ACTION_WITHOUT_RULE,
                    SkipMeInStepBreakingLogics = false,
                    DomElementTagComparisonXpath = ExtractTagComparisonXpath(webEvent),
                    CaptureElementIntoParameterInfo = GetCaptureElementInfo(webEvent),
                };
                pressWithoutRule.Add(newWebAction);
            }
            return newWebAction;
        }

        /// <summary>
        /// On Chrome with queued keystrokes, the address bar URL is read and compared with the page
        /// URL. A difference means the keys went to the address bar, so they and an Enter action
        /// are ignored and flagged. The queue is emptied even when nothing differs or the check
        /// throws, and on other browsers it is left as it is.
        /// </summary>
        private void HandleKeyboardPressingInAddressBar(WebEvent webEvent, WebAction currentWebAction)
        {
            if (webEvent.RawEvent.BrowserType == WebRecorderBrowserType.Chrome && pressWithoutRule.Count > 0)
            {
                string urlFromAddressBar = null;
                try
                {
                    urlFromAddressBar = CurrentWindowManager.Instance.GetUrlFromAddressBar();
                    string url = webEvent.RawEvent.Url;
                    if (urlFromAddressBar != null && url != null && !WebRecorderUtils.StrUtils.CompareUrls(urlFromAddressBar, url))	//url may be null, eg. navigates to about:config
                    {
                        foreach (var actionWithoutRule in pressWithoutRule)
                        {
                            actionWithoutRule.IgnoreRule = true;
                            actionWithoutRule.IsTextAddressBarAction = true;
                        }

                        if (IsEnterOrReturn(webEvent))
                        {
                            currentWebAction.IgnoreRule = true;
                            currentWebAction.IsReturnAddresBarAction = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    string logString = "Failure during WebAction Generation, function HandleKeyboardPressingInAddressBar";
                    if (webEvent != null) logString += " from webEvent: " + webEvent;
                    logger.ErrorException(logString, e);
                }
                pressWithoutRule.Clear();
            }
        }

        private bool IsEnterOrReturn(WebEvent webEvent)
        {
            return webEvent.RawEvent.KeyPressed == (Keys.Enter.ToString()) ||
                webEvent.RawEvent.KeyPressed == (Keys.Return.ToString());
        }

        /// <summary>
        /// The tag comparison XPath is built only when the raw event carries element HTML.
        /// </summary>
        private string ExtractTagComparisonXpath(WebEvent webEvent)
        {
            if (webEvent.RawEvent != null && webEvent.RawEvent.HtmlDomElement != null)
            {
                return recorderElementTagComparisonXpathBuilder.Build(webEvent.RawEvent);
            }

            return null;
        }

        /// <summary>
        /// Rewrites a value from RecordedDateFormat into the AppDateFormat of the rules file's
        /// application info; if either format is missing, the value passes through unchanged.
        /// ParseExact throws FormatException when the value does not fit the recorded format.
        /// </summary>
        private string FormatDate(WebEvent webEvent, string dateParameterValue)
        {
            var stepGenerationConfiguration = WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName];
            var appInfo = stepGenerationConfiguration.ApplicationInformation;
            if (appInfo == null || appInfo.AppDateFormat == null || appInfo.RecordedDateFormat == null)
            {
                return dateParameterValue;
            }

            // We have date format, need to format before send to control type action.
            var dateTime = DateTime.ParseExact(dateParameterValue, appInfo.RecordedDateFormat, CultureInfo.InvariantCulture);
            return dateTime.ToString(appInfo.AppDateFormat);
        }

        /// <summary>
        /// Removes the "input" parameter whenever "date" is present, whatever "input" holds.
        /// </summary>
        private void RemoveEmptyInputIfDateExist(WebAction newWebAction)
        {
            if (newWebAction.MessageParameters.ContainsKey("input") && newWebAction.MessageParameters.ContainsKey("date"))
            {
                newWebAction.MessageParameters.Remove("input");
            }
        }

        /// <summary>
        /// Parameters of the last inner action are merged into the closing action, and keys already
        /// present keep the closing action's value. A "date" parameter is reformatted in place on
        /// the stored parameter object before the merge.
        /// </summary>
        private void AddAllParametersFromLastControlAction(WebAction newWebAction)
        {
            if (openedControlDetails.LastActionMessageParameters == null)
            {
                return;
            }

            foreach (var curr in openedControlDetails.LastActionMessageParameters)
            {
                string newParameterValue = "";
                var currentParameter = curr.Value;

                if (currentParameter.Name == "date")
                {
                    newParameterValue = FormatDate(newWebAction.WebEvent, currentParameter.Value);
                    currentParameter.Value = newParameterValue;
                }

                if (!newWebAction.MessageParameters.ContainsKey(curr.Key))
                {
                    newWebAction.MessageParameters.Add(curr.Key, currentParameter);
                }
            }

            RemoveEmptyInputIfDateExist(newWebAction);
        }

        /// <summary>
        /// Only SpyRawEvent instances carry capture info; any other raw event gives null.
        /// </summary>
        private CaptureElementIntoParameterInfo GetCaptureElementInfo(WebEvent webEvent)
        {
            CaptureElementIntoParameterInfo captureElementIntoParameterInfo = null;
            var rawEvent = webEvent.RawEvent as SpyRawEvent;
            if (rawEvent != null)
            {
                captureElementIntoParameterInfo = rawEvent.CaptureElementIntoParameterInfo;
            }
            return captureElementIntoParameterInfo;
        }

        /// <summary>
        /// Sleep actions carry the seconds as a text parameter and the SLEEP command. Other fields
        /// such as the application name stay unset, and updateRuleFileName later fills Application.
        /// </summary>
        private WebAction CreateSleepAction(int delaySeconds, WebEvent webEvent)
        {
            Dictionary<string, WebActionMessageParameter> MessageParameters =
                    new Dictionary<string, WebActionMessageParameter>
                    {
                        {RulesConst.SLEEP_COMMAND_PARAMETER,  new WebActionMessageParameter(RulesConst.SLEEP_COMMAND_PARAMETER, delaySeconds.ToString(), null) }
                    };

            WebAction newWebAction = new WebAction
            {
                Evidence = "Sleep for {Seconds} seconds",
                WebEvent = webEvent,
                Command = CommandTypes.SLEEP,
                MessageParameters = MessageParameters
            };

            return newWebAction;
        }
    }
}
