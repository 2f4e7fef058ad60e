using System;
using Jint;
using WeltaRa.Interfaces;

namespace WeltaRa.Utils
{
    /// <summary>
    /// IScriptEngine over Jint. Values set stay defined for later scripts, and a value read
    /// back is the script's value as a .NET object (numbers as Double, undefined as null). A
    /// script that fails to parse or throws fails with an ApplicationException.
    /// </summary>
    public class JintScriptEngine : IScriptEngine
    {
        private readonly Engine engine = new Engine();

        public void Execute(String scriptStr)
        {
            try
            {
                engine.Execute(scriptStr);
            }
            catch (Exception e) when (!(e is ApplicationException))
            {
                throw new ApplicationException("Script failed: " + e.Message, e);
            }
        }

        public Object GetValue(String propertyName)
        {
            return engine.GetValue(propertyName).ToObject();
        }

        public void SetValue(String name, Double value)
        {
            engine.SetValue(name, value);
        }

        public void SetValue(String name, Boolean value)
        {
            engine.SetValue(name, value);
        }

        public void SetValue(String name, Object value)
        {
            engine.SetValue(name, value);
        }

        public void SetValue(String name, String value)
        {
            engine.SetValue(name, value);
        }
    }
}
