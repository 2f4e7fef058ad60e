using System.Text.Json.Serialization;

namespace TelraVan.Player.FeatureFlags
{
    /// <summary>
    /// Represents a single feature flag with its name and enabled state.
    /// </summary>
    public class FeatureFlag
    {
        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        public required string FeatureName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the feature is enabled.
        /// </summary>
        [JsonPropertyName("enable")]
        public bool Enabled { get; set; }
    }
}
