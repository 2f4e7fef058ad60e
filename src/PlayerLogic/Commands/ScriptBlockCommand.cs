/*
 * Runs a JavaScript block against the current play parameters and writes their values back.
 * Execute creates a new script engine and copies every play parameter into it as a global named
 * cyvovelVars_ plus the key. It then rewrites cyvovelVars. in the script text to that form and
 * registers httpGet and httpPost helpers. Finally it runs the script and reads each parameter key
 * back into the play parameters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.Interfaces;
using WeltaRa.Utils;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// runs a js script
    /// </summary>
    public class ScriptBlockCommand : BaseCommand
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Script authors write cyvovelVars.name, which the rewrite turns into the global
        /// cyvovelVars_name that holds the parameter.
        /// </summary>
        private const string CYVOVEL_VARS_PREFIX_LEGAL = "cyvovelVars_";
        private const string CYVOVEL_VARS_PREFIX_FROM_USER = "cyvovelVars.";

        private WeltaRa.Interfaces.IScriptEngine jsEngine;

        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            if (commandParams is ScriptBlockCommandParams)
            {
                ScriptBlockCommandParams scriptBlockCommandParams = commandParams as ScriptBlockCommandParams;
                jsEngine = WeltaRa.Utils.JSengineFactory.Instance.createScriptEngine();
                storePlayParamsInJSCode(scriptBlockCommandParams, jsEngine);
                // The replacement is plain text substitution over the whole script, so it also
                // applies inside string literals and comments.
                scriptBlockCommandParams.JSScript = fixCyvovelVarsNaming(scriptBlockCommandParams.JSScript);
                jsEngine.SetValue("httpGet", new Func<string, string>(WeltaRa.Utils.JSengineFactory.Instance.httpGet));
                jsEngine.SetValue("httpPost", new Func<string, string, string>(WeltaRa.Utils.JSengineFactory.Instance.httpPost));

                try
                {
                    jsEngine.Execute(scriptBlockCommandParams.JSScript);
                }
                catch (System.ApplicationException e)
                {
                    Logger.ErrorException(e.Message, e);
                    return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
                }

                getPlayParamsFromJSCode(scriptBlockCommandParams, jsEngine);

                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }

            return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
        }

        private string fixCyvovelVarsNaming(string jsScript)
        {
            return jsScript.Replace(CYVOVEL_VARS_PREFIX_FROM_USER, CYVOVEL_VARS_PREFIX_LEGAL);
        }

        private void storePlayParamsInJSCode(ScriptBlockCommandParams scriptBlockCommandParams, WeltaRa.Interfaces.IScriptEngine engine)
        {
            // Values that parse as int become doubles, e.g. "007" is stored as 7 and "-3" as -3,
            // so leading zeros are lost; text outside the int range such as "3000000000" stays a
            // string.
            Dictionary<String, TelraVan.Player.PlayParameter.PlayParameterValue> playParams = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<String, TelraVan.Player.PlayParameter.PlayParameterValue>>(scriptBlockCommandParams.playParameters.GetSerializedParameters());

            foreach (KeyValuePair<string, TelraVan.Player.PlayParameter.PlayParameterValue> item in playParams)
            {
                int intVal;
                if (int.TryParse(item.Value.Value, out intVal))
                {
                    engine.SetValue(CYVOVEL_VARS_PREFIX_LEGAL + item.Key, (double)intVal);
                }
                else
                {
                    engine.SetValue(CYVOVEL_VARS_PREFIX_LEGAL + item.Key, item.Value.Value);
                }
            }
        }

        private void getPlayParamsFromJSCode(ScriptBlockCommandParams scriptBlockCommandParams, WeltaRa.Interfaces.IScriptEngine engine)
        {
            // Only keys present in the play parameters are read back, so globals the script
            // creates under new names are dropped; each value is stored via its ToString.
            Dictionary<String, TelraVan.Player.PlayParameter.PlayParameterValue> playParams = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<String, TelraVan.Player.PlayParameter.PlayParameterValue>>(scriptBlockCommandParams.playParameters.GetSerializedParameters());
            foreach (KeyValuePair<string, TelraVan.Player.PlayParameter.PlayParameterValue> item in playParams)
            {
                var getValue = engine.GetValue(CYVOVEL_VARS_PREFIX_LEGAL + item.Key);
                scriptBlockCommandParams.playParameters.AddParameter(item.Key, getValue.ToString());
            }
        }
    }


    public class ScriptBlockCommandParams : CommandParams
    {
        public string JSScript { get; set; }
        public TelraVan.Interfaces.Player.IPlayParameters playParameters { get; set; }

        public ScriptBlockCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters,
            List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
            // Kept so the command can read and update the play parameters; assigned after the base
            // constructor has filled the other properties, such as JSScript.
            this.playParameters = playParameters;
        }
    }
}
