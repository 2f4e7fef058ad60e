using Newtonsoft.Json.Converters;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Reads and writes the enum by member name, as stored scripts hold it.
    /// </summary>
    public class PlayableScriptMustBeRunWithConverter : StringEnumConverter
    {
    }
}
