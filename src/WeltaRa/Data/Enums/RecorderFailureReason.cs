/*
 * Recorder failure causes with explicit numbers from 0 to 8, so moving lines changes no value. The
 * internal-application-exception member is 0, which is also the enum's default.
 */
namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum RecorderFailureReason
    {
        FAILURE__INTERNAL_APPLICATION_EXCEPTION =0,

        FAILURE__FAILED_TO_INITIALIZE = 1,
        FAILURE__FAILED_TO_START_RECORDING = 2,

        FAILURE__FAILED_TO_STOP_RECORDING = 3,
        FAILURE__RECORDED_SESSION_TERMINATED = 4,

        FAILURE__NO_TRANSACTION_RECORDED = 5,

        FAILURE__ERROR_SAVING_RECORDING = 6,

        FAILURE__FAILED_TO_CONNECT_TO_SYSTEM = 7,
        FAILURE__FAILED_TO_CONNECT_TO_ORACLE = 8
    }
}
