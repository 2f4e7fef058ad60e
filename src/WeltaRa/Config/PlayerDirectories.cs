using System;
using System.Globalization;
using System.IO;
using System.Threading;
using NLog;
using WeltaRa.Data.Enums;

namespace WeltaRa.Config
{
    /// <summary>
    /// The player's working folders and files, all under one root in the user's temp folder. Each
    /// run gets its own folder named by the run's start time (FormattedDate); directory paths end
    /// with a separator so callers can append file names.
    /// </summary>
    public class PlayerDirectories
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly PlayerDirectories instance = new PlayerDirectories();

        private const string DateFormat = "yyyy-MM-dd_HH-mm-ss-fff";
        private const string RecoveryFilePrefix = "for_recovery_";
        private const string RunDirectoryPrefix = "run_";
        private const string TerminateFilePrefix = "terminate_";
        private const int OldFilesDays = 7;

        private FileStream terminateFile;

        public static PlayerDirectories getInstance()
        {
            return instance;
        }

        private PlayerDirectories()
        {
            FormattedDate = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            PlayerRootDirectory = Path.Combine(Path.GetTempPath(), CorporateFinals.CORPORATE_NAME + "Player") + Path.DirectorySeparatorChar;
            CurrentRunDirectory = PlayerRootDirectory + RunDirectoryPrefix + FormattedDate + Path.DirectorySeparatorChar;
            CurrentRunScreenshotDirectory = CurrentRunDirectory + "screenshots" + Path.DirectorySeparatorChar;
            CurrentRunWebRecorderScreenshotDirectory = CurrentRunDirectory + "web_screenshots" + Path.DirectorySeparatorChar;
            CurrentRunRecorderDir = CurrentRunDirectory + "recorder" + Path.DirectorySeparatorChar;
            RecorderDirectory = PlayerRootDirectory + "recorder" + Path.DirectorySeparatorChar;
            TraceParamsDirectory = CurrentRunDirectory + "params" + Path.DirectorySeparatorChar;
            LogFilePath = PlayerRootDirectory + "logs" + Path.DirectorySeparatorChar + "player.log";
            PlayerLogicLogFilePath = PlayerRootDirectory + "logs" + Path.DirectorySeparatorChar + "player_logic.log";
            RecorderFormatsFilePath = CurrentRunRecorderDir + "recorder_formats.txt";
            AbapRecorderLogFilePath = CurrentRunRecorderDir + "abap_recorder.log";
            UserPausedParamsFilePath = CurrentRunDirectory + "user_paused_params.xml";
            UserParamsToSapFilePath = CurrentRunDirectory + "user_params_to_sap.xml";
            UpgradeMsiFile = PlayerRootDirectory + "upgrades" + Path.DirectorySeparatorChar + "CyvovelTestPlayerSetup.msi";
            UpgradeVersionFile = PlayerRootDirectory + "upgrades" + Path.DirectorySeparatorChar + "playerVersion.txt";
        }

        public string FormattedDate { get; private set; }
        public string PlayerRootDirectory { get; private set; }
        private string CurrentRunDirectory { get; set; }
        public string CurrentRunScreenshotDirectory { get; private set; }
        public string CurrentRunWebRecorderScreenshotDirectory { get; private set; }
        public string CurrentRunRecorderDir { get; private set; }
        public string RecorderDirectory { get; private set; }
        public string LogFilePath { get; private set; }
        public string PlayerLogicLogFilePath { get; private set; }
        public string RecorderFormatsFilePath { get; private set; }
        public string AbapRecorderLogFilePath { get; private set; }
        public string TraceParamsDirectory { get; private set; }
        public string UserPausedParamsFilePath { get; private set; }
        public string UserParamsToSapFilePath { get; private set; }
        public string UpgradeMsiFile { get; private set; }
        public string UpgradeVersionFile { get; private set; }

        /// <summary>
        /// Null until initTraceFile runs.
        /// </summary>
        public PathFile TraceFilePath { get; private set; }

        /// <summary>
        /// The synchronizer files stay null until initSynchronizerFile runs.
        /// </summary>
        public string SynchronizerImportFilePath { get; private set; }
        public string SynchronizerExportFilePath { get; private set; }
        public string SynchronizerABAPLogFilePath { get; private set; }

        public void initPlayerLogFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
        }

        /// <summary>
        /// Creates the root directory and writes and deletes a file in it; false when that fails.
        /// </summary>
        public bool testDirectoryPermissions()
        {
            try
            {
                Directory.CreateDirectory(PlayerRootDirectory);
                string testFile = PlayerRootDirectory + "permissions_" + FormattedDate + ".tmp";
                File.WriteAllText(testFile, FormattedDate);
                File.Delete(testFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The screenshot directory of this run; with includeWebRecorderDir also the web recorder's.
        /// </summary>
        public void initCurrentRunScreenshotDir(bool includeWebRecorderDir)
        {
            Directory.CreateDirectory(CurrentRunScreenshotDirectory);
            if (includeWebRecorderDir)
            {
                Directory.CreateDirectory(CurrentRunWebRecorderScreenshotDirectory);
            }
        }

        public void initCurrentRunRecorderDir()
        {
            Directory.CreateDirectory(CurrentRunRecorderDir);
        }

        /// <summary>
        /// Sets the trace file of this run (a playback or a recording trace) and creates its
        /// directory.
        /// </summary>
        public void initTraceFile(bool isPlayback)
        {
            initCurrentRunRecorderDir();
            TraceFilePath = new PathFile(CurrentRunRecorderDir + (isPlayback ? "playback_trace.xml" : "record_trace.xml"));
        }

        /// <summary>
        /// Sets the files the synchronizer exchanges with the SAP system for this launch mode.
        /// </summary>
        public void initSynchronizerFile(LaunchMode launchMode)
        {
            string synchronizerDirectory = CurrentRunDirectory + "synchronizer" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(synchronizerDirectory);
            SynchronizerImportFilePath = synchronizerDirectory + launchMode + "_import.dat";
            SynchronizerExportFilePath = synchronizerDirectory + launchMode + "_export.dat";
            SynchronizerABAPLogFilePath = synchronizerDirectory + launchMode + "_abap.log";
        }

        public void initUpgradesDir()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UpgradeMsiFile));
        }

        /// <summary>
        /// A status file left by an earlier run is removed, so the file marks this run only.
        /// </summary>
        public void initOracleRecorderLog()
        {
            Directory.CreateDirectory(PlayerRootDirectory);
            if (File.Exists(getOracleRecorderStatusFileName()))
            {
                File.Delete(getOracleRecorderStatusFileName());
            }
        }

        public string getOracleRecorderStatusFileName()
        {
            return PlayerRootDirectory + "oracle_recorder_status.txt";
        }

        public string getScreenshotFullFilename(string screenshotName, string imageFormat)
        {
            return CurrentRunScreenshotDirectory + screenshotName + "." + imageFormat;
        }

        /// <summary>
        /// The request files of a recovery zip end with "_request.xml", the log request with
        /// "_uploadLogRequest.xml".
        /// </summary>
        public string GetRequestFullFileName(bool isLog)
        {
            return PlayerRootDirectory + FormattedDate + (isLog ? "_uploadLogRequest.xml" : "_request.xml");
        }

        /// <summary>
        /// Reads the date out of a for_recovery_&lt;FormattedDate&gt;.zip path.
        /// </summary>
        public static DateTime ParseDateFromRecoveryFilePath(string recoveryFilePath)
        {
            string date = Path.GetFileNameWithoutExtension(recoveryFilePath).Substring(RecoveryFilePrefix.Length);
            return DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Kept open from the start of the shutdown until closeTerminateFile; a terminate file that
        /// stays behind shows a player that did not finish its shutdown.
        /// </summary>
        public void createTerminateFile()
        {
            try
            {
                Directory.CreateDirectory(PlayerRootDirectory);
                terminateFile = new FileStream(PlayerRootDirectory + TerminateFilePrefix + FormattedDate + ".tmp", FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("error while creating terminate file", ex);
            }
        }

        public void closeTerminateFile()
        {
            if (terminateFile != null)
            {
                string path = terminateFile.Name;
                terminateFile.Close();
                terminateFile = null;
                File.Delete(path);
            }
        }

        /// <summary>
        /// Deletes, on a background thread, the run directories older than a week.
        /// </summary>
        public void asyncDeleteOldFilesAndFolders()
        {
            new Thread(() => DeleteOld(RunDirectoryPrefix + "*", true)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Deletes, on a background thread, the terminate files that earlier players left.
        /// </summary>
        public void asyncDeleteOldTerminateFiles()
        {
            new Thread(() => DeleteOld(TerminateFilePrefix + "*", false)) { IsBackground = true }.Start();
        }

        private void DeleteOld(string searchPattern, bool directories)
        {
            try
            {
                if (!Directory.Exists(PlayerRootDirectory))
                {
                    return;
                }
                string[] paths = directories ? Directory.GetDirectories(PlayerRootDirectory, searchPattern) : Directory.GetFiles(PlayerRootDirectory, searchPattern);
                foreach (string path in paths)
                {
                    try
                    {
                        if (directories && Directory.GetLastWriteTime(path) < DateTime.Now.AddDays(-OldFilesDays))
                        {
                            Directory.Delete(path, true);
                        }
                        else if (!directories && path != (terminateFile != null ? terminateFile.Name : null))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn("could not delete " + path + ": " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException("error while deleting old files in " + PlayerRootDirectory, ex);
            }
        }
    }
}
