/*
 * Chooses a built-in fallback rule for a recorded browser event and finds the page element it
 * applies to. The constructor builds six fixed rule objects once. FindDefaultRule picks one of
 * them from the event type and the raw event's scroll flags, then finds the first node carrying
 * the matching marker attribute. It wraps the rule, node and display arguments in a
 * RuleDiscoveryResult, or returns null when any step finds nothing.
 */
using System.Collections.Generic;
using EventListener.Common;
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorder.Utils;
using WebRecorder.Common.Context;

namespace WebRecorder.Rules
{
    public class DefaultRulesHandler : IDefaultRulesHandler
    {
        /// <summary>
        /// Builds the display arguments for the matched node; it is shared by every rule this
        /// handler returns.
        /// </summary>
        private MessageParametersBuilder messageParametersBuilder;

        RuleObject defaultKeyboardRule;

        RuleObject defaultLeftMouseRule;

        RuleObject defaultRightMouseRule;

        RuleObject defaultDoubleClickMouseRule;

        /// <summary>
        /// Same XPath and event type as the left mouse rule but flagged IgnoreRule; it is picked
        /// only when the raw event marks a browser scroll-bar click.
        /// </summary>
        RuleObject defaultLeftMouseScrollBarRule;

        /// <summary>
        /// Flagged IgnoreRule; it is returned both for wheel events and for double clicks that the
        /// raw event flags as scroll events.
        /// </summary>
        RuleObject defaultMouseScrollRule;

        public DefaultRulesHandler(MessageParametersBuilder messageParametersBuilder)
        {
            this.messageParametersBuilder = messageParametersBuilder;

            // The only default rule whose display string contains a braced parameter name;
            // FindDefaultRule also rejects a keyboard match that yields no display arguments.
            defaultKeyboardRule = new RuleObject()
                                      {
                                          Description = "Default keyboard rule",
                                          XpathMatchExpression = "//*[@cyvovel-event='keyboardclick']",
                                          DisplayString = "Press {" + RulesConst.INPUT_PARAMETER + "}",
                                          MessageId = "default_keyboard_rule",
										  EventType = "keyboardclick",
										  NavigationFlag = "false",
										  RuleId = "5eca82b1-dbca-4129-b5c9-4926aba5597d"
            };

            defaultLeftMouseRule = new RuleObject()
                                       {
                                           Description = "Default mouse rule",
                                           XpathMatchExpression = "//*[@cyvovel-event='mouse:lbuttondown']",
                                           DisplayString = "Click on element",
                                           MessageId = "default_left_mouse_click_rule",
										   EventType = "mouse:lbuttondown",
										   NavigationFlag = "false",
										   RuleId = "e694a7b2-062a-47f9-9c26-05e36821d770",
										   ActionClose = "true"
            };
			
	        defaultLeftMouseScrollBarRule = new RuleObject()
		        {
			        Description = "Default mouse rule",
			        XpathMatchExpression = "//*[@cyvovel-event='mouse:lbuttondown']",
			        DisplayString = "Click on element",
			        MessageId = "default_left_mouse_scroll_click_rule",
			        EventType = "mouse:lbuttondown",
					NavigationFlag = "false",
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
                NavigationFlag = "false",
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
											NavigationFlag = "false",
											RuleId = "dd949056-c918-42a8-9bc7-28af16b0eed8"
        };

			defaultDoubleClickMouseRule = new RuleObject()
			{
				Description = "Default double click mouse rule",
				XpathMatchExpression = "//*[@cyvovel-event='mouse:lbuttondblclk']",
				DisplayString = "Double Click on element",
				MessageId = "default_double_mouse_click_rule",
				EventType = "mouse:lbuttondblclk",
				NavigationFlag = "false",
				RuleId = "17a2120b-f5d2-449a-b057-f5a2272489b4"
			};
		}

		/// <summary>
		/// Returns null in four cases: the element is a body, the event type has no default rule,
		/// no marked node exists, or a keyboard match has empty arguments.
		/// </summary>
		public RuleDiscoveryResult FindDefaultRule(HtmlDocument html, string elementTagName, string eventType, WebEvent webevent)
		{
		    // Compares in lowercase, so "BODY" is skipped too; a null tag name would throw here.
		    if (elementTagName.ToLower() != "body"){      
			    bool isKeyRule = (eventType == EventListenerConsts.KEYUP_STR);

				RuleObject ruleObject = null;
			    if (isKeyRule) {
				    ruleObject = defaultKeyboardRule;
			    }
			    else
			    {
					// Branch order matters: the scroll-bar left click must be tested before the
					// plain left click, and the scroll-flagged double click before the plain
					// double click. For example, LEFT_CLICK with IsBrowserScrollBarClick true gets
					// the scroll-bar rule, not the left mouse rule.
					if (EventListenerConsts.RIGHT_CLICK.Equals(eventType))
				    {
					    ruleObject = defaultRightMouseRule;
				    }					 
				   else if (EventListenerConsts.LEFT_CLICK.Equals(eventType) && webevent.RawEvent.IsBrowserScrollBarClick)
				    {
						ruleObject = defaultLeftMouseScrollBarRule;
				    }
				   else if (EventListenerConsts.LEFT_CLICK.Equals(eventType))
				    {
					    ruleObject = defaultLeftMouseRule;
				    }
				   else if (EventListenerConsts.MOUSE_SCROLL.Equals(eventType) && webevent.RawEvent.IsMouseScrollEvent)
				   {
				       ruleObject = defaultMouseScrollRule;
				   }
				   else if (EventListenerConsts.DOUBLE_CLICK.Equals(eventType) && webevent.RawEvent.IsMouseScrollEvent)
				   {
				       ruleObject = defaultMouseScrollRule;
				   }
				   else if (EventListenerConsts.DOUBLE_CLICK.Equals(eventType))
				   {
					   ruleObject = defaultDoubleClickMouseRule;
				   } 
		    	}

				// Reached for unlisted event types, and for MOUSE_SCROLL when IsMouseScrollEvent
				// is false.
				if (ruleObject == null)
				{
					return null;
				}

				// The recorder marks the target element with a cyvovel-event attribute; the first
				// marked node is used.
				HtmlNodeCollection nodes = html.DocumentNode.SelectNodes(ruleObject.XpathMatchExpression);
				// SelectNodes in HtmlAgilityPack returns null rather than an empty collection when
				// nothing matches, so both checks are needed.
				if (nodes !=null && nodes.Count > 0) {
					HtmlNode node = nodes[0];
					Dictionary<string, WebActionMessageParameter> displayArgs = messageParametersBuilder.GetDisplayArgs(node, ruleObject, null, webevent);
					// Mouse rules are returned even with null or empty arguments; only the
					// keyboard rule requires them.
					if (isKeyRule)
					{
						if (displayArgs == null || displayArgs.Count == 0)
						{
							return null;
						}
					}
					// These rules are built in code, so an empty string is passed as the rule file
					// name.
					return new RuleDiscoveryResult(ruleObject, node, displayArgs, "");
				}
		    }
		    return null;
		}
	}
}
