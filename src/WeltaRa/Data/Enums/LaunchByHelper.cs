namespace WeltaRa.Data.Enums
{
    public static class LaunchByHelper
    {
        /// <summary>
        /// True only for LaunchBy.CYVOVEL.
        /// </summary>
        public static bool IsSite(this LaunchBy launchBy)
        {
            return launchBy == LaunchBy.CYVOVEL;
        }
    }
}
