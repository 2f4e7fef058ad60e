namespace PlayerLogic
{
    /// <summary>
    /// Holds the site URL and the user's uid for the player logic, which builds site links (e.g.
    /// the screenshot download) from them. Set once by the player initializer.
    /// </summary>
    public static class SiteConnector
    {
        private static string siteUrl;
        private static string uid;

        public static void SetSiteUrl(string url)
        {
            siteUrl = url;
        }

        public static string GetSiteUrl()
        {
            return siteUrl;
        }

        public static void SetUid(string userUid)
        {
            uid = userUid;
        }

        public static string GetUid()
        {
            return uid;
        }
    }
}
