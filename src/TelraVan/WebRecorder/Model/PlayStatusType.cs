namespace TelraVan.WebRecorder.Model
{
    /// <summary>
    /// NONE means no playback status has been recorded.
    /// </summary>
    public enum PlayStatusType
    {
        SUCCESS,
        FAIL,
        NONE
    }
}
