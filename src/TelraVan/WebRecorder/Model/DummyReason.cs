/*
 * Lists why a web recorder step is a dummy. NONE equals NotDummy, which is 0.
 */
namespace TelraVan.WebRecorder.Model
{
    public enum DummyReason
    {
        NotDummy,
        WebRawEventIframeNotFound,
        ExceptionDuringWebEventGeneration,
        ExceptionDuringWebActionGeneration,
        ExceptionDuringStepGeneration,
        /// <summary>
        /// Members after this one continue counting from 999: FailureOccured is 1000,
        /// SCREENSHOT_FAILURES_AND_OR_OTHER_EXCEPTION is 1001, and so on up to STOP, which is 1006.
        /// </summary>
        Unknown = 999,
        FailureOccured,
        SCREENSHOT_FAILURES_AND_OR_OTHER_EXCEPTION,
        MOUSE_MOVE,
        CHANGE,
        SILVER_LIGHT,
        EXCEPTION_OCCURRED,
        STOP,
        NONE = NotDummy
    }
}
