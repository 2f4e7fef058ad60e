/*
 * Holds a named script variable with its raw value, type name and calculated value, and works out
 * the value to use and the type as an enum.
 */
using System;
using System.Linq;

namespace TelraVan.Player.PlayableScript
{
    [System.Serializable]
    public class PlayableScriptVariable
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public bool IsExpression { get; set; }
        public bool Editable { get; set; }
        public object Cells { get; set; }
        public string ValueFormat { get; set; }
        public string CalculatedValue { get; set; }
        public bool IsVariableCalculated { get; set; }
        public bool IsAssignToParameter { get; set; }

        /// <summary>
        /// Value is returned only when the variable is neither an expression nor calculated.
        /// Otherwise CalculatedValue is returned even if it is null; for example, IsExpression true
        /// with Value "5" and no calculation yields null.
        /// </summary>
        public string FinalValue
        {
            get {

                if (!IsExpression && !IsVariableCalculated)
                    return Value;
                else
                    return CalculatedValue;
            }            
        }

        /// <summary>
        /// The type name is matched case-insensitively against the enum names; a null or unmatched
        /// Type gives UNKNOWN instead of throwing.
        /// </summary>
        public PlayableScriptVariableType TypeAsEnum
        {
            get
            {
                if(Type != null && Enum.GetNames(typeof(PlayableScriptVariableType)).Any(x => string.Equals(x,Type, StringComparison.InvariantCultureIgnoreCase)))
                    return (PlayableScriptVariableType)Enum.Parse(typeof(PlayableScriptVariableType), Type, true);
                else
                    return PlayableScriptVariableType.UNKNOWN;
            }
        }

        /// <summary>
        /// The doubled braces print as literal braces, giving "{ name : value }". This uses the raw
        /// Value, not FinalValue.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{{ {0} : {1} }}", Name, Value);
        }
    }
}
