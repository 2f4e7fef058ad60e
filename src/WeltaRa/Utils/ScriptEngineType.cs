/*
 * Script engine choice: UNKNOWN as the zero default, or JINT.
 */
namespace WeltaRa.Utils
{
    public enum ScriptEngineType
    {
        UNKNOWN,
        JINT
    }
}
