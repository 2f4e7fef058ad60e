/*
 * Chooses which step context class to create while reading JSON: a SAP context for contextType
 * SAP, the base context otherwise.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeltaRa.Json;
using System;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Send context type for instruction's context.
    /// </summary>
    public class PlayableScriptStepContextConverter : JsonCreationConverter<PlayableScriptStepContext>
    {
        protected override PlayableScriptStepContext Create(Type objectType, JObject jObject)
        {
            // An empty JSON object gives an empty type and a base context; a non-empty one must
            // hold contextType, or indexing yields null and ToString throws.
            String type = jObject.Count > 0 ? jObject["contextType"].ToString() : string.Empty;
            if (String.IsNullOrEmpty(type))
            {
                return new PlayableScriptStepContext();
            }
            // Enum.Parse throws on a name outside StepContextType; any other valid value gives the
            // base context.
            if ((StepContextType)Enum.Parse(typeof(StepContextType), type) == StepContextType.SAP)
            {
                return new PlayableScriptSapStepContext();
            }
            return new PlayableScriptStepContext();
        }
    }
}
