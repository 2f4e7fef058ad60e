namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Represents the playable script web action type.
    /// <remark>All instruction WEB action types are place here so if we would like to identify type of WEB action we can do it
    /// using this single Enum.</remark>
    /// </summary>
    public enum PlayableScriptWebActionType
    {
        /// <summary>
        /// Web actions that playback can perform.
        /// </summary>
        ENTER,

        CLICK,

        /// <summary>
        /// TAB here means the Tab key, not a browser tab.
        /// </summary>
        TAB,

        KEY,

        SELECT,

        /// <summary>
        /// The action performs no operation but keeps its place in the step.
        /// </summary>
        DO_NOTHING
    }
}
