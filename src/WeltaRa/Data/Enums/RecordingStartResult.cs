/*
 * Start outcomes where a zero default reads FAILED_UNKNOWN, and the unnumbered last member becomes
 * 5.
 */
namespace WeltaRa.Data.Enums
{
    public enum RecordingStartResult
    {
        FAILED_UNKNOWN = 0,
        SUCCEEDED = 1,
        FAILED_ZP_RECORD_NOT_DEFINED = 2,
        FAILED_NO_AUTH = 3,
        S_GUI_NO_AUTH = 4,
        UserNotAuthorizedToRunTransition
    }
}
