namespace TelraVan.Player
{
    /// <summary>
    /// Base of the data sent with a single instruction to play.
    /// </summary>
    public class PlayableInstructionBaseData
    {
    }
}
