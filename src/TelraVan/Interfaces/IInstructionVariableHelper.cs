/*
 * Declares a lookup of a named variable's string value for an instruction.
 */
using TelraVan.Player.PlayableScript;

namespace TelraVan.Interfaces
{
    public interface IInstructionVariableHelper
    {
        string GetVariableValue(PlayableScriptBaseInstruction instruction, string variableName);
    }
}
