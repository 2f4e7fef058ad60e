/*
 * Declares a store of named play parameters. Values can be added with or without a format, looked
 * up and removed. They can also be substituted into variable text, checked for in text, and
 * serialized to or restored from a string.
 */
using System;
using TelraVan.Player.PlayParameter;
using TelraVan.Player.Variables;

namespace TelraVan.Interfaces.Player
{
    public interface IPlayParameters
    {
        PlayParameterValue GetParameter(string name);
        void AddParameterNoFormat(string name, string value, bool isWebDate);
        PlayParameterValue AddParameter(string name, string value, string format);
        void AddParameter(string name, string value);
        void RemoveParameter(string name);

        Tuple<string, bool> ReplaceVariableParameters(string variableValue, bool isExpression);
        bool IsContainsParameters(string variableValue);

        string GetSerializedParameters();
        void DeserializeAndAddParameters(string parametersStr);

    }
}
