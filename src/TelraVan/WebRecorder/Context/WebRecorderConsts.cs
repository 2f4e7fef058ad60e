namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Folders and files of the web recorder and its Chrome extension launcher, and the tag that
    /// starts every log line about one recorded Windows event.
    /// </summary>
    public static class WebRecorderConsts
    {
        /// <summary>
        /// Under the user's application data folder (rules files) or under Program Files (the
        /// extension launcher).
        /// </summary>
        public const string WEB_RECORDER_FOLDER = "Cyvovel\\WebRecorder";
        public const string CHROME_EXTENSION_FOLDER = "ChromeExtension";
        public const string CHROME_MULTI_USERS_EXTENSION_FOLDER = "ChromeExtensionMultiUsers";
        public const string CHROME_EXTENSION_EXE_FILE_NAME = "CyvovelChromeExtensionLauncher.exe";

        public const string WIN_EVENT_GUID = "WinEvent";

        /// <summary>
        /// Where the Selenium drivers are downloaded from.
        /// </summary>
        public const string CDN_URL = "https://cdn.vendor.example/";
    }
}
