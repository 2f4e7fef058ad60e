/*
 * Defines the XML-serializable root of a playable script, holding its uid, test name, recording
 * types, sections and plugin types, plus an extension that groups engine types.
 */
using System.Collections.Generic;
using WeltaRa.Data.Enums;
using System.Xml.Serialization;

namespace TelraVan.Player.PlayableScript
{
    public static class EngineTypeExtensions
    {
        /// <summary>
        /// Returns true only for MANUAL and UNIVERSAL_DOCUMENTOR; every other EngineTypes value
        /// gives false.
        /// </summary>
        public static bool IsManualEngine(this EngineTypes engineType)
        {
            return engineType.Equals(EngineTypes.MANUAL) || engineType.Equals(EngineTypes.UNIVERSAL_DOCUMENTOR);
        }
    }

    [System.Serializable]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "PlayableScript")]
    [XmlType(TypeName = "PlayableScript")]
    public class PlayableScript : IPlayableScriptCommonData
    {
        public string Uid { get; set; }
        public string TestName { get; set; }
        public List<RecordingSystemType> RecordingTypes { get; set; }
        public List<PlayableScriptSection> Sections { get; set; }
        /// <summary>
        /// Because this is a HashSet, adding the same plugin type twice keeps one entry.
        /// </summary>
        public HashSet<PlayableScriptPluginType> PluginTypes { get; set; }
    }
}
