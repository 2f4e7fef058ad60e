/*
 * Turns each raw event into web actions: dummy or fallback events become a dummy event at once,
 * and others pass through RawEventsProcessor, then EventsCorrectionManager, then
 * WebActionGenerator one event at a time. Mouse events other than select clicks also arm a
 * one-shot timer that, when the double-click time plus 100 ms from the event's timestamp has
 * passed, puts a synthetic clear event on the raw-event queue so a held single click gets emitted.
 * Any exception in the pipeline is logged and turned into a dummy event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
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
    public class WebEventGenerator : IWebEventGenerator
    {
        private RawEventsProcessor rawEventsProcessor;
        private WebRecorderUtils.ScreenshotsManager screenshotsManager;
        private WebActionGeneration.WebActionGenerator webActionGenerator;
        private Logger logger = LogManager.GetCurrentClassLogger();
        private EventsCorrectionManager eventsCorrectionManager;
        private System.Threading.Timer clearEventThreadTimer;
        private WebRecorderUtils.WebEntityQueue<WebRawEvent> webRawEventQueue;

        public WebEventGenerator(RawEventsProcessor rawEventsProcessor, 
                                 WebRecorderUtils.ScreenshotsManager screenshotsManager,
                                 WebActionGeneration.WebActionGenerator webActionGenerator, 
                                 WebRecorderUtils.WebEntityQueue<WebRawEvent> webRawEventsQueue,
                                 EventsCorrectionManager eventsCorrectionManager)
        {
            this.rawEventsProcessor = rawEventsProcessor;
            this.screenshotsManager = screenshotsManager;
            this.webActionGenerator = webActionGenerator;
            this.webRawEventQueue = webRawEventsQueue;
            this.eventsCorrectionManager = eventsCorrectionManager;
        }

        public void Process(WebRawEvent rawEvent)
        {
            // Events already marked dummy or web fallback skip processing and the timer.
            if (rawEvent.DummyReason != DummyReason.NONE || rawEvent.IsWebFallback)
            {
                CreateDummyWebEvent(rawEvent, rawEvent.DummyReason);
                return;
            }

            try
            {
                if (rawEvent.RawEventType.StartsWith(EventListenerConsts.MOUSE_PREFIX) && rawEvent.DomElementTagName != EventListenerConsts.SELECT_ELEMENT)
                {
                    // Armed before processing, so the clear deadline counts from this click's
                    // timestamp.
                    SetTimer(rawEvent);
                }
                Collection<WebEvent> generatedEvents = rawEventsProcessor.ProcessNewRawEvent(rawEvent);
                // Correction can hold events back, so the actions produced may lag the raw event
                // that triggered them.
                Collection<WebEvent> retValWithCorrectedRawEvents = eventsCorrectionManager.CorrectRawEvents(generatedEvents);
                this.HandleProcessedRawEvent(retValWithCorrectedRawEvents);
            }
            catch (Exception ex)
            {
                string msg = "Failure during WebEvent Geneartion";
                if (rawEvent != null)
                    msg = msg + " from rawEvent: " + rawEvent.ToString();

                logger.ErrorException(msg, ex);
                // Reported with a fixed reason, not the raw event's own DummyReason.
                CreateDummyWebEvent(rawEvent, DummyReason.SCREENSHOT_FAILURES_AND_OR_OTHER_EXCEPTION);
            }
        }

        private void CreateDummyWebEvent(WebRawEvent rawEvent,
                                            DummyReason dummyReason)
        {
            WebEvent dummyWebEvent = new WebEvent()
            {
                RawEvent = rawEvent,
                DummyReason = dummyReason
            };

            try
            {
                // Without a screenshot nothing is passed on; a dummy event is forwarded only when
                // it ends up with a screenshot id.
                if (rawEvent.Screenshot == null)
                    return;
                // A null id means the screenshot is not saved yet; after saving, the id is read
                // from the manager's ScreenshotName.
                if (rawEvent.Screenshot.ScreenshotId == null)
                {
                    dummyWebEvent.RawEvent.Screenshot.Path = screenshotsManager.SaveScreenshotAndDisposeBitmap(rawEvent.Screenshot);
                    dummyWebEvent.RawEvent.Screenshot.ScreenshotId = screenshotsManager.ScreenshotName;
                }
                if (dummyWebEvent.RawEvent.Screenshot.ScreenshotId == null)
                    return;
                webActionGenerator.Process(dummyWebEvent);
            }
            catch (Exception ex)
            {
                string msg = "Failure during dummy WebEvent Geneartion";
                if (rawEvent != null)
                    msg = msg + " from rawEvent: " + rawEvent.ToString();

                logger.ErrorException(msg, ex);
            }
        }

        public void HandleProcessedRawEvent(Collection<WebEvent> generatedEvents)
        {
            foreach (WebEvent webEvent in generatedEvents)
            {
                webActionGenerator.Process(webEvent);
            }
        }

        private void SetTimer(WebRawEvent rawEvent)
        {
            // Example: with a 500 ms double-click time and an event 150 ms old, the timer fires in
            // 500 + 100 - 150 = 450 ms.
            double milliseconds = SystemInformation.DoubleClickTime + 100 - DateTime.Now.Subtract(rawEvent.EventDateTime).TotalMilliseconds;
            if (milliseconds > 0)
            {
                if (clearEventThreadTimer == null)
                {
                    // Period -1 makes the timer one-shot; the single timer is reused, so a newer
                    // click's deadline replaces an older one not yet fired.
                    clearEventThreadTimer = new System.Threading.Timer(AddClearDoubleClickMessage, null, (long)milliseconds, -1);
                }
                else
                {
                    clearEventThreadTimer.Change((long)milliseconds, -1);
                }
            }
            else
            {
                // Deadline already passed, so the clear is queued at once on the calling thread.
                AddClearDoubleClickMessage(null);
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread when the timer fires, or directly from SetTimer.
        /// </summary>
        private void AddClearDoubleClickMessage(Object state)
        {
            if (clearEventThreadTimer != null)
            {
                // Disarms the timer so it fires no more until SetTimer arms it again.
                clearEventThreadTimer.Change(-1, -1);
            }
            WebRawEvent rawEvent = new WebRawEvent()
            {
                RawEventType = EventListenerConsts.CLEAR_MOUSE_EVENTS,
                EventDateTime = DateTime.Now
            };
            // Put on the raw-event queue given to the constructor rather than processed here.
            webRawEventQueue.Enqueue(rawEvent);
        }
    }
}
