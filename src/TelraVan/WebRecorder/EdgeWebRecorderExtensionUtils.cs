using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NLog;
using WeltaRa.Utils;

namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Finds the recorder's extension in Microsoft Edge and builds a separate Edge user data folder
    /// carrying it, as ChromeWebRecorderExtensionUtils does for Chrome.
    /// </summary>
    public static class EdgeWebRecorderExtensionUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The configured unpacked extension path, else the newest version folder of the extension
        /// in Edge's default profile; an empty string when it cannot be found.
        /// </summary>
        public static string GetExtensionPath(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            try
            {
                if (!string.IsNullOrEmpty(webRecorderSettingsHolder.Configuration.EdgeUnpackedExtensionPath))
                {
                    return webRecorderSettingsHolder.Configuration.EdgeUnpackedExtensionPath;
                }

                string extensionFolder = Path.Combine(GetEdgeUserDataFolder(), @"Default\Extensions", webRecorderSettingsHolder.Configuration.EdgeExtensionId);
                if (Directory.Exists(extensionFolder))
                {
                    string extensionPath = Directory.GetDirectories(extensionFolder).OrderBy(folder => folder).LastOrDefault();
                    logger.Info("Edge extension path was found: " + extensionPath);
                    return extensionPath ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                logger.WarnException("Unexpected error occurred while trying to get edge extension path", e);
            }

            return string.Empty;
        }

        public static string GetEdgeUserDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Edge\User Data");
        }

        /// <summary>
        /// Edge is started once on a new folder so that it creates the default profile layout (and
        /// killed after 3 seconds); then the extension, Preferences and Bookmarks of the user's
        /// default profile are copied into the new folder's default profile.
        /// </summary>
        public static void CreateCyvovelUserDataDir(string cyvovelUserDataPath)
        {
            if (!Directory.Exists(cyvovelUserDataPath))
            {
                var process = Process.Start("msedge.exe", $"--user-data-dir=\"{cyvovelUserDataPath}\"");
                System.Threading.Thread.Sleep(3000);

                if (process != null)
                    process.Kill();
            }

            var profileFolderPath = Path.Combine(GetEdgeUserDataFolder(), "Default");
            var newProfilePath = Path.Combine(cyvovelUserDataPath, "Default");
            var extensionPath = TelraVan.WebRecorder.Context.WebContext.CurrentContext.EdgeExtensionPath;
            if (!string.IsNullOrEmpty(extensionPath))
            {
                // Keeps the <id>\<version> layout under the new profile's Extensions folder.
                var extensionFolder = Path.Combine(Path.GetFileName(Path.GetDirectoryName(extensionPath)), Path.GetFileName(extensionPath));
                FileSystemUtils.DirectoryCopy(extensionPath, Path.Combine(newProfilePath, "Extensions", extensionFolder), true, true);
            }
            File.Copy(Path.Combine(profileFolderPath, "Preferences"), Path.Combine(newProfilePath, "Preferences"), true);
            File.Copy(Path.Combine(profileFolderPath, "Bookmarks"), Path.Combine(newProfilePath, "Bookmarks"), true);
        }
    }
}
