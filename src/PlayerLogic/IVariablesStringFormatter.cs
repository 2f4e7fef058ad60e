/*
 * Contract for rendering text that contains variables using their final values, with an optional
 * date format overload.
 */
using System.Collections.Generic;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic
{
    public interface IVariablesStringFormatter
    {
        string FormatWithFinalValue(string variablesText, List<PlayableScriptVariable> variables);

        string FormatWithFinalValue(string variablesText, List<PlayableScriptVariable> variables, string dateFormat);
    }
}
