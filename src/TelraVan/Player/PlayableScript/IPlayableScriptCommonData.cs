/*
 * Declares a settable string Uid shared by playable script data objects.
 */
using Newtonsoft.Json;
using TelraVan.Extensions;
using TelraVan.WebRecorder.Model;

namespace TelraVan.Player.PlayableScript
{
    public interface IPlayableScriptCommonData
    {
        string Uid { get; set; }
    }
}
