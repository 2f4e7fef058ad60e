using System.Collections.Generic;
using CyvovelAI.Interfaces;
using TelraVan.Player.FeatureFlags;

namespace TelraVan.Player.ApplicationUserData
{
    /// <summary>
    /// Application-specific user data model containing AI access level, feature flags, and other application-specific properties.
    /// </summary>
    public class ApplicationUserData : WeltaRa.Model.UserData, IApplicationUserData
    {
        /// <summary>
        /// Gets or sets the AI access level for the user.
        /// </summary>
        public AiAccessLevel? AiAccessLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Playwright should be used for certain automation tasks.
        /// </summary>
        public bool UsePlaywright { get; set; }

        /// <summary>
        /// Gets or sets the feature flags for the application.
        /// </summary>
        public IEnumerable<FeatureFlag> FeaturesFlags { get; set; } = [];
    }
}
