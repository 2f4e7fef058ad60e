/*
 * A WebRawEvent that also carries capture-into-parameter details.
 */
namespace TelraVan.WebRecorder.Model
{
    public class SpyRawEvent : WebRawEvent
    {
        public CaptureElementIntoParameterInfo CaptureElementIntoParameterInfo { get; set; }
    }
}
