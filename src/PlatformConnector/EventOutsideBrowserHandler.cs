using System;
using EventListener.Common;
using NLog;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;

namespace PlatformConnector
{
    /// <summary>
    /// Handles mouse events that are not on a web page (outside any browser, or on the browser's
    /// tab strip). Pending mouse events of the page are then released once, through a
    /// CLEAR_MOUSE_EVENTS raw event, so the recorder does not wait for a follow-up click on the
    /// same element.
    /// </summary>
    public class EventOutsideBrowserHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly WebEntityQueue<WebRawEvent> webRawEventsQueue;
        private bool isOutsideBrowser;

        public EventOutsideBrowserHandler(WebEntityQueue<WebRawEvent> webRawEventsQueue)
        {
            this.webRawEventsQueue = webRawEventsQueue;
        }

        /// <summary>
        /// The first event outside the browser releases the pending events; the ones after it
        /// change nothing until an event inside the browser is seen again.
        /// </summary>
        public void HandleEventOutsideBrowser()
        {
            if (isOutsideBrowser)
            {
                return;
            }
            isOutsideBrowser = true;
            SendClearMouseEvents();
        }

        /// <summary>
        /// A click that changes the tab leaves the page the pending events belong to.
        /// </summary>
        public void HandelTabChange()
        {
            SendClearMouseEvents();
        }

        public void UpdateEventInsideBrowser()
        {
            isOutsideBrowser = false;
        }

        private void SendClearMouseEvents()
        {
            logger.Debug("Releasing pending mouse events");
            webRawEventsQueue.Enqueue(new WebRawEvent
            {
                RawEventType = EventListenerConsts.CLEAR_MOUSE_EVENTS,
                EventDateTime = DateTime.Now
            });
        }
    }
}
