/*
 * Keeps a name-to-value store of play parameters and substitutes them into text wherever they
 * appear as <name>. Names are trimmed on add, get and remove, so " city " and "city" refer to the
 * same entry, and adding an existing name replaces its value and format. Substitution finds every
 * <...> token with a regex, looks each name up, formats the value through the date formatter and,
 * in expression mode, wraps plain text values in single quotes. The whole store can be serialized
 * to JSON and merged back from JSON, with incoming entries overwriting same-named ones.
 */
namespace PlayerLogic
{
    #region using

    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using NLog;
    using Newtonsoft.Json;
    using TelraVan.Interfaces.Player;
    using TelraVan.Player.PlayParameter;

    #endregion using

    public class PlayParameters : IPlayParameters
    {
        /// <summary>
        /// Lookbehind and lookahead keep the brackets out of the match, so "a &lt;x&gt; b
        /// &lt;y&gt;" yields the names "x" and "y"; a name needs at least one character and cannot
        /// contain '&gt;'.
        /// </summary>
        private const string FindParametersRegexExpression = @"(?<=<)([^>]+)(?=>)";
        private const string ParameterPrefix = "<";
        private const string ParameterSuffix = ">";
        private const string ParameterSyntaxFormat = "{0}{1}{2}";
        /// <summary>
        /// Five slots build the quoted token form, quote, prefix, name, suffix, quote, giving
        /// '&lt;name&gt;'.
        /// </summary>
        private const string ParameterSyntaxFormatWithSingleQuote = "{0}{1}{2}{3}{4}";

        #region Logger                                                              

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        private readonly Dictionary<string, PlayParameterValue> parameters;

        #endregion

        public PlayParameters()
        {
            this.parameters = new Dictionary<string, PlayParameterValue>();
        }

        public PlayParameterValue GetParameter(string name)
        {
            // Returns null when the name is absent; name must not be null because Trim is called
            // on it.
            name = name.Trim();
            if (this.parameters.ContainsKey(name))
            {
                return this.parameters[name];
            }

            return null;
        }

        public void AddParameterNoFormat(string name, string value, bool isWebDate)
        {
            // Sets IsWebDate on the stored instance returned by AddParameter, after the format has
            // been forced to null.
            AddParameter(name, value, null).IsWebDate = isWebDate;
        }

        public void AddParameter(string name, string value)
        {
            AddParameter(name, value, TryFindFormat(value));
        }

        public PlayParameterValue AddParameter(string name, string value, string format)
        {
            name = name.Trim();
            if (this.parameters.ContainsKey(name))
            {
                logger.Info(string.Format(
                    "Parameter with the same key was already added. overriding parameter value. param name: {0}, param old value: {1}, param new value: {2}",
                    name, this.parameters[name], value));

                // A fresh object replaces the old one, so flags such as IsWebDate set on the
                // previous value are not carried over.
                this.parameters[name] = new PlayParameterValue
                {
                    Value = value,
                    Format = format,
                };
            }
            else
            {
                logger.Info(string.Format("Adding new parameter. param name: {0}, param value: {1}", name, value));
                this.parameters.Add(name, new PlayParameterValue
                {
                    Value = value,
                    Format = format
                });
            }

            // Returns the stored instance so callers can set extra properties on it, as
            // AddParameterNoFormat does.
            return this.parameters[name];
        }

        /// <summary>
        /// This method will return the format of the received textValue, if the value is actually a date format
        /// otherwise, it will return null.
        /// </summary>
        /// <param name="value"> this value will be checked if contains a date, if so, retrieves columnFormat</param>
        /// <returns></returns>
        private string TryFindFormat(string value)
        {
            return PlayerDateFormatter.TryFindFormatForValue(value);
        }

        public void RemoveParameter(string name)
        {
            name = name.Trim();
            if (this.parameters.ContainsKey(name))
            {
                logger.Info(string.Format("Removing parameter. param name: {0}, param value: {1}",
                     name, this.parameters[name]));
                this.parameters.Remove(name);
            }
        }

        public string ReplaceVariableParameters(string variableValue, bool isExpression)
        {
            // The list of date values in use is thrown away; only the substituted text is
            // returned.
            return this.ReplaceVariableParameters(variableValue, new List<string>(), isExpression).Item1;
        }

        public System.Tuple<string, bool> ReplaceVariableParameters(string variableValue, List<string> dateParametersInUse, bool isExpression)
        {
            // Returns the substituted text and whether any token named a known parameter. Tokens
            // with unknown names are left in place, and the formatted value of each date parameter
            // is appended to the caller's list.
            var containedParams = GetContainedParametersFromString(variableValue);
            var formattedVariableValue = new StringBuilder(variableValue);
            bool isReplacingParametersInValue = false;
            foreach (var param in containedParams)
            {
                var paramName = (param as Match).Value;
                var paramValue = GetParameterOrDefaultObject(paramName);

                if (paramValue != null)
                {
                    isReplacingParametersInValue = true;
                    var formattedParamValue = GetFormattedValue(paramValue);
                    // In expression mode text values become string literals: a parameter city
                    // holding Paris becomes 'Paris', while date, web date and numeric values stay
                    // unquoted.
                    if (isExpression && (!paramValue.IsDate && !paramValue.IsWebDate && !paramValue.IsNumeric))
                    {
                        //don't wrap with quotes expressions that already wrapped with quotes
                        if (!formattedParamValue.StartsWith("'") || !formattedParamValue.EndsWith("'"))
                        {
                            formattedParamValue = $"'{formattedParamValue}'";
                        }
                        
                    }

                    // The quoted form is replaced first, so "x == '<city>'" becomes "x == 'Paris'"
                    // rather than "x == ''Paris''"; StringBuilder.Replace changes every
                    // occurrence, so a repeated token is handled on its first match.
                    formattedVariableValue.Replace(GetParameterNameWithParenthesisAndSingleQuote(paramName), formattedParamValue);
                    formattedVariableValue.Replace(GetParameterNameWithParenthesis(paramName), formattedParamValue);

                    // Only IsDate values are recorded here; web dates are not added to the list.
                    if (paramValue.IsDate)
                    {
                        dateParametersInUse.Add(formattedParamValue);
                    }
                }
            }

            return new System.Tuple<string, bool>(formattedVariableValue.ToString(), isReplacingParametersInValue);
        }

        public bool IsContainsParameters(string variableValue)
        {
            // True for any <...> token, whether or not a parameter with that name exists.
            return Regex.Matches(variableValue, FindParametersRegexExpression).Count > 0;
        }

        public string GetSerializedParameters()
        {
            // Serializes the whole dictionary keyed by the trimmed names, in the shape
            // DeserializeAndAddParameters reads back.
            return JsonConvert.SerializeObject(parameters);
        }

        public void DeserializeAndAddParameters(string parametersStr)
        {
            // Null or empty input leaves the store unchanged.
            if (string.IsNullOrEmpty(parametersStr))
            {
                return;
            }

            try
            {
                var paramsDic = JsonConvert.DeserializeObject<Dictionary<string, PlayParameterValue>>(parametersStr);
                AddParameters(paramsDic);
            }
            catch (System.Exception e)
            {
                // Errors are logged and swallowed; entries added before the failure stay in the
                // store.
                logger.ErrorException("Something went wrong while trying to deserialize server parameters json and add them to the player's PlayParameters", e);
            }
        }

        private PlayParameterValue GetParameterOrDefaultObject(string paramName)
        {
            return GetParameter(paramName);
        }

        private string GetParameterNameWithParenthesis(string paramName)
        {
            return string.Format(ParameterSyntaxFormat, ParameterPrefix, paramName, ParameterSuffix);
        }

        private string GetParameterNameWithParenthesisAndSingleQuote(string paramName)
        {
            return string.Format(ParameterSyntaxFormatWithSingleQuote, "'", ParameterPrefix, paramName, ParameterSuffix, "'");
        }

        private MatchCollection GetContainedParametersFromString(string stringToFindParamsIn)
        {
            return Regex.Matches(stringToFindParamsIn, FindParametersRegexExpression);
        }

        private void AddParameters(Dictionary<string, PlayParameterValue> paramsDic)
        {
            foreach (var pair in paramsDic)
            {
                // Only Value and Format are taken from each entry, since AddParameter builds a new
                // value object from those two alone.
                AddParameter(pair.Key, pair.Value.Value, pair.Value.Format);
            }
        }

        private string GetFormattedValue(PlayParameterValue paramValue)
        {
            var dateFormatter = new PlayerDateFormatter();
            return dateFormatter.GetPlayParameterFormattedDate(paramValue);
        }
    }
}
