/*
 * Declares the one piece of data scripts share: a settable string Uid.
 */
namespace TelraVan.Player.PlayableScript
{
    public interface IPlayableScriptCommonData
    {
        string Uid { get; set; }
    }
}
