/*
 * Keeps one mutable user profile and a dictionary of metric parameters derived from it.
 * SetUserData copies incoming values into both, and GetUserMetricParams returns a fresh copy of
 * the parameters tagged with a feature name.
 */
using System.Collections.Generic;
using WeltaRa.Interfaces;
using WeltaRa.Model;

namespace WeltaRa.UserData;

public class UserDataService : IUserDataService
{
    private const string UserParam = "user";
    private const string CompanyIdParam = "company_id";
    private const string CompanyNameParam = "company_name";
    private const string ProjectIdParam = "project_id";
    private const string UserIdParam = "user_id";
    private const string FeatureNameParam = "feature_name";

    /// <summary>
    /// Starts zeroed and empty, so GetUserData returns a usable object before any SetUserData call.
    /// Callers receive this same instance, so later updates change what they already hold.
    /// </summary>
    private readonly Model.UserData _userData = new Model.UserData()
    {
        CompanyId = 0,
        CompanyName = string.Empty,
        ProjectId = 0,
        UserId = 0,
        UserName = string.Empty,
        UserEmail = string.Empty,
        TestId = 0
    };

    /// <summary>
    /// Stays empty until the first non-null SetUserData, so parameters requested before then
    /// contain only the feature name.
    /// </summary>
    private readonly Dictionary<string, string> _userMetricParams = new Dictionary<string, string>();

    public IUserData GetUserData()
    {
        return _userData;
    }

    public Dictionary<string, string> GetUserMetricParams(string featureName)
    {
        // Copying first keeps the feature name out of the shared dictionary, and each call gets
        // its own dictionary.
        return new Dictionary<string, string>(_userMetricParams){[FeatureNameParam] = featureName};
    }

    public void SetUserData(IUserData userData)
    {
        // A null argument is ignored and earlier values remain. Null strings become empty, so the
        // stored metric values are never null.
        if (userData != null)
        {
            _userData.CompanyId = userData.CompanyId;
            _userData.CompanyName = userData.CompanyName ?? string.Empty;
            _userData.ProjectId = userData.ProjectId;
            _userData.UserId = userData.UserId;
            _userData.UserName = userData.UserName ?? string.Empty;
            _userData.UserEmail = userData.UserEmail ?? string.Empty;
            _userData.TestId = userData.TestId;

            _userMetricParams[UserIdParam] = _userData.UserId.ToString();
            _userMetricParams[UserParam] = _userData.UserEmail;
            _userMetricParams[CompanyIdParam] = _userData.CompanyId.ToString();
            _userMetricParams[CompanyNameParam] = _userData.CompanyName;
            _userMetricParams[ProjectIdParam] = _userData.ProjectId.ToString();
        }
    }
}
