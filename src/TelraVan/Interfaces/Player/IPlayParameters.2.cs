/*
 * Declares a named store of play parameters. Values can be added with a format, with no format
 * (flagged as a web date or not), or with neither, and can be looked up or removed by name. String
 * values can be checked for parameters and have them replaced, optionally as an expression. The
 * whole set can be written out as one string and read back from one.
 */
using TelraVan.Player.PlayParameter;
using System;
using System.Collections.Generic;

namespace TelraVan.Interfaces.Player
{
    public interface IPlayParameters
    {
        PlayParameterValue GetParameter(String name);

        void AddParameterNoFormat(String name, string value, bool isWebDate);

        PlayParameterValue AddParameter(String name, String value, string format);

        void AddParameter(String name, String value);

        void RemoveParameter(String name);

        string ReplaceVariableParameters(String variableValue, bool isExpression);

        /// <summary>
        /// Unlike the overload above, this one also takes a list of parameter names and returns the
        /// replaced string paired with a bool.
        /// </summary>
        Tuple<string, bool> ReplaceVariableParameters(String variableValue, List<String> foundedParameters, bool isExpression);

        bool IsContainsParameters(String variableValue);

        string GetSerializedParameters();

        void DeserializeAndAddParameters(string parametersStr);
    }
}
