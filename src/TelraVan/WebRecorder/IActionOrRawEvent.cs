namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Marks what the recorder accepts on its queue: a raw browser event or a finished action.
    /// </summary>
    public interface IActionOrRawEvent
    {
    }
}
