/*
 * Declares feature flag storage: a whole set is loaded, single features are overridden locally,
 * and flags are queried or listed.
 */
using System.Collections.Generic;

namespace TelraVan.Player.FeatureFlags
{
    public interface IFeatureFlagService
    {
        void SetFlags(IEnumerable<FeatureFlag> featuresFlags);
        void SetLocalFlag(Feature feature, bool enabled);
        bool IsEnabled(Feature featureName);
        List<FeatureFlag> GetAllFlags();
    }
}
