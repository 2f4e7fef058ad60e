/*
 * Answers whether a Feature is on from two thread-safe maps. One map is filled by SetFlags from
 * received FeatureFlag entries, and the other is set one feature at a time by SetLocalFlag.
 * IsEnabled checks received flags first, then local ones, and falls back to false. GetAllFlags
 * merges both maps, and received values win.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NLog;
using TelraVan.Player.FeatureFlags;
using WeltaRa.Log;

namespace TelraVan.Player.FeatureFlags
{
    /// <summary>
    /// Service for managing feature flags.
    /// </summary>
    public class FeatureFlagService : IFeatureFlagService
    {
        /// <summary>
        /// Replaced as a whole on each SetFlags; an entry here hides any _localFlags entry for the
        /// same feature.
        /// </summary>
        private readonly ConcurrentDictionary<Feature, bool> _featureFlags = new ConcurrentDictionary<Feature, bool>();
        /// <summary>
        /// Untouched by SetFlags, so local values stay in effect for features the received list
        /// does not name.
        /// </summary>
        private readonly ConcurrentDictionary<Feature, bool> _localFlags = new ConcurrentDictionary<Feature, bool>();

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <inheritdoc/>
        public void SetLocalFlag(Feature feature, bool enabled)
        {
            // The indexer overwrites any earlier value, so the last call wins.
            _localFlags[feature] = enabled;
        }

        /// <inheritdoc/>
        public void SetFlags(IEnumerable<FeatureFlag> featuresFlags)
        {
            // The map is cleared before the null check, so SetFlags(null) drops every received
            // flag and only local ones remain.
            _featureFlags.Clear();
            if (featuresFlags == null)
            {
                return;
            }

            foreach (var flag in featuresFlags)
            {
                // Parsing ignores case.
                if (Enum.TryParse(flag.FeatureName, true, out Feature feature))
                {
                    // TryAdd keeps the first entry, so a later duplicate name is dropped with no
                    // log.
                    _featureFlags.TryAdd(feature, flag.Enabled);
                }
                else
                {
                    Logger.Warn(LogCyvovelContext.Player, $"Unknown feature flag received: '{flag.FeatureName}'");
                }
            }

            // Uses IsEnabled, so the log shows the effective value of every Feature member, local
            // flags included.
            var allFlags = Enum.GetValues(typeof(Feature)).Cast<Feature>().Select(f => $"{f}={IsEnabled(f)}");
            Logger.Info(LogCyvovelContext.Player, $"Feature flags state: {string.Join(", ", allFlags)}");
        }

        /// <inheritdoc/>
        public bool IsEnabled(Feature featureName)
        {
            if (_featureFlags.TryGetValue(featureName, out bool enabled))
            {
                return enabled;
            }

            if (_localFlags.TryGetValue(featureName, out bool localEnabled))
            {
                return localEnabled;
            }

            return false;
        }

        /// <inheritdoc/>
        public List<FeatureFlag> GetAllFlags()
        {
            var flags = new Dictionary<Feature, bool>();

            foreach (var kvp in _localFlags)
            {
                flags[kvp.Key] = kvp.Value;
            }

            // Runs after the local loop so received values overwrite; with local X=true and
            // received X=false the result lists X=false.
            foreach (var kvp in _featureFlags)
            {
                flags[kvp.Key] = kvp.Value;
            }

            return flags.Select(kvp => new FeatureFlag
            {
                FeatureName = kvp.Key.ToString(),
                Enabled = kvp.Value,
            }).ToList();
        }
    }
}
