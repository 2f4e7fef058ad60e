/*
 * Declares reading and replacing the application user data, and updating only its Playwright flag.
 */
namespace TelraVan.Player.ApplicationUserData
{
    public interface IApplicationUserDataService
    {
        IApplicationUserData GetUserData();
        void SetUserData(IApplicationUserData userData);
        void UpdateUsePlaywright(bool usePlaywright);

    }
}
