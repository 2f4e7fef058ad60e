/*
 * Runs script text and reads values back by name. It sets named values through four SetValue
 * overloads; an int argument binds to the Double overload.
 */
using System;

namespace WeltaRa.Interfaces
{
    public interface IScriptEngine
    {
        void Execute(String scriptStr);

        Object GetValue(String propertyName);

        void SetValue(String name, Double value);

        void SetValue(String name, Boolean value);

        void SetValue(String name, Object value);
        

        void SetValue(String name, String value);
    }
}
