/*
 * Session states numbered implicitly, so NO_SESSION is 0 and the default.
 */
namespace WeltaRa.Data.Enums
{
    public enum GuiSessionStatus
    {
        NO_SESSION,
        VALID,
        CLOSED_BY_USER,
        KILLED,
        Disconnected,
        Destroyed,
        READY,
        SUCCESS
    }
}
