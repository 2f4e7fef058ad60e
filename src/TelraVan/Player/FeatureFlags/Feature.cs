/*
 * Enumerates the features whose enabled state the feature flag service reports.
 */
namespace TelraVan.Player.FeatureFlags
{
    public enum Feature
    {
        ImprovedAiFallbackProcessing,
        PreCaptureRecordingData,
        LOCOTA_UseSingleS3Connection,
        Locota_convertSrToScript,
        Locota_usePlaywright,
        Locota_enableResolver,
    }
}
