/*
 * Turns a run-result string into a ScriptRunResult object.
 */
using TelraVan.Player.ScriptRunResult;

namespace PlayerLogic.Interfaces
{
    public interface IScriptRunResultDeserializer
    {
        ScriptRunResult Deserialize(string runResultStr);
    }
}
