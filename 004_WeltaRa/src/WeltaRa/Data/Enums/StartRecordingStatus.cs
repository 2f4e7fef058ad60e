namespace WeltaRa.Data.Enums
{
    public enum StartRecordingStatus
    {
        SUCCESS,
        SAP_FAILED,
        ORACLE_FAILED,
        UD_FAILED,
        GENERAL_FAILURE
    }
}
