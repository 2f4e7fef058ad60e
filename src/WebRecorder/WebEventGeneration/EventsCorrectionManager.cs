/*
 * Holds recorded web events back briefly so that a typed value captured at keyup can be replaced
 * by the value a later page snapshot shows in the same input. CorrectRawEvents first uses each
 * incoming event to correct events already queued, then queues the event with an
 * ElementIdentifier. The identifier is flagged when the event's snapshot marks a keyup element
 * that carries a recorded value. A flagged event stays queued until two newer events push it out
 * or a stop event arrives, and unflagged events at the head are released at the end of each call.
 * Corrections rewrite the queued event's HtmlDom string in place.
 */
using HtmlAgilityPack;
using WeltaRa.Text;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NLog;
using PlayerLogic.WebPlayer.WebSelectors;

namespace WebRecorder.WebEventGeneration
{
    public class EventsCorrectionManager
    {

        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared across CorrectRawEvents calls, so an event passed in one call may be returned by
        /// a later call; first-in first-out order keeps the output in arrival order.
        /// </summary>
        private Queue<Pair<ElementIdentifier, WebEvent>> webEventsQueue = new Queue<Pair<ElementIdentifier, WebEvent>>();
        /// <summary>
        /// Once a third entry is queued the oldest is released, flagged or not, so a flagged event
        /// can be corrected by at most two newer events.
        /// </summary>
        private readonly int maxOnQueue = 2;

        /// <summary>
        /// Returns the events released in this call: those pushed out by overflow, then the queue
        /// head for as long as it is unflagged, or the whole queue once a stop event was in the
        /// input. An empty input returns an empty collection but still drains unflagged heads left
        /// from earlier calls.
        /// </summary>
        public Collection<WebEvent> CorrectRawEvents(Collection<WebEvent> webEventsToCorrect)
        {
            logger.Info("***Simple Mouse Flow: start correcting events");
            
            Boolean stopWasReceivedInEvents = false;
            Collection<WebEvent> processedEvents = new Collection<WebEvent>();

            foreach (WebEvent webEvent in webEventsToCorrect)
            {
                if (webEvent.RawEvent.HtmlDom != null)
                {
                    logger.Info(String.Format("WinEvent Identifier {0}: Trying to correct the value if needed.", webEvent.RawEvent.WinEventIdentifier));
                    // Runs before this event is queued, so an event only ever corrects older
                    // queued events, never its own entry.
                    CorrectOldValueIfNeeded(webEvent);
                }
                else
                {
                    logger.Info(String.Format("WinEvent Identifier {0}: Web event with no html. Will not correct old value if needed.", webEvent.RawEvent.WinEventIdentifier));
                }
                AddNewWebEventToQueue(webEvent, processedEvents);
                // Checked for every event, so a stop anywhere in the batch releases all queued
                // events, including those queued after the stop.
                if (webEvent.EventType == WebEventType.STOP_EVENT)
                {
                    stopWasReceivedInEvents = true;
                }
            }
            // Example: the queue holds A (unflagged) then B (flagged) and no stop was seen, so A
            // is returned and B waits for the next call; with a stop seen, both are returned.
            while ((webEventsQueue.Count > 0) && (stopWasReceivedInEvents || !webEventsQueue.Peek().Item1.IsNeedToBeCorrected))
            {
                processedEvents.Add(webEventsQueue.Dequeue().Item2);
            }
            return processedEvents;
        }

        private HtmlDocument loadHtml(WebEvent webEvent)
        {
            var doc = new HtmlDocument();
            // Changes the static HtmlAgilityPack flag table on every call, which affects all
            // parsing in the process; removing the form entry lets form contents parse as the
            // form's children so searches can reach inputs inside forms.
            HtmlNode.ElementsFlags.Remove("form");
            doc.LoadHtml(StringUtils.RemoveNewLines(webEvent.RawEvent.HtmlDom));
            return doc;
        }

        /// <summary>
        /// Looks up each flagged queued element in the newer event's snapshot and, when that
        /// snapshot shows a different non-blank input value, writes the value into the queued
        /// event's recorded-value attribute.
        /// </summary>
        private void CorrectOldValueIfNeeded(WebEvent webEvent)
        {
            foreach (var elementDescriptorAndWebEvent in webEventsQueue)
            {
                ElementIdentifier elementDescriptor = elementDescriptorAndWebEvent.Item1;
                WebEvent webEventToCorrect = elementDescriptorAndWebEvent.Item2;
                // A corrected entry stays flagged, so each later event with HTML can overwrite its
                // value again until the entry leaves the queue.
                if (elementDescriptor.IsNeedToBeCorrected)
                {
                    logger.Info(String.Format("WinEvent Identifier {0}: Event need to be corrected.", webEvent.RawEvent.WinEventIdentifier));
                    
                    // Take the element which is being edited.
                    HtmlNode nodeToCorrect = GetUpdatedNodeUsingElementIdentifier(webEvent, elementDescriptor);
                    // The event-indication attribute is the one AddNewWebEventToQueue uses to find
                    // an event's own element, so finding it here means the newer event happened on
                    // this element, which ends correction of the entry.
                    if (nodeToCorrect != null && !nodeToCorrect.Attributes.Contains(CommonConsts.CYVOVEL_EVENT_INDICATION))
                    {
                        // Current implementation handle only input elements.
                        if (nodeToCorrect.Name == "input" && nodeToCorrect.Attributes.Contains("value"))
                        {
                            string actualValueInEnteredElement = nodeToCorrect.Attributes["value"].Value;
                            // Example: recorded CurrentValue "ab" and newer snapshot value "abc"
                            // lead to a correction; a value equal to "ab" or made only of spaces
                            // leaves the entry untouched.
                            if (actualValueInEnteredElement != null &&
                                elementDescriptor.CurrentValue != actualValueInEnteredElement && 
                                actualValueInEnteredElement.Trim().Length > 0)
                            {
                                // This is a Quick Fix to avoid a real-world rare scenario:
                                //
                                // 1. A Keyboard Key-Up event is NOT right after a Mouse Event (could be because of user lag between one to the other, 
                                //    or many other reasons).
                                // 2. We save an old value while user click.
                                // 3. User coming back, dynamic html {cyvovel-value} override the input.value to the value the user typed in orig.
                                // 4. We SHOULD NOT fix input.value to system value (its a trap...) only because this is input initial value the actual user value.
                                //
                                // Side Note - How can user type after the orig +  {cyvovel-value}?
                                //
                                // 1. User type value1, console saves cyvovel-value=value1.
                                // 2. Then user click on another control (but not yet got to mouseup which occur after that new control executed mouse-up listener which take the cyvovel-value to relate the input to.
                                // 3. The result is input.value=value2. Since the save of the value1 has quick response than the save of the input value2.

                                if (!webEventToCorrect.RawEvent.InputInitialTextValueExists ||
                                   (webEventToCorrect.RawEvent.InputInitialTextValueExists && webEventToCorrect.RawEvent.InputInitialTextValue != actualValueInEnteredElement))
                                {
                                    // Skipped only when the queued event has a recorded initial
                                    // input value equal to the newer value; without an initial
                                    // value the correction always applies.
                                    CorrectWebEvent(webEventToCorrect, actualValueInEnteredElement);
                                }
                                else
                                {
                                    logger.Info(String.Format("WinEvent Identifier {0}: Do not fix to the input's original value as it was when first touching it.", webEvent.RawEvent.WinEventIdentifier));
                                }
                            }
                        }
                    }
                    else if (nodeToCorrect != null)
                    {
                        logger.Info(String.Format("WinEvent Identifier {0}: The current node has cyvovel-event attribute, so there is no need to correct it.", webEvent.RawEvent.WinEventIdentifier));
                        // Cleared here only, so from now on neither this loop nor the final drain
                        // in CorrectRawEvents treats the entry as waiting.
                        elementDescriptor.IsNeedToBeCorrected = false;
                    }
                    else
                    {
                        // The entry stays flagged and may still be corrected by a later event.
                        logger.Info(String.Format("WinEvent Identifier {0}: Html node did not found.", webEvent.RawEvent.WinEventIdentifier));
                    }
                }
            }
        }

        private HtmlNode GetUpdatedNodeUsingElementIdentifier(WebEvent webEvent, ElementIdentifier elementIdentefier)
        {
            // Parses the newer event's snapshot, not the queued one, so the search sees the
            // element's current state.
            var htmlDocument = loadHtml(webEvent);
            var innerSearchString = String.Empty;

            // Id plus tag is preferred; for example tag "input" and id "q" give //input[@id=...]
            // with the quoted literal inserted. An XPath is used only when the id is null or
            // empty, and it matches only if that path still leads to the element in the newer
            // page.
            if (!String.IsNullOrEmpty(elementIdentefier.ElementId) && elementIdentefier.ElementTag != null)
            {
                // The id is inserted as an XPath string literal, quoted to suit the characters it holds.
                innerSearchString = "//" + elementIdentefier.ElementTag + "[@id=" + XPathLiteral.Of(elementIdentefier.ElementId) + "]";

            }
            else if (elementIdentefier.ElementXpath != null)
            {
                innerSearchString = elementIdentefier.ElementXpath;
            }
            // An identifier with neither id nor XPath yields no search and a null node.
            if (innerSearchString != String.Empty)
            {
                return htmlDocument.DocumentNode.SelectSingleNode(innerSearchString);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rewrites the queued event's own snapshot; the result is true only when an element with
        /// the recorded-value attribute exists there.
        /// </summary>
        private Boolean CorrectWebEvent(WebEvent webEventToCorrect, String valueStr)
        {
            Boolean success = false;
            var htmlDocument = loadHtml(webEventToCorrect);
            var searchString = "//*[@" + EventListener.Common.EventListenerConsts.CYVOVEL_VALUE + "]";
            // SelectSingleNode returns the first match in document order, so with several such
            // elements only the first is changed.
            HtmlNode cyvovelValueElementNode = htmlDocument.DocumentNode.SelectSingleNode(searchString);

            if (cyvovelValueElementNode != null && cyvovelValueElementNode.Attributes.Contains(EventListener.Common.EventListenerConsts.CYVOVEL_VALUE))
            {
                string originalValueStr = cyvovelValueElementNode.Attributes[EventListener.Common.EventListenerConsts.CYVOVEL_VALUE].Value;
                cyvovelValueElementNode.Attributes[EventListener.Common.EventListenerConsts.CYVOVEL_VALUE].Value = valueStr;
                success = true;
                // Serialises the whole edited document back into HtmlDom, so later users of the
                // raw event see the new value.
                webEventToCorrect.RawEvent.HtmlDom = htmlDocument.DocumentNode.OuterHtml;
                logger.Info(String.Format("WinEvent Identifier {0}: Correction success. Old value: '{1}', New value: '{2}'.", webEventToCorrect.RawEvent.WinEventIdentifier, originalValueStr, valueStr));
            }
            return success;

        }
        private void AddNewWebEventToQueue(WebEvent webEvent, Collection<WebEvent> webEventsToProcceedWith)
        {
            // Starts unflagged with all fields null, which events without HTML or without a
            // matching keyup element keep.
            var elementIdentifier = new ElementIdentifier();

            if (webEvent.RawEvent.HtmlDom != null)
            {
                var htmlDocument = loadHtml(webEvent);
                var searchString = "//*[@" + CommonConsts.CYVOVEL_EVENT_INDICATION + "]";
                // The event-indication attribute marks the element the event happened on.
                HtmlNode cyvovelEventElementNode = htmlDocument.DocumentNode.SelectSingleNode(searchString);
                if (cyvovelEventElementNode != null)
                {
                    // The node was selected by this very attribute, so the lookup finds it.
                    string cyvovelEventValue = cyvovelEventElementNode.Attributes[CommonConsts.CYVOVEL_EVENT_INDICATION].Value;
                    // Flagged only when the element also carries the recorded-value attribute and
                    // the indication value contains the keyup string.
                    if (cyvovelEventElementNode.Attributes.Contains(EventListener.Common.EventListenerConsts.CYVOVEL_VALUE) &&
                        cyvovelEventValue != null && cyvovelEventValue.Contains(EventListener.Common.EventListenerConsts.KEYUP_STR))
                    {
                        // Remember that the control tweaked with, to fix its value back based on keyup data.
                        elementIdentifier.CurrentValue = cyvovelEventElementNode.Attributes[EventListener.Common.EventListenerConsts.CYVOVEL_VALUE].Value;
                        elementIdentifier.ElementTag = cyvovelEventElementNode.Name;
                        // When the id is null or empty, the node's XPath within this snapshot is
                        // stored instead.
                        elementIdentifier.ElementId = cyvovelEventElementNode.Id;
                        elementIdentifier.IsNeedToBeCorrected = true;

                        if (String.IsNullOrEmpty(elementIdentifier.ElementId))
                        {
                            elementIdentifier.ElementXpath = cyvovelEventElementNode.XPath;
                        }
                    }
                    else
                    {
                        logger.Info(String.Format("WinEvent Identifier {0}: Web event with no cyvovel value or cyvovel event attribute or not a keyboard up event. Will not add the web event to the correction queue.", webEvent.RawEvent.WinEventIdentifier));
                    }
                }
                
            }
            else
            {
                logger.Info(String.Format("WinEvent Identifier {0}: Web event with no html. Will not add the web event to the correction queue.", webEvent.RawEvent.WinEventIdentifier));
            }
            // Every event is queued, flagged or not, so no event skips the queue and order is
            // kept.
            webEventsQueue.Enqueue(new Pair<ElementIdentifier, WebEvent>(elementIdentifier, webEvent));
            // Overflow releases into the caller's collection during the loop, ahead of whatever
            // the final drain adds.
            if (webEventsQueue.Count > maxOnQueue)
            {
                // Send the oldest web event to process.
                webEventsToProcceedWith.Add(webEventsQueue.Dequeue().Item2);
            }
        }
    }
}
