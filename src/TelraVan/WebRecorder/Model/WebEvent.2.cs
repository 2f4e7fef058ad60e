/*
 * One recorded web event, holding its type, raw browser data, application details and dummy
 * reason; ToString prints empty text when there is no raw event.
 */
using TelraVan.WebRecorder.Context;

namespace TelraVan.WebRecorder.Model
{
    public class WebEvent
    {
        public WebEventType EventType { get; set; }
        public WebRawEvent RawEvent { get; set; }
        public ApplicationDetails AppDetails { get; set; }
        public DummyReason DummyReason { get; set; }
        public bool IsStopEventNeedToBeIgnored { get; set; }

        public override string ToString()
        {
            return string.Format("WebEvent with RawEvent: {0}", RawEvent != null ? RawEvent.ToString() : "");
        }
    }
}
