using System;
using System.Diagnostics;
using Microsoft.Win32;
using NLog;

namespace WeltaRa.Utils
{
    /// <summary>
    /// Installed browser versions, read from the registry (App Paths and the Internet Explorer
    /// key). An empty string means the browser was not found.
    /// </summary>
    public static class BrowserUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string AppPathsKey = @"\Software\Microsoft\Windows\CurrentVersion\App Paths\";

        public static string GetChromeVersion()
        {
            return GetAppFileVersion("chrome.exe");
        }

        public static string GetEdgeVersion()
        {
            return GetAppFileVersion("msedge.exe");
        }

        /// <summary>
        /// svcVersion holds the real version of IE 10 and later; older versions only have Version.
        /// </summary>
        public static string GetIEVersion()
        {
            try
            {
                object version = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer", "svcVersion", null)
                    ?? Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer", "Version", null);
                return version == null ? string.Empty : version.ToString();
            }
            catch (Exception e)
            {
                Logger.WarnException("Could not read the Internet Explorer version", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// The file version of the executable registered under App Paths, for the current user
        /// first and then for the machine.
        /// </summary>
        private static string GetAppFileVersion(string appName)
        {
            try
            {
                object path = Registry.GetValue("HKEY_CURRENT_USER" + AppPathsKey + appName, "", null)
                    ?? Registry.GetValue("HKEY_LOCAL_MACHINE" + AppPathsKey + appName, "", null);
                return path == null ? string.Empty : FileVersionInfo.GetVersionInfo(path.ToString()).FileVersion;
            }
            catch (Exception e)
            {
                Logger.WarnException("Could not read the version of " + appName, e);
                return string.Empty;
            }
        }
    }
}
