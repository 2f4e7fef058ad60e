/*
 * Turns a stream of raw browser events into recorded web events, holding some back so related ones
 * merge or are dropped. ProcessNewRawEvent dispatches each raw event by type, and fields keep one
 * pending keyup, one pending click, one pending close-window event and one pending select click
 * between calls. Pending events are emitted through ProceedWithRawEventMessage, which saves
 * screenshots and builds the WebEvent, when a later event shows they are complete: a keyup on
 * another element, Tab or Enter, another click, a clear, a close-window or a stop. After dispatch,
 * a close-window event heading the output is dropped when the same browser window is still in use.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using EventListener;
using EventListener.Common;
using Cyvovel.Model;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using NLog;
using TelraVan.WebRecorder;

namespace WebRecorder.WebEventGeneration
{
    public class RawEventsProcessor
    {
        /// <summary>
        /// Last keyboard or mouse raw event; ProcessNewRawEvent sets it after dispatch, so handlers
        /// see the event before the current one.
        /// </summary>
        private WebRawEvent prevRawEvent = null;
        /// <summary>
        /// Click held until the next click, a clear, a close-window or a stop decides whether it
        /// was part of a double click.
        /// </summary>
        private WebRawEvent prevMouseRawMsg = null;
        /// <summary>
        /// Keyup held until a keyup on another element, Tab or Enter, a mouse event or a release;
        /// consecutive keyups on one element replace each other.
        /// </summary>
        private WebRawEvent prevKeyboardRawMsg = null;
        /// <summary>
        /// Close-window event held so RemoveLastWindowEventIfNeeded can drop it if the window turns
        /// out to be still in use.
        /// </summary>
        private WebRawEvent prevLastWindowEvent = null;
        /// <summary>
        /// Select click with CLOSED status, whose Url is lent to the next OPENED select click.
        /// </summary>
        private WebRawEvent prevClickOnSelectEvent = null;

        /// <summary>
        /// Set by each double-click check; stops the next clear from flushing and is reset by
        /// clears and releases.
        /// </summary>
        private bool lastMouseClickWasDoubleClick = false;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private WebRecorderUtils.ScreenshotsManager screenshotsManager;
        /// <summary>
        /// Browser window handle of the last emitted event that was not a close-window event.
        /// </summary>
        private string prevMouseKeyBoardHwnd = null;

        public RawEventsProcessor(WebRecorderUtils.ScreenshotsManager screenshotsManager)
        {
            this.screenshotsManager = screenshotsManager;
        }

        public Collection<WebEvent> ProcessNewRawEvent(WebRawEvent rawEvent)
        {
            logger.Info("***Simple Mouse Flow: start to process new raw event");
            Collection<WebEvent> generatedEvents = new Collection<WebEvent>();

            // Captured before dispatch, because emitting events below updates
            // prevMouseKeyBoardHwnd.
            string lastHwnd = this.prevMouseKeyBoardHwnd;
            if (rawEvent.RawEventType == EventListenerConsts.KEYUP_STR)
            {
                ProcessKeyboardEvent(rawEvent, generatedEvents);
                // Only keyboard and mouse events become prevRawEvent; clear, close-window and stop
                // events leave it unchanged.
                prevRawEvent = rawEvent;
            }
            else if (rawEvent.RawEventType.Contains(EventListenerConsts.CLEAR_MOUSE_PREFIX))
            {
                // Matched with Contains, so any type containing the prefix is handled as a clear.
                ProcessClearMouseEvent(generatedEvents);
            }
            else if (rawEvent.RawEventType == EventListenerConsts.LAST_WINDOW_EVENT)
            {
                ProcessLastWindowEvent(rawEvent, generatedEvents);
            }
            else if (rawEvent.RawEventType == EventListenerConsts.STOP_EVENT)
            {
                this.ProcessStopEvent(rawEvent, generatedEvents);
            }
            else
            {
                logger.Info("***Simple Mouse Flow: calling process mouse event");
                // Every other type, including select clicks, is handled as a mouse event.
                ProcessMouseEvent(rawEvent, generatedEvents);
                prevRawEvent = rawEvent;
            }

            RemoveLastWindowEventIfNeeded(generatedEvents, lastHwnd);
            return generatedEvents;
        }

        private void RemoveLastWindowEventIfNeeded(Collection<WebEvent> generatedEvents, string lastHwind)
        {
            // Applies only when a window handle was recorded before and the first event emitted
            // now is a close-window event.
            if (lastHwind != null && generatedEvents.Count > 0 && generatedEvents[0].RawEvent.RawEventType == EventListenerConsts.LAST_WINDOW_EVENT)
            {
                // A close-window event followed directly by a stop is kept.
                if (generatedEvents.Count == 1 || generatedEvents[1].RawEvent.RawEventType != EventListenerConsts.STOP_EVENT)
                {
                    // && binds before ||, so any one of three matches drops the event: the next
                    // emitted event, the pending click or the pending keyup belongs to the last
                    // used window.
                    if (generatedEvents.Count > 1 && generatedEvents[1].RawEvent.DomBrowserHwnd == lastHwind ||
                        prevMouseRawMsg != null && prevMouseRawMsg.DomBrowserHwnd == lastHwind || 
                        prevKeyboardRawMsg != null && prevKeyboardRawMsg.DomBrowserHwnd == lastHwind)
                    {
                        generatedEvents.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the recorded-value attribute name in the element string and returns the text
        /// between the next two double quotes; for a string holding NAME="abc", where NAME is that
        /// attribute name, it returns abc. Index 0 counts as absent, and a missing closing quote or
        /// a null string throws inside the try and yields found false with an empty result.
        /// </summary>
        private string FindCyvovelValueInElementString(WebRawEvent currRawMsg, out bool found)
        {
            string valStr = "";

            try
            {
                string elementString = currRawMsg.HtmlDomElement;
                int valIndex = elementString.IndexOf(EventListenerConsts.CYVOVEL_VALUE);
                if ((valIndex == -1) || (valIndex == 0))
                {
                    found = false;
                    return valStr; // cannot be at first position
                }
                found = true;
                int begIndex = elementString.IndexOf("\"", valIndex);
                int endIndex = elementString.IndexOf("\"", begIndex + 1);
                valStr = elementString.Substring(begIndex + 1, endIndex - begIndex - 1);
                return valStr;
            }
            catch (Exception)
            {
                found = false;
                return "";
            }
        }

        /// <summary>
        /// A run of keyups on one element leaves only the last one pending, carrying the first
        /// one's screenshot as FirstInputEventScreenshot plus the input's initial value; Tab or
        /// Enter emits the pending and current events at once.
        /// </summary>
        private void ProcessKeyboardEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            bool isTextArea = (currRawMsg.HtmlDomElement != null && currRawMsg.HtmlDomElement.ToLower().StartsWith("<textarea"));
            //webeditor
            bool isAcf = (currRawMsg.HtmlDomElement != null && currRawMsg.HtmlDomElement.ToLower().Contains("acf=\"editor\""));
            // Return inside a textarea or an element whose markup holds acf="editor" is not
            // treated as Enter.
            bool isEnter = ((currRawMsg.KeyPressed == Keys.Return.ToString()) && !isTextArea && !isAcf);
            bool isTabOrEnter = ((currRawMsg.KeyPressed == Keys.Tab.ToString()) || isEnter);
            bool isSameElementInNextEvent = (prevKeyboardRawMsg != null) && SameDomElementById(prevKeyboardRawMsg.HtmlDomElement, currRawMsg.HtmlDomElement);

            // A held close-window event is emitted first so it precedes any keyboard output.
            if (prevLastWindowEvent != null)
            {
                ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                prevLastWindowEvent = null;
            }
            if (isTabOrEnter)
            {
                // The pending keyup, if any, gets this event's screenshot when it has none of its
                // own; the Tab or Enter event itself follows right after.
                ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, currRawMsg.Screenshot);
                prevKeyboardRawMsg = null;
                ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);
                return;
            }
            if ((prevKeyboardRawMsg == null) || isSameElementInNextEvent)
            {
                if (prevKeyboardRawMsg == null)
                {
                    // Example: keyups on field q with screenshots S1, S2, S3 all get
                    // FirstInputEventScreenshot S1, and only the third stays pending.
                    currRawMsg.FirstInputEventScreenshot = currRawMsg.Screenshot;
                }
                else if (isSameElementInNextEvent)
                {
                    currRawMsg.FirstInputEventScreenshot = prevKeyboardRawMsg.FirstInputEventScreenshot;
                }
                // Carries the initial value forward when the previous keyboard or mouse event was
                // on the same INPUT and had one.
                if ((prevRawEvent != null) && ((prevRawEvent.InputInitialTextValueExists) && 
                     SameDomElementById(currRawMsg.HtmlDomElement, prevRawEvent.HtmlDomElement) &&
                     prevRawEvent.DomElementTagName == "INPUT"))
                {
                    currRawMsg.InputInitialTextValue = prevRawEvent.InputInitialTextValue;
                    currRawMsg.InputInitialTextValueExists = true;
                }
                else if ((prevRawEvent != null) && !SameDomElementById(currRawMsg.HtmlDomElement, prevRawEvent.HtmlDomElement) && prevRawEvent.DomElementTagName == "INPUT")
                {
                    // When the previous event was on a different INPUT, the value is read from
                    // this element's recorded-value attribute instead.
                    bool found = false;
                    string origValueStr = FindCyvovelValueInElementString(currRawMsg, out found);
                    if (found)
                    {
                        currRawMsg.InputInitialTextValueExists = true;
                        currRawMsg.InputInitialTextValue = origValueStr; // note that we take the first of all subsequent(the origin value)
                    }
                }
                if (currRawMsg.KeyPressed != Keys.Return.ToString())
                {
                    // Holding replaces the previous pending keyup on the same element without
                    // emitting it.
                    prevKeyboardRawMsg = currRawMsg; // wait for next keyboard event
                    return;
                }
            }
            else
            {
                // A keyup on another element emits the pending one with this event's screenshot
                // and becomes the new pending keyup.
                ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, currRawMsg.Screenshot);
                prevKeyboardRawMsg = currRawMsg;
            }
        }

        /// <summary>
        /// Emits the pending keyup, then either emits a double click at once or emits the previous
        /// click and holds this one; select elements go to HandleSelectElement.
        /// </summary>
        private void ProcessMouseEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            bool isSameElementInNextEvent = false;
            bool isSameElementInPrevEvent = false;

            if (prevKeyboardRawMsg != null) 
                isSameElementInNextEvent = (SameDomElementById(prevKeyboardRawMsg.HtmlDomElement, currRawMsg.HtmlDomElement)); // same element check

            if (prevMouseRawMsg != null) 
                SameDomElementById(prevMouseRawMsg.HtmlDomElement, currRawMsg.HtmlDomElement);

            if (prevRawEvent != null) 
                isSameElementInPrevEvent = (SameDomElementById(prevRawEvent.HtmlDomElement, currRawMsg.HtmlDomElement));

            // A click on the element still being typed in is dropped and the keyup stays pending,
            // though ProcessNewRawEvent still records the click as prevRawEvent.
            if (prevKeyboardRawMsg != null && isSameElementInNextEvent) 
                return;

            if (prevLastWindowEvent != null)
            {
                // The held close-window event is emitted only when a keyup or click was pending;
                // otherwise it stays held.
                if ((prevKeyboardRawMsg != null) || (prevMouseRawMsg != null))
                {
                    ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                    prevLastWindowEvent = null;
                }
            }
            // ProceedWithRawEventMessage ignores null, so this does nothing without a pending
            // keyup.
            ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, currRawMsg.Screenshot);
            prevKeyboardRawMsg = null;

            if (currRawMsg.DomElementTagName == EventListenerConsts.SELECT_ELEMENT)
            {
                HandleSelectElement(currRawMsg, generatedEvents);
                return;
            }

            // Original algorith - 1) mouse up, 2) wait for next raw event, double event identification, Save screenshot flow changed to this algorith - 
            // 1) wait for mouse down 2) wait for mouse up 3) wait for the next event 4) save the screenshot
            bool isDoubleClick = false;
            if (prevMouseRawMsg != null)
            {
                // check double click
                isDoubleClick = IsDoubleClick(currRawMsg, prevMouseRawMsg);
                lastMouseClickWasDoubleClick = isDoubleClick;

            }
            if (isDoubleClick)
            {
                // Both HTML strings and the event type are rewritten from left click to double
                // click before emitting.
                currRawMsg.HtmlDom = currRawMsg.HtmlDom.Replace(EventListenerConsts.LEFT_CLICK, EventListenerConsts.DOUBLE_CLICK);
                currRawMsg.HtmlDomElement = currRawMsg.HtmlDomElement.Replace(EventListenerConsts.LEFT_CLICK, EventListenerConsts.DOUBLE_CLICK);
                currRawMsg.RawEventType = EventListenerConsts.DOUBLE_CLICK;
                ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);
                // The first click is discarded rather than emitted, so a double click yields one
                // event.
                prevMouseRawMsg = null; // ignore next message
            }
            else
            {
                logger.Info("***Simple Mouse Flow: identified a simple mouse click");
                // Not part of a double click, so the previous click is final and is emitted.
                ProceedWithRawEventMessage(prevMouseRawMsg, generatedEvents, null);
                prevMouseRawMsg = currRawMsg;
                // We SAVE the orig value for events that are elements and not select.
                if (currRawMsg.DomElementTagName.Equals("INPUT"))
                {
                    // The initial value is recorded when the click moves to another element or
                    // there is no previous event; EventsCorrectionManager compares against it
                    // before correcting.
                    if (!isSameElementInPrevEvent || prevRawEvent == null)
                    {
                        bool found = false;
                        string origValueStr = FindCyvovelValueInElementString(currRawMsg, out found);
                        if (found)
                        {
                            currRawMsg.InputInitialTextValueExists = true;
                            currRawMsg.InputInitialTextValue = origValueStr; // note that we take the first of all subsequent(the origin value)
                        }
                    }
                }
            }
        }

        private void HandleSelectElement(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            // OPENED clicks are emitted at once, taking the Url of a held CLOSED click if there is
            // one; CLOSED clicks are only held; other statuses are ignored.
            if (currRawMsg.SelectElementStatus == MouseClickOnSelectStatus.OPENED)
            {
                if (prevClickOnSelectEvent != null)
                    currRawMsg.Url = prevClickOnSelectEvent.Url;

                ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);
                prevClickOnSelectEvent = null;
            }
            else
            {
                if (currRawMsg.SelectElementStatus == MouseClickOnSelectStatus.CLOSED)
                    prevClickOnSelectEvent = currRawMsg;
            }
        }

        private void ProcessClearMouseEvent(Collection<WebEvent> generatedEvents)
        {
            // Emits the held click, after any held close-window event, unless the flag from a
            // double click is still set.
            if ((!this.lastMouseClickWasDoubleClick) && (this.prevMouseRawMsg != null))
            {
                if (prevLastWindowEvent != null)
                {
                    ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                    prevLastWindowEvent = null;
                }
                ProceedWithRawEventMessage(prevMouseRawMsg, generatedEvents, null);
                prevMouseRawMsg = null;
            }
            // Reset even when nothing was emitted, so a double click blocks only one clear.
            this.lastMouseClickWasDoubleClick = false;
        }

        private bool IsDoubleClick(WebRawEvent currRawMsg, WebRawEvent inPrevRawMsg)
        {
            if (inPrevRawMsg == null)
                return false;
            // Uses the system double-click time and rectangle: within the time and within both
            // width and height.
            if (currRawMsg.EventDateTime.Subtract(inPrevRawMsg.EventDateTime).TotalMilliseconds <= SystemInformation.DoubleClickTime)
            {
                if (Math.Abs(currRawMsg.ClickX - inPrevRawMsg.ClickX) <= SystemInformation.DoubleClickSize.Width)
                {
                    if (Math.Abs(currRawMsg.ClickY - inPrevRawMsg.ClickY) <= SystemInformation.DoubleClickSize.Height)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing for null, so callers can pass a pending field unchecked.
        /// </summary>
        private void ProceedWithRawEventMessage(WebRawEvent rawEvent, Collection<WebEvent> generatedEvents, Screenshot currScreenshot)
        {

            if (rawEvent != null)
            {
                // Borrows a copy of the given bitmap when the event has none, leaving the source
                // screenshot's bitmap with its owner.
                if (rawEvent.Screenshot == null && currScreenshot!=null)
                {
                    rawEvent.Screenshot = new Screenshot
                    {
                        Bitmap = new System.Drawing.Bitmap(currScreenshot.Bitmap)
                    };
                }
                if(rawEvent.Screenshot != null)
                {
                    // An empty Path marks an unsaved screenshot; saving once sets Path and takes
                    // the id from the manager's ScreenshotName.
                    if (String.IsNullOrEmpty(rawEvent.Screenshot.Path))
                    {
                        rawEvent.Screenshot.Path = screenshotsManager.SaveScreenshotAndDisposeBitmap(rawEvent.Screenshot);
                        rawEvent.Screenshot.ScreenshotId = screenshotsManager.ScreenshotName;
                    }
                }
                else
                    logger.Debug(String.Format("**** The screenshot is null, key pressed: {0}, {1}: {2} ****", 
                                                rawEvent.KeyPressed, WebRecorderConsts.WIN_EVENT_GUID, rawEvent.WinEventIdentifier));
                
                WebEvent webEvent = new WebEvent()
                {
                    RawEvent = rawEvent,
                    IsStopEventNeedToBeIgnored = rawEvent.IsStopEventNeedToBeIgnored
                };

                // Close-window events do not update the window handle that
                // RemoveLastWindowEventIfNeeded compares against.
                if (rawEvent.RawEventType != EventListenerConsts.LAST_WINDOW_EVENT)
                    prevMouseKeyBoardHwnd = rawEvent.DomBrowserHwnd;

                // Only close-window and stop get an explicit EventType; other events keep the
                // default.
                if (rawEvent.RawEventType == EventListenerConsts.LAST_WINDOW_EVENT)
                {
                    webEvent.EventType = WebEventType.CLOSE_WINDOW_EVENT;
                }
                else if (rawEvent.RawEventType == EventListenerConsts.STOP_EVENT)
                {
                    webEvent.EventType = WebEventType.STOP_EVENT;
                }

                generatedEvents.Add(webEvent);
            }
        }

        private void ProcessLastWindowEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            // Flushes the pending click and keyup, the keyup taking the close-window screenshot if
            // it has none, then holds the close-window event.
            ReleasePrevEvents(generatedEvents, currRawMsg.Screenshot);
            prevLastWindowEvent = currRawMsg;
        }

        private void ProcessStopEvent(WebRawEvent rawEvent, Collection<WebEvent> generatedEvents)
        {
            ReleasePrevEvents(generatedEvents, rawEvent.Screenshot);
            // A held close-window event is emitted before the stop, and the stop is marked as
            // ignored for flow numbers.
            if (prevLastWindowEvent != null)
            {
                ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                prevLastWindowEvent = null;

                //stop event must be generated to range event, but must be ignored for the flow numbers
                rawEvent.IsStopEventNeedToBeIgnored = true;
            }
            // The stop comes last in the output, after all flushed events.
            ProceedWithRawEventMessage(rawEvent, generatedEvents, null);
        }

        private void ReleasePrevEvents(Collection<WebEvent> generatedEvents, Screenshot screenshot)
        {
            // Click is released before keyup, so a pending click precedes a pending keyup in the
            // output.
            this.lastMouseClickWasDoubleClick = false;
            if (prevMouseRawMsg != null)
            {
                // Passing the click's own screenshot adds nothing; the click keeps whatever
                // screenshot it has.
                ProceedWithRawEventMessage(prevMouseRawMsg, generatedEvents, prevMouseRawMsg.Screenshot);
                prevMouseRawMsg = null;
            }
            if (prevKeyboardRawMsg != null)
            {
                ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, screenshot);
                prevKeyboardRawMsg = null;
            }
        }

        /// <summary>
        /// Null on either side means not the same; otherwise compares the ids extracted by
        /// WebRecorderUtils.StrUtils.GetElementId.
        /// </summary>
        private static bool SameDomElementById(string prevDomElement, string currDomElement)
        {
            if (prevDomElement == null || currDomElement == null)
            {
                return false;
            }
            string prevId = WebRecorderUtils.StrUtils.GetElementId(prevDomElement);
            string currId = WebRecorderUtils.StrUtils.GetElementId(currDomElement);
            return (prevId == currId);
        }
    }
}
