/*
 * Finds out whether the web recorder's Chrome extension is present, where its files are on disk,
 * and builds a separate Chrome user data folder that holds a copy of it. When the settings give an
 * unpacked extension path, that path is used as is, and installation only needs the launcher
 * executable. Otherwise installation also needs the extension's entry in the current Chrome
 * profile. The profile comes from Chrome's Local State file, and the entry is read from the
 * profile's Preferences JSON, with Secure Preferences tried when that read throws. Public entry
 * points turn failures into false or an empty string; private readers log and rethrow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using WeltaRa.Utils;

namespace TelraVan.WebRecorder
{
    public static class ChromeWebRecorderExtensionUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string CHROME_EXTENSION_ID = "<CHROME_EXTENSION_ID>";

        /// <summary>
        /// Returns true only when every check of the chosen mode passes; any exception thrown along
        /// the way is logged as a warning and yields false.
        /// </summary>
        public static bool IsExtensionInstalled(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            try
            {
                // An unpacked extension is loaded from a configured folder, so only the launcher
                // executable is checked and no Chrome profile is read.
                if (IsExtensionUnpacked(webRecorderSettingsHolder))
                {
                    return IsUnpackedExtensionInstalled();
                }

                logger.Info("Starting to try finding if the web recorder chrome extension is installed");
                // Short-circuit order: the profile's preferences are only opened when the launcher
                // executable exists on disk.
                return IsExtensionLauncherExeFileInstalled() && IsExtensionInstalledInChromeUserDataDir(webRecorderSettingsHolder);
            }
            catch (Exception e)
            {
                logger.WarnException("Unexpected error occurred while trying to check if chrome extension installed", e);
            }

            return false;
        }

        /// <summary>
        /// Uses the configured unpacked folder when one is set, otherwise the extension folder
        /// inside the current Chrome profile; failures end in an empty string rather than an
        /// exception.
        /// </summary>
        public static string GetExtensionPath(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            try
            {
                return IsExtensionUnpacked(webRecorderSettingsHolder) ?
                            GetUnpackedExtensionPath(webRecorderSettingsHolder) :
                            GetExtensionPathFromChromeUserDataDir(webRecorderSettingsHolder);
            }
            catch (Exception e)
            {
                logger.WarnException("Unexpected error occurred while trying to get chrome extension path", e);
            }

            return string.Empty;
        }

        #region Unpacked Extension

        // Indicates whether the web recorder Chrome Extension is unpacked
        public static bool IsExtensionUnpacked(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            // Unpacked mode depends only on the configured path being non-null and non-empty; a
            // value made only of spaces still counts as set.
            return !string.IsNullOrEmpty(webRecorderSettingsHolder.Configuration.ChromeUnpackedExtensionPath);
        }

        #region GextExtensionPath
        /// <summary>
        /// Resolves the profile folder, reads the extension's "path" attribute and joins it under
        /// the profile's Extensions folder. For example, a profile folder ending in Profile 1 and
        /// an attribute value of X\1 give ...\Profile 1\Extensions\X\1. A missing profile or
        /// extension entry ends in an empty string.
        /// </summary>
        private static string GetExtensionPathFromChromeUserDataDir(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            logger.Info("Starting to try finding the web recorder chrome extension path");
            try
            {
                //reading the preferences file from the current profile of chrome.
                string profileFolderPath = GetProfileFolderPath();
                string extensionFolder = GetExtensionAttributeFromPreferencesFile(profileFolderPath, "path", webRecorderSettingsHolder);
                string extensionPath = Path.Combine(profileFolderPath, $@"Extensions\{extensionFolder}");
                logger.Info("Chrome extension path was found: " + extensionPath);
                return extensionPath;
            }
            catch (Exception e)
            {
                logger.InfoException("GetChromeExtensionPathForRelease - User does not have web recorder chrome extension installed.", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the configured unpacked folder; if that setting is empty, it uses the path found
        /// in the Chrome profile instead.
        /// </summary>
        private static string GetUnpackedExtensionPath(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            logger.Info("Starting to try finding the web recorder chrome extension path when IsChromeUnpackedExtension set to true");

            var chromeExtensionUnpackedPath = string.IsNullOrEmpty(webRecorderSettingsHolder.Configuration.ChromeUnpackedExtensionPath) ? 
                                                    GetExtensionPathFromChromeUserDataDir(webRecorderSettingsHolder) : 
                                                    webRecorderSettingsHolder.Configuration.ChromeUnpackedExtensionPath;

            logger.Info("Chrome unpacked extension path was found: " + chromeExtensionUnpackedPath);
            return chromeExtensionUnpackedPath;
        }
        #endregion GextExtensionPath

        #region IsExtensionInstalled
        /// <summary>
        /// Unpacked mode has no profile entry to inspect, so installation depends only on the
        /// launcher executable being present.
        /// </summary>
        private static bool IsUnpackedExtensionInstalled()
        {
            logger.Info("Starting to try finding if the web recorder chrome extension is installed when IsChromeUnpackedExtension set to true");
            return IsExtensionLauncherExeFileInstalled();
        }
        #endregion IsExtensionInstalled
        #endregion End Of Unpacked Extension

        #region Defualt Extension
        /// <summary>
        /// Probes four locations in a fixed order and stops at the first that exists: roaming
        /// application data, Program Files, Program Files (x86), and finally the multi-users folder
        /// under Program Files (x86). Returns false only when none of them holds the executable.
        /// </summary>
        private static bool IsExtensionLauncherExeFileInstalled()
        {
            bool isLaunchExeFileInstalled = File.Exists(GetExtensionLauncherExeFilePath(Environment.SpecialFolder.ApplicationData));
            if (!isLaunchExeFileInstalled)
            {
                isLaunchExeFileInstalled = File.Exists(GetExtensionLauncherExeFilePath(Environment.SpecialFolder.ProgramFiles));
            }
            if (!isLaunchExeFileInstalled)
            {
                isLaunchExeFileInstalled = File.Exists(GetExtensionLauncherExeFilePath(Environment.SpecialFolder.ProgramFilesX86));
            }
            if (!isLaunchExeFileInstalled)
            {
                isLaunchExeFileInstalled = File.Exists(GetMultiUsersExtensionLauncherExeFilePath(Environment.SpecialFolder.ProgramFilesX86));
            }

            logger.Info(isLaunchExeFileInstalled ? "Chrome extension launcher exe file was found." : "Chrome extension launcher exe file was not found. Launcher exe was not installed or was deleted.");
            return isLaunchExeFileInstalled;
        }

        /// <summary>
        /// Builds root\WEB_RECORDER_FOLDER\CHROME_EXTENSION_FOLDER\launcher file name from the
        /// given special folder; the log line reports the built path, not whether the file exists.
        /// </summary>
        private static string GetExtensionLauncherExeFilePath(Environment.SpecialFolder rootInstallationFolder)
        {
            string path = Path.Combine(
                                Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(rootInstallationFolder), TelraVan.WebRecorder.Context.WebRecorderConsts.WEB_RECORDER_FOLDER), TelraVan.WebRecorder.Context.WebRecorderConsts.CHROME_EXTENSION_FOLDER),
                                TelraVan.WebRecorder.Context.WebRecorderConsts.CHROME_EXTENSION_EXE_FILE_NAME);
            logger.Info("Chrome extension launcher exe file path was found: " + path);
            return path;
        }

        /// <summary>
        /// Same layout as GetExtensionLauncherExeFilePath, with the multi-users extension folder in
        /// the middle.
        /// </summary>
        private static string GetMultiUsersExtensionLauncherExeFilePath(Environment.SpecialFolder rootInstallationFolder)
        {
            string path = Path.Combine(
                                Path.Combine(
                                    Path.Combine(Environment.GetFolderPath(rootInstallationFolder), TelraVan.WebRecorder.Context.WebRecorderConsts.WEB_RECORDER_FOLDER), TelraVan.WebRecorder.Context.WebRecorderConsts.CHROME_MULTI_USERS_EXTENSION_FOLDER),
                                TelraVan.WebRecorder.Context.WebRecorderConsts.CHROME_EXTENSION_EXE_FILE_NAME);
            logger.Info("Chrome extension launcher exe file path was found: " + path);
            return path;
        }

        /// <summary>
        /// Treats the extension as installed only when the state read from the profile is the
        /// string "1". Any other value, such as "0" for a non-empty disable_reasons list, is logged
        /// as found but not enabled and returns false. A failure in both preferences files is
        /// logged and returns false.
        /// </summary>
        private static bool IsExtensionInstalledInChromeUserDataDir(TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            try
            {
                var profileFolderPath = GetProfileFolderPath();
                var extensionState = GetExtensionStateFromPreferencesFile(profileFolderPath, webRecorderSettingsHolder);

                bool isExtensionInstalled= (extensionState == "1");
                var extensionStatus = isExtensionInstalled ? "and enabled." : "but is not enabled."; 
                logger.Info("Chrome extension was found " + extensionStatus);
                return isExtensionInstalled;

            }
            catch (Exception e)
            {
                logger.InfoException("IsChromeExtensionInstalledForRelease - User does not have web recorder chrome extension installed.",e);
                return false;
            }
        }

        #region IsExtensionInstalled
        /// <summary>
        /// Chrome keeps a profile's settings in a JSON file named Preferences inside the profile
        /// folder.
        /// </summary>
        private static string GetProfilePreferencesFilePath(string profileFolder)
        {
            return Path.Combine(profileFolder, "Preferences");
        }

        private static string GetProfileSecurePreferencesFilePath(string profileFolder)
        {
            return Path.Combine(profileFolder, "Secure Preferences");
        }

        /// <summary>
        /// Reads the state from Preferences. Any exception there, including a missing file or a
        /// missing extension entry, makes it retry against Secure Preferences, whose failure is
        /// rethrown to the caller.
        /// </summary>
        private static string GetExtensionStateFromPreferencesFile(string profileFolderPath, TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            string filePath = string.Empty;
            try
            {
                logger.Info("Trying to get preferences file path");
                filePath = GetProfilePreferencesFilePath(profileFolderPath);
                logger.Info("Got preferences file path: " + filePath);
                return GetExtensionStateFromFile(filePath, webRecorderSettingsHolder, webRecorderSettingsHolder.Configuration.ChromeExtensionId);
            }
            catch (Exception e)
            {
                logger.Info($"Could not extract status, from chrome Preferences file under the path: {filePath}. Trying to extract from Secure Preferences file.", e);
                return GetExtensionStatusFromSecurePreferencesFile(profileFolderPath, webRecorderSettingsHolder);
            }
        }

        /// <summary>
        /// Same two-file fallback as the state lookup, but for any attribute of the extension's
        /// settings entry, such as "path".
        /// </summary>
        private static string GetExtensionAttributeFromPreferencesFile(string profileFolderPath, string attribute, TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            string filePath = string.Empty;
            try
            {
                logger.Info("Trying to get preferences file path");
                filePath = GetProfilePreferencesFilePath(profileFolderPath);
                logger.Info("Got preferences file path: " + filePath);
                return GetExtensionAttributeFromFile(filePath, attribute, webRecorderSettingsHolder);
            }
            catch (Exception e)
            {
                logger.Info($"Could not extract attribute: {attribute}, from chrome Preferences file under the path: {filePath}. Trying to extract from Secure Preferences file.", e);
                return GetExtensionAttributeFromSecurePreferencesFile(profileFolderPath, attribute, webRecorderSettingsHolder);
            }

        }

        /// <summary>
        /// Second and last attempt for the state; the exception is logged and rethrown, and
        /// IsExtensionInstalledInChromeUserDataDir turns it into false.
        /// </summary>
        private static string GetExtensionStatusFromSecurePreferencesFile(string profileFolderPath, TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            var filePath = GetProfileSecurePreferencesFilePath(profileFolderPath);
            try
            {
                return GetExtensionStateFromFile(filePath,webRecorderSettingsHolder, webRecorderSettingsHolder.Configuration.ChromeExtensionId);
            }
            catch (Exception e)
            {
                logger.InfoException($"Also could not extract attribute: state, from chrome Secure Preferences file under the path: {filePath}. Extension most not be installed.", e);
                throw;
            } 
        }

        /// <summary>
        /// Second and last attempt for an attribute. The rethrow reaches the caller's catch, which
        /// turns it into an empty path; when called from CopyExtension, it becomes an exception out
        /// of CreateCyvovelUserDataDir.
        /// </summary>
        private static string GetExtensionAttributeFromSecurePreferencesFile(string profileFolderPath, string attribute, TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            var filePath = GetProfileSecurePreferencesFilePath(profileFolderPath);
            try
            {
                return GetExtensionAttributeFromFile(filePath, attribute, webRecorderSettingsHolder);
            }
            catch (Exception e)
            {
                logger.InfoException($"Also could not extract attribute: {attribute}, from chrome Secure Preferences file under the path: {filePath}. Extension most not be installed.", e);
                throw;
            }
        }

        /// <summary>
        /// Maps the extension's settings entry to a state string, and throws when there is no
        /// entry. Without disable_reasons, it returns the stored state as text, or "1" when there
        /// is none. When disable_reasons is an array, an empty array gives "1" and a non-empty one
        /// such as [1] gives "0"; a disable_reasons value of any other JSON type gives "1".
        /// </summary>
        private static string GetExtensionStateFromFile(string filePath, TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder, string extensionId)
        {
            logger.Info($"Start reading extension attribute from file path: {filePath}. attribute name: {"state"}");

            try 
            {
                using (StreamReader file = File.OpenText(filePath))
                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    JObject jsonDeserialized = (JObject)JToken.ReadFrom(reader);
                    
                    logger.Info($"The preference file exists here: {filePath}"
                        );
                        // Indexing a JObject with a missing key returns null, so a file without an
                        // extensions or settings object throws NullReferenceException here; the
                        // catch below rethrows it like the explicit exception.
                        if (jsonDeserialized["extensions"]["settings"][extensionId] == null)
                        {
                            logger.Info("The extention does not exist in file: " + filePath);
                            throw new Exception("The extention does not exist in file: " + filePath);
                            
                    }

                        var disabledReason = jsonDeserialized["extensions"]["settings"][extensionId]["disable_reasons"];
                        if (disabledReason == null)
                        {
                            var state = jsonDeserialized["extensions"]["settings"][extensionId]["state"];
                            if (state == null)
                            {
                                logger.Info("Extention exists and is not disabled");
                                return "1";
                            }
                            // Returned as JSON value text, so a numeric state of 1 becomes "1" and
                            // matches the installed check.
                            return state.ToString();
                        }
                        if (disabledReason.Type == JTokenType.Array)
                        {
                            if (!((JArray) disabledReason).Any())
                            {
                                logger.Info("disable_reasons exists and is empty.");
                                return "1";
                            }
                            logger.Info("disable_reasons exists and has values.");
                            return "0";
                            
                        }
                        return "1";

                        }
                }
                
            catch (Exception e)
            {
                logger.InfoException("Could not read the extension from file: " + filePath, e);
                throw;
            }
        }

        /// <summary>
        /// Reads extensions.settings.&lt;configured id&gt;.&lt;attribute&gt; and returns its text;
        /// a missing level anywhere along that chain throws, is logged and is rethrown to the
        /// caller's fallback.
        /// </summary>
        private static string GetExtensionAttributeFromFile(string filePath, string attribute, TelraVan.WebRecorder.Context.WebRecorderSettingsHolder webRecorderSettingsHolder)
        {
            logger.Info($"Start reading extension attribute from file path: {filePath}. attribute name: {attribute}");

            var attributeValue = string.Empty;
            try
            {
                using (StreamReader file = File.OpenText(filePath))
                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    JObject jsonDeserialized = (JObject)JToken.ReadFrom(reader);
                    string extensionId = webRecorderSettingsHolder.Configuration.ChromeExtensionId;
                    attributeValue = jsonDeserialized["extensions"]["settings"][extensionId][attribute].ToString();
                    logger.Info("Finished reading extension attribute. The Chrome extension was found under the file: " + filePath);
                }
            }
            catch (Exception e)
            {
                logger.InfoException("Could not read the extension from file: " + filePath, e);
                throw;
            }

            return attributeValue;
        }
        #endregion IsExtensionInstalled

        #region GextExtensionPath
        /// <summary>
        /// Opens User Data\Local State, takes the profile folder name from its profile object and
        /// joins it to the user data folder; for example, last_used "Profile 2" gives ...\User
        /// Data\Profile 2. A missing or unreadable Local State file, or one without a profile
        /// object, is logged as a warning and rethrown.
        /// </summary>
        private static string GetProfileFolderPath()
        {
            string lastUserUsedProfile;

            var userDataFolder = GetChromeUserDataFolder();
            var localStateFile = Path.Combine(userDataFolder, @"Local State");
            logger.Info("Starting to read profile folder from Local State file, under the path: " + localStateFile);
            try
            {
                using (StreamReader file = File.OpenText(localStateFile))
                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    JObject jsonDeserialized = (JObject)JToken.ReadFrom(reader);
                    lastUserUsedProfile = GetLastUsedProfile(jsonDeserialized["profile"]);
                }
            }
            catch (Exception e)
            {
                logger.WarnException("Could not read last used profile from the Local State file.", e);
                throw;
            }

            var profileFolder = Path.Combine(userDataFolder, lastUserUsedProfile);
            logger.Info("Finished reading from Local State file, got the profile folder path: " + profileFolder); 
            return profileFolder;
        }

        public static string GetChromeUserDataFolder()
        {
            // Chrome's per-user data root under the local, non-roaming application data folder;
            // the Local State file and every profile lookup start here.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Chrome\User Data");
        }

        /// <summary>
        /// Order of preference: profile.last_used, then the first entry of last_active_profiles,
        /// then "Default" when neither is present.
        /// </summary>
        private static string GetLastUsedProfile(JToken profiles)
        {
            string lastUserUsedProfile;

            if (profiles["last_used"] != null)
            {
                lastUserUsedProfile = profiles["last_used"].ToString();
            }
            else if (profiles["last_active_profiles"] != null && profiles["last_active_profiles"].First != null)
            {
                // First on an empty array is null, which the condition above has already routed to
                // the "Default" branch.
                lastUserUsedProfile = profiles["last_active_profiles"].First.ToString();
            }
            else
            {
                lastUserUsedProfile = "Default";
            }

            return lastUserUsedProfile;
        }
        #endregion GextExtensionPath
        #endregion End Of Defualt Extension

        #region CreateCyvovelUserDataDir
        /// <summary>
        /// Makes sure the given folder is a Chrome user data folder, then fills its Default profile
        /// from the current profile with the extension files, the Preferences file (edited after it
        /// is copied) and the Bookmarks file. Exceptions from the profile lookup or the copies are
        /// not caught here; for instance, a missing Bookmarks file in the source profile throws
        /// FileNotFoundException. When the folder already exists Chrome is not started, so its
        /// Default subfolder must already exist for the file copies to succeed.
        /// </summary>
        public static void CreateCyvovelUserDataDir(string cyvovelUserDataPath)
        {
            if (!Directory.Exists(cyvovelUserDataPath))
            {
                // Running Chrome against the new path lets Chrome create its folder layout,
                // including the Default profile that the copies below write into.
                StartChromeToCreateDefaultUserDataDir(cyvovelUserDataPath);
            }

            var profileFolderPath = GetProfileFolderPath();
            var newProfilePath = Path.Combine(cyvovelUserDataPath, "Default");

            // Preferences must be copied before EditPreferencesFile, which edits the copy in the
            // new profile.
            CopyExtension(profileFolderPath, newProfilePath);
            CopyProfileFile(newProfilePath, "Preferences", profileFolderPath);
            EditPreferencesFile(newProfilePath);
            CopyProfileFile(newProfilePath, "Bookmarks", profileFolderPath);
        }

        /// <summary>
        /// Rewrites the copied Preferences so that profile.exit_type is "None" and
        /// profile.exited_cleanly is the string "true", then saves it indented. Any failure, such
        /// as a missing profile object, is logged and not rethrown.
        /// </summary>
        private static void EditPreferencesFile(string newProfilePath)
        {
            var preferencesFilePath = Path.Combine(newProfilePath, "Preferences");
            try
            {
                var json = (JObject)JsonConvert.DeserializeObject(File.ReadAllText(preferencesFilePath));
                json["profile"]["exit_type"] = "None";
                json["profile"]["exited_cleanly"] = "true";

                var output = JsonConvert.SerializeObject(json, Formatting.Indented);
                File.WriteAllText(preferencesFilePath, output);

            }
            catch (Exception e)
            {
                logger.InfoException("Could not edit chrome preferences file, path: " + preferencesFilePath,e);
            }
        }

        /// <summary>
        /// Starts Chrome on the given user data folder, waits a fixed three seconds and then kills
        /// it; the wait does not depend on any file appearing. If Process.Start returns null,
        /// nothing is killed.
        /// </summary>
        private static void StartChromeToCreateDefaultUserDataDir(string userDataPath)
        {
            var process = Process.Start("chrome.exe", $"--user-data-dir=\"{userDataPath}\"");
            System.Threading.Thread.Sleep(3000);

            if (process != null)
                process.Kill();
        }

        /// <summary>
        /// Copies the extension from the path held by the current WebContext into
        /// newProfile\Extensions\&lt;path attribute&gt;. The attribute is read from the source
        /// profile's preferences, so the copy sits at the same relative location as in the source
        /// profile.
        /// </summary>
        private static void CopyExtension(string profileFolderPath, string newProfilePath)
        {
            var extensionsDirPath = Path.Combine(newProfilePath, "Extensions");
            var extensionFolder =
                GetExtensionAttributeFromPreferencesFile(profileFolderPath, "path",
                    TelraVan.WebRecorder.Context.WebContext.CurrentContext.WebRecorderSettingsHolder);
            var extensionPath = Path.Combine(extensionsDirPath, extensionFolder);
            FileSystemUtils.DirectoryCopy(TelraVan.WebRecorder.Context.WebContext.CurrentContext.ChromeExtensionPath,
                extensionPath, true, true);
        }

        private static void CopyProfileFile(string newProfilePath, string fileName, string profileFolder)
        {
            var newProfileFilePath = Path.Combine(newProfilePath, fileName);
            // Overwrites any file of the same name in the new profile; a missing source file
            // throws.
            File.Copy(Path.Combine(profileFolder, fileName), newProfileFilePath, true);
        }
        #endregion
    }
}
