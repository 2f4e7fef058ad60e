namespace SapGuiConnector
{
    /// <summary>
    /// The session event being handled or written at the moment; NONE between events.
    /// </summary>
    enum CurrentEvent
    {
        NONE,
        START_REQUEST,
        END_REQUEST,
        CHANGE,
        CONTEXT_MENU
    }
}
