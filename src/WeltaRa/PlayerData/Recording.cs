/*
 * Pairs the system-specific part of a recording, such as SapRecording or OracleRecording, with a
 * model-specific part such as CyvovelLegacyRecording or CyvovelTMRecording. Both come in through
 * the constructor and can be replaced later through their setters.
 */
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
    public class Recording {

        private RecordingStage stage;
        public RecordingStage RecordingStage { get; set; }

        private int appendingScenarioId;
        public ISystemSpecificRecording SystemSpecificRecording { get; set; }
        public IModelSpecificRecording ModelSpecificRecording { get; set; }

        public Recording(ISystemSpecificRecording systemSpecificRecording, IModelSpecificRecording modelSpecificRecording) {
            SystemSpecificRecording = systemSpecificRecording;
            ModelSpecificRecording = modelSpecificRecording;
        }
    }
}
