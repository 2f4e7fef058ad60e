/*
 * Keeps local copies of the Chrome, IE and Edge Selenium drivers in the user's application-data
 * folder, with one subfolder per driver and configured version. It stores each folder path in
 * WebContext. If the driver executable already exists, a remote version number is downloaded, and
 * the zip is fetched again only when that number is higher than the local my_version.txt value. If
 * the executable is missing, the zip is fetched directly. A failed download for version 73 or
 * above retries one major version lower.
 */
using NLog;
using TelraVan.Interfaces.Player;
using TelraVan.Player;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using PlayerLogic.Interfaces;
using System;
using System.IO;
using System.Net;
using System.Globalization;
using System.Text.RegularExpressions;
using WeltaRa.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class SeleniumWebDriversDeployer : ISeleniumWebDriversDeployer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IPlayerSettingsProvider _playerSettingsProvider;
        const string ZipFileExtension = "zip";
        const string ExeFileExtension = "exe";
        /// <summary>
        /// Downloaded next to the driver, read once and then deleted.
        /// </summary>
        const string RemoteVersionFileName = "version.txt";
        /// <summary>
        /// This class reads this marker but never writes it.
        /// </summary>
        const string CurrentVersionFileName = "my_version.txt";

        public SeleniumWebDriversDeployer(IPlayerSettingsProvider playerSettingsProvider)
        {
            _playerSettingsProvider = playerSettingsProvider;
        }

        public void InitSeleniumChromeDriver()
        {
            // Receives the version subfolder path even after a network failure, because
            // InitSeleniumDriver catches only WebException and still returns the path.
            WebContext.CurrentContext.ChromeDriverDirectoryPath = InitSeleniumDriver(WebPlayerConsts.CHROME_DRIVER_FOLDER_NAME,
                WebPlayerConsts.CHROME_DRIVER_EXE_FILE_NAME, WebPlayerConsts.CHROME_DRIVER_ZIP_FILE_NAME,
                _playerSettingsProvider.GetSettings().SeleniumChromeDriverVersion);
        }

        public void InitSeleniumIEDriver()
        {
            WebContext.CurrentContext.IEDriverDirectoryPath = InitSeleniumDriver(WebPlayerConsts.IE_DRIVER_FOLDER_NAME,
                WebPlayerConsts.IE_DRIVER_EXE_FILE_NAME, WebPlayerConsts.IE_DRIVER_ZIP_FILE_NAME,
                _playerSettingsProvider.GetSettings().SeleniumIEDriverVersion);
        }

        public void InitSeleniumEdgeDriver()
        {
            WebContext.CurrentContext.EdgeDriverDirectoryPath = InitSeleniumDriver(WebPlayerConsts.EDGE_DRIVER_FOLDER_NAME,
                WebPlayerConsts.EDGE_DRIVER_EXE_FILE_NAME, WebPlayerConsts.EDGE_DRIVER_ZIP_FILE_NAME,
                _playerSettingsProvider.GetSettings().SeleniumEdgeDriverVersion);
        }

        private string InitSeleniumDriver(string folderName, string driverExeFileName, string driverZipFileName, string version)
        {
            string driversSubfolder = string.Empty;
            try
            {
                string driverExeFileNameWithExtension = $"{driverExeFileName}.{ExeFileExtension}";
                // Roaming application data, then the player folder, then the drivers folder.
                string driversFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PlayerConsts.PLAYER_FOLDER), WebPlayerConsts.SELENIUM_DRIVERS_FOLDER);

                // One subfolder per driver and version, so changing the configured version starts
                // a fresh folder.
                driversSubfolder = FileSystemUtils.CombinePaths(driversFolder, folderName, version);

                var currentDriverPath = Path.Combine(driversSubfolder, driverExeFileNameWithExtension);
                if (File.Exists(currentDriverPath))
                {
                    string currentDriverVersionPath = Path.Combine(driversSubfolder, CurrentVersionFileName);
                    // Stays 0 when the marker file is missing or unreadable, so any positive
                    // remote version triggers a download.
                    int currentDriverVersion = 0;
                    if (File.Exists(currentDriverVersionPath))
                    {
                        currentDriverVersion = ExtractVersionFromFile(currentDriverVersionPath);
                    }

                    // A failed remote lookup also gives 0. That is never greater than the 0 of a
                    // missing marker, so no download happens in that case.
                    if (DownloadAndGetRemoteVersion(folderName, version, driversFolder) > currentDriverVersion)
                    {
                        DownloadAndExtractSeleniumDriver(folderName, driverZipFileName, version, driversFolder);
                    }
                }
                else if (!Directory.Exists(driversSubfolder) || !File.Exists(currentDriverPath))
                {
                    // Reached only when the executable is missing. The folder returned can differ
                    // from driversSubfolder when the download fell back to a lower version.
                    driversSubfolder = DownloadAndExtractSeleniumDriver(folderName, driverZipFileName, version, driversFolder);
                }
            }
            catch (WebException ex)
            {
                // Only WebException is logged and swallowed here; any other exception propagates
                // to the Init caller.
                Logger.ErrorException($"Error occured while trying to init the selenium driver {driverExeFileName} {version}",ex);
            }

            return driversSubfolder;
        }

        private string DownloadAndExtractSeleniumDriver(string folderName, string driverZipFileName, string version, string driversFolder)
        {
            string driverFullPath = FileSystemUtils.CombinePaths(driversFolder, folderName, version);

            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(driverFullPath);
            string driverZipFileNameWithExtension = $"{driverZipFileName}.{ZipFileExtension}";
            string driverPath = Path.Combine(driverFullPath, driverZipFileNameWithExtension);

            // The URL path mirrors the local layout: downloads/SeleniumDrivers, then the folder
            // name, the version and the zip file name.
            Uri driverZipUrl = new Uri(new Uri(WebRecorderConsts.CDN_URL), $"downloads/SeleniumDrivers/{folderName}/{version}/{driverZipFileNameWithExtension}");
           
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(driverZipUrl, driverPath);
                }
                FastZip fastZip = new FastZip();
                // A null file filter extracts every entry into the version folder. The zip is then
                // deleted, so only the extracted files remain.
                fastZip.ExtractZip(driverPath, driverFullPath, null);
                File.Delete(driverPath);
            }
            catch (Exception ex)
            {
                Logger.ErrorException($"Error occured while trying to download or extract the selenium driver from the url: {driverZipUrl.AbsolutePath}", ex);
                float versionFloat;
                // Example: a failed 80.0 download retries 79.0, then 78.0, and so on down to 72.0.
                // Because 72 is below 73, the chain stops there, and the 72.0 folder is returned
                // even if nothing was extracted. A fractional 80.5 becomes 79.5.0. A version that
                // is not a number, or is below 73, returns the original folder.
                if (Single.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out versionFloat) && versionFloat >= 73.0f)
                {
                    return DownloadAndExtractSeleniumDriver(folderName, driverZipFileName, $"{(versionFloat - 1.0f).ToString(CultureInfo.InvariantCulture)}.0", driversFolder);
                }
            }      
            return driverFullPath;
        }

        private int DownloadAndGetRemoteVersion(string folderName, string version, string driversFolder)
        {
            var driverVersionLatestSubfolder = FileSystemUtils.CombinePaths(driversFolder, folderName, version);
            // Written into the driver's version folder. That folder exists because this method is
            // only called after the executable was found there.
            var driverPath = Path.Combine(driverVersionLatestSubfolder, RemoteVersionFileName);
            Uri driverVersionVersionUrl = new Uri(new Uri(WebRecorderConsts.CDN_URL), $"downloads/SeleniumDrivers/{folderName}/{version}/{RemoteVersionFileName}");

            // Any download or parse failure is logged and leaves the result at 0.
            int driverVersion = 0;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(driverVersionVersionUrl, driverPath);
                }
                driverVersion = ExtractVersionFromFile(driverPath);
                File.Delete(driverPath);
            }
            catch (Exception ex)
            {
                Logger.ErrorException($"Error occured while trying to download or extract the selenium driver version from the url: {driverVersionVersionUrl.AbsolutePath}", ex);
            }

            return driverVersion;
        }

        private static int ExtractVersionFromFile(string versionFilePath)
        {
            try
            {
                // Tabs and line breaks are removed before parsing, and int.Parse also allows
                // surrounding spaces and a sign. A file holding 42 and a newline reads as 42. A
                // decimal point or letters make int.Parse throw, and the catch below returns 0.
                return int.Parse(Regex.Replace(File.ReadAllText(versionFilePath), @"\t|\n|\r", ""));
            }
            catch (Exception ex)
            {
                Logger.ErrorException($"Error while try extract version from file url: {versionFilePath}", ex);
                return 0;
            }
        }
    }
}
