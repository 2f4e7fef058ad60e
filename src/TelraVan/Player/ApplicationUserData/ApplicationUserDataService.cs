/*
 * Keeps one ApplicationUserData instance for the life of the service and spreads changes to it out
 * to the other services. SetUserData copies the incoming fields into that instance. It then sends
 * the access level to IUserAiAccessLevel, the flags to IFeatureFlagService and the incoming object
 * to IUserDataService. UpdateUsePlaywright writes its value both locally and to the settings
 * provider. GetUserData returns the same live instance every time, so callers see later updates.
 */
using NLog;
using CyvovelAI.Interfaces;
using TelraVan.Player.FeatureFlags;
using TelraVan.Interfaces.Player;
using WeltaRa.Interfaces;
using WeltaRa.Log;

namespace TelraVan.Player.ApplicationUserData
{
    /// <summary>
    /// Service for managing application-specific user data operations.
    /// Coordinates between IUserAiAccessLevel, IFeatureFlagService, IPlayerSettingsProvider, and IUserDataService.
    /// </summary>
    public class ApplicationUserDataService : IApplicationUserDataService
    {
        private readonly IUserAiAccessLevel _userAiAccessLevel;
        private readonly IFeatureFlagService _featureFlagService;
        private readonly IPlayerSettingsProvider _playerSettingsProvider;
        private readonly IUserDataService _userDataService;

        /// <summary>
        /// Created once in the constructor and never replaced; because GetUserData hands out this
        /// reference, SetUserData and UpdateUsePlaywright change the object that earlier callers
        /// already hold.
        /// </summary>
        private readonly ApplicationUserData _userData;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUserDataService"/> class.
        /// </summary>
        /// <param name="userAiAccessLevel">The AI access level service.</param>
        /// <param name="featureFlagService">The feature flag service.</param>
        /// <param name="playerSettingsProvider">The player settings provider.</param>
        /// <param name="userDataService">The user data service.</param>
        public ApplicationUserDataService(
            IUserAiAccessLevel userAiAccessLevel,
            IFeatureFlagService featureFlagService,
            IPlayerSettingsProvider playerSettingsProvider,
            IUserDataService userDataService)
        {
            _userAiAccessLevel = userAiAccessLevel;
            _featureFlagService = featureFlagService;
            _playerSettingsProvider = playerSettingsProvider;
            _userDataService = userDataService;

            // These defaults hold until the first non-null SetUserData: access Disabled, no flags,
            // Playwright off, zero ids and empty strings.
            _userData = new ApplicationUserData
            {
                AiAccessLevel = AiAccessLevel.Disabled,
                FeaturesFlags = [],
                UsePlaywright = false,

                CompanyId = 0,
                CompanyName = string.Empty,
                ProjectId = 0,
                UserId = 0,
                UserName = string.Empty,
                UserEmail = string.Empty,
                TestId = 0,
            };
        }

        /// <inheritdoc/>
        public IApplicationUserData GetUserData()
        {
            return _userData;
        }

        /// <inheritdoc/>
        public void SetUserData(IApplicationUserData userData)
        {
            // A null argument is ignored: nothing is stored, no service is called and nothing is
            // logged.
            if (userData != null)
            {
                // The same fallback value is stored and passed to SetAccessLevel, so the model and
                // the access-level service agree even when the input is null.
                var safeAccessLevel = userData.AiAccessLevel ?? AiAccessLevel.Disabled;

                // Update local properties
                _userData.AiAccessLevel = safeAccessLevel;
                // Null becomes an empty list, and the stored list, not the raw input, goes to
                // SetFlags, so the flag service receives an empty list rather than null.
                _userData.FeaturesFlags = userData.FeaturesFlags ?? [];

                // Update base class properties
                _userData.CompanyId = userData.CompanyId;
                // UsePlaywright is not copied from the input; it changes only through
                // UpdateUsePlaywright.
                _userData.CompanyName = userData.CompanyName;
                _userData.ProjectId = userData.ProjectId;
                _userData.TestId = userData.TestId;
                _userData.UserId = userData.UserId;
                _userData.UserName = userData.UserName;
                _userData.UserEmail = userData.UserEmail;

                // Set AI_ACCESS_LEVEL
                _userAiAccessLevel.SetAccessLevel(safeAccessLevel);

                // Set feature flags
                _featureFlagService.SetFlags(_userData.FeaturesFlags);

                // Set base class properties in UserDataService
                _userDataService.SetUserData(userData);

                // Reached only when every call above returns; if one throws, _userData already
                // holds the new values.
                Logger.Info("User data successfully set");
            }
        }

        /// <inheritdoc/>
        public void UpdateUsePlaywright(bool usePlaywright)
        {
            // The local copy is set before the provider call, so GetUserData shows the new value
            // even if that call throws.
            _userData.UsePlaywright = usePlaywright;
            _playerSettingsProvider.UpdateUsePlaywright(usePlaywright);
            Logger.Info($"Automation engine updated (UsePlaywright={usePlaywright})");
        }
    }
}
