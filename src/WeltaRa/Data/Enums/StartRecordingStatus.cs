/*
 * Start statuses numbered implicitly from 0, so an unset value reads SUCCESS rather than a
 * failure.
 */
namespace WeltaRa.Data.Enums
{
    public enum StartRecordingStatus
    {
        SUCCESS,
        SAP_FAILED,
        ORACLE_FAILED,
        UD_FAILED,
        GENERAL_FAILURE,
        ADVANCE_BROWSER_RECORDER_CONNECTION_ERROR,
        RECORDER_ENGINE_INIT_ERROR,
        NoActivityRecorderProcessDetected
    }
}
