/*
 * Parses a JSON string into a ScriptRunResult using Json.NET with its default settings and no
 * custom converters.
 */
using Newtonsoft.Json;
using TelraVan.Player.ScriptRunResult;
using PlayerLogic.Interfaces;

namespace PlayerLogic
{
    public class ScriptRunResultDeserializer : IScriptRunResultDeserializer
    {
        public ScriptRunResult Deserialize(string runResultStr)
        {
            return JsonConvert.DeserializeObject<ScriptRunResult>(runResultStr);
        }
    }
}
