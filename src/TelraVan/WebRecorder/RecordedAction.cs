namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Base of the actions a recorder hands on through its action queue.
    /// </summary>
    public class RecordedAction : IActionOrRawEvent
    {
    }
}
