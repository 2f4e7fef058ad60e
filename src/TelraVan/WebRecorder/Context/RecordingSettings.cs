/*
 * Holds one process-wide flag, false by default, in static state.
 */
namespace TelraVan.WebRecorder.Context
{
    public static class RecordingSettings
    {
        public static bool IsNewAUTMode { get; set; } = false;
    }
}
