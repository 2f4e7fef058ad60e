/*
 * Message kinds numbered from 0, so an unset value reads NONE.
 */
namespace WeltaRa.Data.Enums
{
    public enum MessageType
    {
        NONE,
        ERROR,
        WARNING,
        INFO,
        SapAbendMessage
    }
}
