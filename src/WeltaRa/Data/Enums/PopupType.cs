/*
 * Four popup kinds, numbered implicitly; INPUT is 0 and the default.
 */
namespace WeltaRa.Data.Enums
{
    public enum PopupType
    {
        INPUT,
        OUTPUT,
        NOTIFICATION,
        ALERT
    }
}
