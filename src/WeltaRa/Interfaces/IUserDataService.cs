using System.Collections.Generic;

namespace WeltaRa.Interfaces
{
    public interface IUserDataService
    {
        IUserData GetUserData();

        /// <summary>
        /// The tags sent with a metric of the named feature.
        /// </summary>
        Dictionary<string, string> GetUserMetricParams(string featureName);

        void SetUserData(IUserData userData);
    }
}
