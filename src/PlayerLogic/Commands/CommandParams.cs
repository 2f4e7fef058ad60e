/*
 * Base for command parameter objects that fills its own public properties from script variables by
 * reflection. This constructor runs before any derived constructor body, so derived classes only
 * declare properties whose names match variable names and let this code assign them. Anything a
 * derived constructor sets afterwards, such as the popup type, overrides what was assigned here.
 * Each variable is resolved to text, parsed according to its declared type and written to the
 * property of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelraVan.Interfaces.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// common params for all the command types
    /// </summary>
    public class CommandParams
    {
        /// <summary>
        /// When inheriting this class through a command, make sure when new your inherting class always invoke base constructor with all the parameters!
        /// </summary>
        /// <param name="playParameters"></param>
        /// <param name="variables"></param>
        protected CommandParams(IPlayParameters playParameters, IEnumerable<PlayableScriptVariable> variables)
        {
            // GetType returns the runtime derived type, so the map holds the subclass's public
            // instance properties keyed by exact, case-sensitive name.
            Dictionary<string, PropertyInfo> propertyInfos = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).ToDictionary(prop => prop.Name);
            foreach (PlayableScriptVariable variable in variables)
            {
                // Only plain variables without a cached CalculatedValue are resolved here;
                // expressions and already resolved variables keep what they hold.
                if (variable.IsExpression == false && variable.CalculatedValue == null)
                {
                    variable.CalculatedValue = playParameters.ReplaceVariableParameters(variable.Value, variable.IsExpression);
                }

                switch (variable.TypeAsEnum)
                {
                    case PlayableScriptVariableType.INT:
                        int intValue;
                        // A variable named Seconds with final value "5" sets the int property to
                        // 5, while "5s" or an empty value throws ArgumentException. A variable
                        // name with no matching property throws KeyNotFoundException from the
                        // dictionary lookup.
                        if (false == int.TryParse(variable.FinalValue, out intValue))
                        {
                            throw new ArgumentException(string.Format("Invalid parameter, press numeric value"));
                        }
                        propertyInfos[variable.Name].SetValue(this, intValue, null);
                        break;
                    case PlayableScriptVariableType.BOOLEAN:
                        bool boolValue;
                        if (false == bool.TryParse(variable.FinalValue, out boolValue))
                        {
                            throw new ArgumentException(string.Format("Invalid parameter, press boolean value"));
                        }
                        propertyInfos[variable.Name].SetValue(this, boolValue, null);
                        break;
                    case PlayableScriptVariableType.STRING:
                        propertyInfos[variable.Name].SetValue(this, variable.FinalValue, null);
                        break;
                    default:
                        throw new ArgumentException("Invalid parameter, variable type not supported");
                }
            }
        }
    }
}
