/*
 * Declares a settable integer Index for playable script objects.
 */
namespace TelraVan.Interfaces.Player
{
    public interface IPlayableScriptObject
    {
        int Index { get; set; }
    }
}
