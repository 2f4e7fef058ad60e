/*
 * Chooses a fallback rule for a recorded browser event and returns it together with the element it
 * matched and that element's display parameters. The constructor builds six fixed RuleObject
 * instances, each with an XPath that finds elements whose cyvovel-event attribute holds that
 * rule's event name. FindDefaultRule picks one rule from the event type, and for some types from a
 * flag on the raw event. It runs the rule's XPath on the given HtmlDocument and hands the first
 * hit to the MessageParametersBuilder. The rule fields are assigned only in the constructor.
 */
using System;
using HtmlAgilityPack;
using TelraVan.Player.PlayableScript;
using TelraVan.Service;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorder.Common.Context;

namespace TelraVan.Rules
{
    public class DefaultRulesHandler : IDefaultRulesHandler
    {
        /// <summary>
        /// Builds the display arguments for the matched element in FindDefaultRule.
        /// </summary>
        private MessageParametersBuilder messageParametersBuilder;

        /// <summary>
        /// Every RuleDiscoveryResult refers to one of these instances, so the same rule objects are
        /// shared across calls.
        /// </summary>
        private RuleObject defaultKeyboardRule;
        private RuleObject defaultLeftMouseRule;
        private RuleObject defaultRightMouseRule;
        private RuleObject defaultDoubleClickMouseRule;
        private RuleObject defaultLeftMouseScrollBarRule;
        private RuleObject defaultMouseScrollRule;

        public DefaultRulesHandler(MessageParametersBuilder messageParametersBuilder)
        {
            this.messageParametersBuilder = messageParametersBuilder;

            defaultKeyboardRule = new RuleObject()
            {
                Description = "Default keyboard rule",
                XpathMatchExpression = "//*[@cyvovel-event='keyboardclick']",
                DisplayString = "Press {" + RulesConst.INPUT_PARAMETER + "}",
                MessageId = "default_keyboard_rule",
				EventType = "keyboardclick",
				RuleId = "5eca82b1-dbca-4129-b5c9-4926aba5597d"
            };

            defaultLeftMouseRule = new RuleObject()
            {
                Description = "Default mouse rule",
                XpathMatchExpression = "//*[@cyvovel-event='mouse:lbuttondown']",
                DisplayString = "Click on element",
                MessageId = "default_left_mouse_click_rule",
                EventType = "mouse:lbuttondown",
                RuleId = "e694a7b2-062a-47f9-9c26-05e36821d770",
                ActionClose = "true"
            };

            // Has the same XPath and event type as the plain left-click rule. FindDefaultRule
            // chooses between the two only by RawEvent.IsBrowserScrollBarClick.
            defaultLeftMouseScrollBarRule = new RuleObject()
            {
                Description = "Default mouse rule",
                XpathMatchExpression = "//*[@cyvovel-event='mouse:lbuttondown']",
                DisplayString = "Click on element",
                MessageId = "default_left_mouse_scroll_click_rule",
                EventType = "mouse:lbuttondown",
                RuleId = "bc8845b8-8eb6-4c3b-a52c-bd5d58c346f0",
                ActionClose = "true",
                IgnoreRule = "true"
            };

            defaultMouseScrollRule = new RuleObject()
            {
                Description = "Default mouse rule",
                XpathMatchExpression = "//*[@cyvovel-event='mouse:mousewheel']",
                DisplayString = "Click on element",
                MessageId = "default_mouse_scroll_rule",
                EventType = "mouse:mousewheel",
                RuleId = "qwec8845b8-8eb6-4c3b-a52c-bd5d58c346f0",
                ActionClose = "true",
                IgnoreRule = "true"
            };

            defaultRightMouseRule = new RuleObject()
            {
                Description = "Default right click mouse rule",
                XpathMatchExpression = "//*[@cyvovel-event='mouse:rbuttondown']",
                DisplayString = "Right Click on element",
                MessageId = "default_right_mouse_click_rule",
                EventType = "mouse:rbuttondown",
				RuleId = "dd949056-c918-42a8-9bc7-28af16b0eed8",
			};

            defaultDoubleClickMouseRule = new RuleObject()
            {
                Description = "Default double click mouse rule",
                XpathMatchExpression = "//*[@cyvovel-event='mouse:lbuttondblclk']",
                DisplayString = "Double Click on element",
                MessageId = "default_double_mouse_click_rule",
                EventType = "mouse:lbuttondblclk",
				RuleId = "17a2120b-f5d2-449a-b057-f5a2272489b4",
			};
        }

		public RuleDiscoveryResult FindDefaultRule(HtmlDocument html, String elementTagName, String eventType, WebEvent webevent)
        {
            // ToLower makes the test case-insensitive, so events on a body element, whether "body"
            // or "BODY", never get a default rule.
            if (elementTagName.ToLower() != ("body"))
            {
                // Kept for the later check that keyboard rules must produce display parameters.
                var isKeyboard = eventType == (EventListenerConsts.KEYUP_STR);
                RuleObject ruleObject = null;
				if (isKeyboard)
                {
                    ruleObject = this.defaultKeyboardRule;
                }
                else if (EventListenerConsts.RIGHT_CLICK.Equals(eventType))
                {
                    ruleObject = this.defaultRightMouseRule;
                }
                else if (EventListenerConsts.LEFT_CLICK.Equals(eventType) && webevent.RawEvent.IsBrowserScrollBarClick)
                {
                    // This branch must come before the plain left-click test, which would
                    // otherwise also catch scroll-bar clicks.
                    ruleObject = this.defaultLeftMouseScrollBarRule;
                }
                else if (EventListenerConsts.LEFT_CLICK.Equals(eventType))
                {
                    ruleObject = this.defaultLeftMouseRule;
                }
                else if (EventListenerConsts.MOUSE_SCROLL.Equals(eventType) && webevent.RawEvent.IsMouseScrollEvent)
                { 
                    ruleObject = this.defaultMouseScrollRule;
                }
                else if (EventListenerConsts.DOUBLE_CLICK.Equals(eventType) && webevent.RawEvent.IsMouseScrollEvent)
                {
                    // A double click whose raw event is flagged as a mouse scroll takes the scroll
                    // rule instead of the double-click rule, so this test must precede the next
                    // one.
                    ruleObject = this.defaultMouseScrollRule;
                }
                else if (EventListenerConsts.DOUBLE_CLICK.Equals(eventType))
                {
                    ruleObject = this.defaultDoubleClickMouseRule;
                }

                // Any other event type gets no rule, and so does a mouse-scroll type without the
                // IsMouseScrollEvent flag.
                if (ruleObject == null)
                {
                    return null;
                }
                // HtmlAgilityPack's SelectNodes returns null when nothing matches, hence the null
                // check as well as the count check.
                var elements = html.DocumentNode.SelectNodes(ruleObject.XpathMatchExpression);
                if (elements != null && elements.Count > 0)
                {
                    // Only the first match in document order is used, even if several elements
                    // carry the attribute.
                    var element = elements[0];
                    var displayParams = messageParametersBuilder.GetDisplayArgs(element, ruleObject, null, "" ,webevent, null);
                    if (isKeyboard)
                    {
                        // The keyboard DisplayString embeds the input parameter placeholder, so
                        // with no arguments the event yields no rule. Mouse rules accept empty
                        // arguments.
                        if (displayParams == null || displayParams.Count == 0)
                        {
                            return null;
                        }
                    }
                    return new RuleDiscoveryResult(ruleObject, element, displayParams, "");
                }
            }
            return null;
        }
    }
}
