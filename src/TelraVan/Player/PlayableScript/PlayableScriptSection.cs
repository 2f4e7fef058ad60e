/*
 * Section of a playable script: title, description, index, recording type and its ordered steps.
 * It links to neighbouring sections through Previous and Next and exposes the common object
 * interface.
 */
using TelraVan.Interfaces.Player;
using WeltaRa.Data.Enums;
using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]    
    public class PlayableScriptSection : IPlayableScriptObject, IPlayableScriptCommonData
    {
        public PlayableScriptSection PreviousSection { get; set; }
        public PlayableScriptSection NextSection { get; set; }

        /// <summary>
        /// Index and SectionIndex are the same value.
        /// </summary>
        public int Index { get => SectionIndex; set => SectionIndex = value; }
        /// <summary>
        /// Previous and Next use "as", so assigning any object that is not a section stores null
        /// instead of throwing.
        /// </summary>
        public IPlayableScriptObject Previous { get => PreviousSection; set => PreviousSection = value as PlayableScriptSection; }
        public IPlayableScriptObject Next { get => NextSection; set => NextSection = value as PlayableScriptSection; }
        /// <summary>
        /// A plain property, unlike the typed Previous and Next.
        /// </summary>
        public IPlayableScriptObject Parent { get; set; }

        public string Uid { get; set; }
        public int SectionIndex { get; set; }
        public bool SectionAddedManually { get; set; }
        public string SectionTitle { get; set; }
        public string SectionDescription { get; set; }

        public bool SectionDescriptionEdited { get; set; }

        public List<PlayableScriptStep> Steps { get; set; }
        public RecordingSystemType RecordingType { get; set; }
    }
}
