/*
 * Lists the kinds of recorded web event. The six members from UserAction (0) to FieldGrouping (5)
 * are the only distinct values, and every later name is an alias of one of them.
 */
namespace TelraVan.WebRecorder.Model
{
    public enum WebEventType
    {
        UserAction,
        Message,
        WebNavigation,
        ExpectedWindow,
        Stop,
        FieldGrouping,
        SystemMessage = Message,
        NavigationEnd = WebNavigation,
        NavigationStart = ExpectedWindow,
        NavigationStop = Stop,
        FieldsGrouping = FieldGrouping,
        /// <summary>
        /// CLOSE_WINDOW_EVENT and LAST_WINDOW_EVENT both equal ExpectedWindow, which is 3.
        /// STOP_EVENT equals Stop, which is 4.
        /// </summary>
        CLOSE_WINDOW_EVENT = NavigationStart,
        LAST_WINDOW_EVENT = NavigationStart,
        STOP_EVENT = NavigationStop
    }
}
