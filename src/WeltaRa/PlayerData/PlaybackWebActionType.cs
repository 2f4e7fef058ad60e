/*
 * Kinds of web action during playback; UNKNOWN is the zero default.
 */
namespace WeltaRa.PlayerData
{
    public enum PlaybackWebActionType
    {
        UNKNOWN,
        ENTER,
        KEY,
        CLICK,
        SELECT
    }
}
