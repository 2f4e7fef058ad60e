/*
 * Extends the user data contract with an optional AI access level, a set of feature flags and a
 * flag for using Playwright.
 */
using System.Collections.Generic;
using WeltaRa.Interfaces;
using CyvovelAI.Interfaces;
using TelraVan.Player.FeatureFlags;

namespace TelraVan.Player.ApplicationUserData
{
    public interface IApplicationUserData : IUserData
    {
        AiAccessLevel? AiAccessLevel { get; }

        IEnumerable<FeatureFlag> FeaturesFlags { get; }
        bool UsePlaywright {get;}
    }
}
