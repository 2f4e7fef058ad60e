/*
 * Turns a session's raw browser events into web events. Some events are held back so they come out
 * in a fixed order and carry a screenshot. ProcessNewRawEvent dispatches on the raw event type and
 * returns only the web events that this call released, which may be none, one or several. Fields
 * carry the pending keyboard message, the pending last-window event, the pending select click and
 * the previous event between calls, so one instance must see a session's events in arrival order.
 * Screenshot saving and WebEvent creation happen only in ProceedWithRawEventMessage.
 */
using NLog;
using TelraVan;
using System.Collections.ObjectModel;
using WeltaRa.Log;
using Cyvovel.Model;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;
using static WeltaRa.Log.LoggerExtensions;

namespace WebRecorder.WebEventGeneration
{
    public class RawEventsProcessor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Last keyup, double-click or mouse event handled. A later INPUT click whose element id
        /// matches it skips reading the initial value. Stop and last-window events leave it
        /// unchanged.
        /// </summary>
        private WebRawEvent prevRawEvent;
        /// <summary>
        /// Keyboard message waiting to be emitted. The next keyboard, mouse, last-window or stop
        /// event flushes it first and lends it that event's screenshot if it has none.
        /// </summary>
        private WebRawEvent prevKeyboardRawMsg;
        /// <summary>
        /// Last-window event held back by ProcessLastWindowEvent. It is emitted before the next
        /// keyup or stop, but before a mouse event only while a keyboard message is also pending.
        /// </summary>
        private WebRawEvent prevLastWindowEvent;
        /// <summary>
        /// Secondary click on a select, kept so that the following first click on a select can take
        /// its Url.
        /// </summary>
        private WebRawEvent prevClickOnSelectEvent;
        private ScreenshotsManager screenshotsManager;
        private string prevMouseKeyBoardHwnd;

        public RawEventsProcessor(ScreenshotsManager screenshotsManager)
        {
            this.screenshotsManager = screenshotsManager;
        }

        /// <summary>
        /// Example: a keyup that arrives while a last-window event is held returns the held event
        /// first, then the keyup.
        /// </summary>
        public Collection<WebEvent> ProcessNewRawEvent(WebRawEvent rawEvent)
        {
            var generatedEvents = new Collection<WebEvent>();
            Debug(Logger, LogCyvovelContext.RecorderCoreDebug, "ScriptBuilder-TRACE: RawEventsProcessor rawEventType = ");
            Debug(Logger, LogCyvovelContext.RecorderCoreDebug, "ScriptBuilder-TRACE: RawEventsProcessor rawEventType = " + rawEvent.RawEventType);

            if (rawEvent.RawEventType == EventListenerConsts.KEYUP_STR)
            {
                ProcessKeyboardEvent(rawEvent, generatedEvents);
                prevRawEvent = rawEvent;
            }
            else if (rawEvent.RawEventType == EventListenerConsts.DOUBLE_CLICK)
            {
                ProcessDblClickEvent(rawEvent, generatedEvents);
                prevRawEvent = rawEvent;
            }
            else if (rawEvent.RawEventType == EventListenerConsts.LAST_WINDOW_EVENT)
            {
                // Nothing is emitted for this event yet; it waits until a later event releases it.
                ProcessLastWindowEvent(rawEvent, generatedEvents);

            }
            else if (rawEvent.RawEventType == EventListenerConsts.STOP_EVENT)
            {
                ProcessStopEvent(rawEvent, generatedEvents);
            }
            else
            {
                ProcessMouseEvent(rawEvent, generatedEvents);
                prevRawEvent = rawEvent;
            }
            return generatedEvents;
        }

        /// <summary>
        /// Returns the text between the first two double quotes after the marker, so a marker
        /// followed by ="abc" gives abc. If the marker is missing or sits at index 0, found is
        /// false and the result is empty. The same happens on any exception, such as a null element
        /// string or a missing quote that makes IndexOf or Substring fail.
        /// </summary>
        private string FindCyvovelValueInElementString(WebRawEvent currRawMsg, out bool found)
        {
            var tempResult = "";

            try
            {
                var elementInnerHTML = currRawMsg.HtmlDomElement;
                var indexOfCyvovelMarking = elementInnerHTML.IndexOf(EventListenerConsts.CYVOVEL_VALUE);
                if (indexOfCyvovelMarking == -1 || indexOfCyvovelMarking == 0)
                {
                    found = false;
                    return tempResult;
                }

                found = true;
                var firstQuotationIndex = elementInnerHTML.IndexOf("\"", indexOfCyvovelMarking);
                var secondQuotationIndex = elementInnerHTML.IndexOf("\"", firstQuotationIndex + 1);
                tempResult = elementInnerHTML.Substring(firstQuotationIndex + 1, secondQuotationIndex - firstQuotationIndex - 1);
                return tempResult;
            }
            catch (Exception)
            {
                found = false;
                return "";
            }
        }

        /// <summary>
        /// Emits the held last-window event with its own screenshot, then any held keyboard message
        /// using this keyup's screenshot, then the keyup itself with only its own screenshot.
        /// </summary>
        private void ProcessKeyboardEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            if (prevLastWindowEvent != null)
            {
                ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                prevLastWindowEvent = null;
            }

            Debug(Logger, LogCyvovelContext.RecorderCoreDebug, "ScriptBuilder-TRACE: RawEventsProcessor KeyPressed = " + currRawMsg.KeyPressed);

            ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, currRawMsg.Screenshot);
            prevKeyboardRawMsg = null;

            ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);
            return;
        }

        private void ProcessDblClickEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);
        }

        private void ProcessMouseEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            bool tHasSameDomElementById = false;
            bool mHasSameDomElementById = false;

            if (prevKeyboardRawMsg != null)
            {
                tHasSameDomElementById = SameDomElementById(prevKeyboardRawMsg.HtmlDomElement, currRawMsg.HtmlDomElement);
            }

            if (prevRawEvent != null)
            {
                mHasSameDomElementById = SameDomElementById(prevRawEvent.HtmlDomElement, currRawMsg.HtmlDomElement);
            }

            // if previous is keyboard and the event is on the same element, then ignore the mouse event.
            if (prevKeyboardRawMsg != null && tHasSameDomElementById)
            {
                return;
            }

            // A held last-window event is released here only while a keyboard message is also
            // held, which keeps it ahead of that message. Otherwise it keeps waiting.
            if (prevLastWindowEvent != null && prevKeyboardRawMsg != null)
            {
                ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                prevLastWindowEvent = null;
            }

            // Any pending keyboard message is emitted before the mouse event and borrows that
            // event's screenshot.
            ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, currRawMsg.Screenshot);
            prevKeyboardRawMsg = null;

            if (currRawMsg.DomElementTagName == EventListenerConsts.SELECT_ELEMENT)
            {
                HandleSelectElement(currRawMsg, generatedEvents);
                return;
            }                

            ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);

            // The initial value is written to the raw event after its WebEvent was added. That
            // WebEvent references the same object, so consumers of the returned collection still
            // see the value.
            if (currRawMsg.DomElementTagName.Equals("INPUT"))
            {

                // The value is read only when the click lands on a different element id than the
                // previous event, or when there is no previous event, so repeated clicks inside
                // one input do not read it again.
                if (!mHasSameDomElementById || prevRawEvent == null)
                {
                    bool found = false;
                    string val = FindCyvovelValueInElementString(currRawMsg, out found);

                    if (found)
                    {
                        currRawMsg.InputInitialTextValueExists = true;
                        currRawMsg.InputInitialTextValue = val;
                    }
                }
            }
        }

        /// <summary>
        /// A secondary click is only remembered and emits nothing. The next first click emits
        /// itself with the remembered Url and then clears it. Any other status emits nothing at
        /// all.
        /// </summary>
        private void HandleSelectElement(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            if (currRawMsg.SelectElementStatus == MouseClickOnSelectStatus.FirstClickOnSelect)
            {
                if (prevClickOnSelectEvent != null)
                {
                    currRawMsg.Url = prevClickOnSelectEvent.Url;
                }
                ProceedWithRawEventMessage(currRawMsg, generatedEvents, null);
                prevClickOnSelectEvent = null;
                return;
            }
            else if (currRawMsg.SelectElementStatus == MouseClickOnSelectStatus.SecondaryClickOnSelect)
            {
                prevClickOnSelectEvent = currRawMsg;
            }
        }

        /// <summary>
        /// A null event is ignored, so callers can pass pending fields without checking them first.
        /// </summary>
        private void ProceedWithRawEventMessage(WebRawEvent rawEvent, Collection<WebEvent> generatedEvents,
            Screenshot currScreenshot)
        {
            if (rawEvent != null)
            {
                //sets the screenshot of the cuurent event if there is no screenshot yet
                if (rawEvent.Screenshot == null && currScreenshot != null)
                {
                    // Makes a separate Bitmap copy, so this event's screenshot does not share the
                    // bitmap object of the event it was borrowed from.
                    rawEvent.Screenshot = new Screenshot() { Bitmap = new System.Drawing.Bitmap(currScreenshot.Bitmap) };
                }

                //saves screenshot
                if (rawEvent.Screenshot != null)
                {
                    // A non-empty Path means the screenshot was already saved, so each screenshot
                    // is saved at most once here.
                    if (string.IsNullOrEmpty(rawEvent.Screenshot.Path))
                    {
                        rawEvent.Screenshot.Path = screenshotsManager.SaveScreenshotAndDisposeBitmap(rawEvent.Screenshot);
                        // The id is read from ScreenshotName straight after the save; keep these
                        // two calls together.
                        rawEvent.Screenshot.ScreenshotId = screenshotsManager.ScreenshotName;
                    }
                } 
                else
                {
                    Debug(Logger, LogCyvovelContext.RecorderCoreDebug, $"**** The screenshot is null, key pressed: {rawEvent.KeyPressed}, {WebRecorderConsts.WIN_EVENT_GUID}: {rawEvent.WinEventIdentifier} ****");
                }

                WebEvent webEvent = new WebEvent
                {
                    RawEvent = rawEvent,
                    IsStopEventNeedToBeIgnored = rawEvent.IsStopEventNeedToBeIgnored
                };

                if (rawEvent.RawEventType != EventListenerConsts.LAST_WINDOW_EVENT)
                {
                    prevMouseKeyBoardHwnd = rawEvent.DomBrowserHwnd;
                }

                if (rawEvent.RawEventType == EventListenerConsts.LAST_WINDOW_EVENT)
                {
                    webEvent.EventType = WebEventType.LAST_WINDOW_EVENT;
                } 
                else if (rawEvent.RawEventType == EventListenerConsts.STOP_EVENT)
                {
                    webEvent.EventType = WebEventType.STOP_EVENT;
                }

                generatedEvents.Add(webEvent);
            }
        }

        /// <summary>
        /// Flushes any held keyboard message with this event's screenshot, then holds this event. A
        /// second last-window event that arrives before release replaces the first without emitting
        /// it.
        /// </summary>
        private void ProcessLastWindowEvent(WebRawEvent currRawMsg, Collection<WebEvent> generatedEvents)
        {
            ReleasePrevEvents(generatedEvents, currRawMsg.Screenshot);

            prevLastWindowEvent = currRawMsg;
        }

        /// <summary>
        /// Emits any held keyboard message, then any held last-window event, then the stop. When a
        /// last-window event was released, the stop is flagged IsStopEventNeedToBeIgnored, and
        /// ProceedWithRawEventMessage copies that flag into its WebEvent.
        /// </summary>
        private void ProcessStopEvent(WebRawEvent rawEvent, Collection<WebEvent> generatedEvents)
        {
            ReleasePrevEvents(generatedEvents, rawEvent.Screenshot);

            if (prevLastWindowEvent != null)
            {
                ProceedWithRawEventMessage(prevLastWindowEvent, generatedEvents, prevLastWindowEvent.Screenshot);
                prevLastWindowEvent = null;

                rawEvent.IsStopEventNeedToBeIgnored = true;
            }

            ProceedWithRawEventMessage(rawEvent, generatedEvents, null);
        }

        private void ReleasePrevEvents(Collection<WebEvent> generatedEvents, Screenshot screenshot)
        {
            if (prevKeyboardRawMsg != null)
            {
                ProceedWithRawEventMessage(prevKeyboardRawMsg, generatedEvents, screenshot);
                prevKeyboardRawMsg = null;
            }
        }

        /// <summary>
        /// Returns false if either string is null. Otherwise it compares the ids extracted by
        /// StrUtils.GetElementId by value.
        /// </summary>
        private static bool SameDomElementById(string prevDomElement, string currDomElement)
        {
            if (prevDomElement == null || currDomElement == null) return false;
            string prevElementId = StrUtils.GetElementId(prevDomElement);
            string currElementId = StrUtils.GetElementId(currDomElement);
            return prevElementId == currElementId;
        }
    }
}
