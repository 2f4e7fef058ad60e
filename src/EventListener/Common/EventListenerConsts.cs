namespace EventListener.Common
{
    /// <summary>
    /// Event type strings of raw events, as the event listener writes them into the cyvovel-event
    /// attribute of the element hit ("mouse:" plus the Windows mouse message name without "WM_",
    /// in lower case), and the attributes and names the listener shares with the recorder.
    /// </summary>
    public static class EventListenerConsts
    {
        public const string MOUSE_PREFIX = "mouse:";
        public const string LEFT_CLICK = "mouse:lbuttondown";
        public const string RIGHT_CLICK = "mouse:rbuttondown";
        public const string DOUBLE_CLICK = "mouse:lbuttondblclk";
        public const string MOUSE_SCROLL = "mouse:mousewheel";
        public const string KEYUP_STR = "keyboardclick";

        /// <summary>
        /// Sent for MouseMessages.WM_MOUSE_CLEAR: drops the mouse events still waiting.
        /// </summary>
        public const string CLEAR_MOUSE_PREFIX = "mouse_clear";
        public const string CLEAR_MOUSE_EVENTS = MOUSE_PREFIX + CLEAR_MOUSE_PREFIX;

        public const string STOP_EVENT = "stop";
        public const string LAST_WINDOW_EVENT = "lastwindow";

        /// <summary>
        /// Tag name of a select element, as the DOM reports it.
        /// </summary>
        public const string SELECT_ELEMENT = "SELECT";

        /// <summary>
        /// Attributes that carry an input's current value and a checkbox's state into the HTML
        /// sent with the event.
        /// </summary>
        public const string CYVOVEL_VALUE = "cyvovel-value";
        public const string CYVOVEL_CHECKED = "cyvovel-checked";

        public const string CHROME_REQUEST_PIPE_NAME = "CyvovelChromeRequestPipe";
    }
}
