/*
 * Drives the universal recorder through a start, pause, resume and stop cycle and tracks where
 * that cycle stands in a small status value. It hands the recorded XML to the caller as a data
 * entry. Starting builds the run's working folder path, starts the recorder and shows a
 * transparent screen-marker overlay; stopping can keep the record and upload its screenshots. The
 * status value gates which calls act: stop and cancel only do work while recording is started or
 * paused. On shutdown, a size file is written after a successful stop, then old working folders
 * are pruned by age and total size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Cyvovel.UniversalDocumenter;
using Cyvovel.UniversalDocumenter.UserActionsLoggerUI;
using CyvovelPlayer.Wpf.Events;
using Cyvovel.Player.Record;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using EvleVio;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Utils;
using Cyvovel.Player.Gui;
using PlayerLogic.Interfaces;

namespace Cyvovel.Player.Record.UD
{
    public class UniversalRecorderEngine : IRecorderEngine
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// STARTED and PAUSED are the only states in which a stop does work; NOT_RUN marks an
        /// engine that ResumeUDRecording must start rather than just unpause.
        /// </summary>
        enum RecordingStatus { STARTED, PAUSED, STOPPED_SUCCEEDED, STOPPED_FAILED, NOT_RUN };

        private static readonly string UD_WORKING_DIR = "UDWorkingDir";
        private static readonly string INFO_FILE_NAME = "WorkingFolderFiles.info";
        /// <summary>
        /// Read once from the PlayerDirectories singleton when the type is initialised, not once
        /// per run.
        /// </summary>
        private static readonly string RECORDER_DIRECTORY = PlayerDirectories.getInstance().RecorderDirectory;
        /// <summary>
        /// 209715200 bytes is 200 × 1024 × 1024; once the working folders, counted newest first,
        /// reach this total, older folders are deleted.
        /// </summary>
        private static readonly int MAX_WORKING_FOLDERS_TOTAL_SIZE_IN_BYTE = 209715200; //200 MB
        /// <summary>
        /// Working folders without a usable size file are deleted only once they are older than
        /// this many days.
        /// </summary>
        private static readonly int MAX_DAYS_TO_KEEP_FAILED_RECORDINGS = 7;


        private UniversalRecorder universalRecorder;
        private string currentRunRecorderDir;
        private string currentUDWorkingDir;
        /// <summary>
        /// Set by the constructor and by the start, stop, pause, resume and restart methods;
        /// ShutDown writes the size file only when it is STOPPED_SUCCEEDED.
        /// </summary>
        private RecordingStatus recordingStatus;
        private readonly IRecordersDomains recordersDomains;
        /// <summary>
        /// While true, StartRecording only logs and leaves the status untouched, so a paused engine
        /// is started later through ResumeUDRecording.
        /// </summary>
        private bool isPaused;
        private bool isRecorderStarted;
        /// <summary>
        /// Created on each actual start after the recorder's Start call returns, hidden on stop and
        /// pause, and disposed in ShutDown.
        /// </summary>
        private TransparentOverlayForm screenMarkerForm;


        public UniversalRecorderEngine(IRecordersDomains recordersDomains, UniversalRecorderSettings settings, bool isPaused)
        {
            logger.Debug("Start C'tor");
            recordingStatus = RecordingStatus.NOT_RUN;
            // The recorder gets ReportGenerator.GenerateModelXML as a delegate along with the
            // settings, and its pause flag is kept in step with the engine's own isPaused field.
            universalRecorder = new UniversalRecorder(ReportGenerator.GenerateModelXML, settings);
            universalRecorder.SetIsPaused(isPaused);
            this.isPaused = isPaused;
            this.recordersDomains = recordersDomains;
            logger.Info("End C'tor");
        }

        public void StartRecording()
        {
            isRecorderStarted = true;
            logger.Debug("Start StartRecording()");
            if (!isPaused)
            {
                // Set before the work, so a failure below overwrites it with STOPPED_FAILED before
                // the wrapped exception is thrown.
                recordingStatus = RecordingStatus.STARTED;
                try
                {
                    currentRunRecorderDir = PlayerDirectories.getInstance().CurrentRunRecorderDir;
                    string outputScreenshotFolder = PlayerDirectories.getInstance().CurrentRunScreenshotDirectory;
                    // The working folder is a fixed-name subfolder of this run's recorder folder;
                    // deleteOldUDWorkingDir later searches for folders by that name.
                    currentUDWorkingDir = Path.Combine(currentRunRecorderDir, UD_WORKING_DIR);
                    logger.Info("currentRunRecorderDir=" + currentRunRecorderDir + " outputScreenshotFolder=" + outputScreenshotFolder + " currentUDWorkingDir=" + currentUDWorkingDir);

                    universalRecorder.Start(outputScreenshotFolder, currentRunRecorderDir, currentUDWorkingDir);

                    // The overlay's screen area comes from the recorder settings held by the
                    // IoC-resolved recorder logic, not from the settings passed to the
                    // constructor.
                    IRecorderLogic recorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
                    screenMarkerForm = new TransparentOverlayForm(recorderLogic.GetUniversalRecorderSettings().RecordedScreenHolder);
                    screenMarkerForm.Show();
                }
                catch (Exception e)
                {
                    recordingStatus = RecordingStatus.STOPPED_FAILED;
                    throw new StartRecordingException("Failed to start Universal Recorder", RecordingSystemType.UNIVERSAL_DOCUMENTER, e);
                }
            }
            else
            {
                logger.Debug("Universal recorder is not activated");
            }

            logger.Info("End StartRecording()");
        }

        public void RestartRecording()
        {
            logger.Debug("RestartRecording()");
            // Always discards the current record. Example for a paused engine: the stop leaves
            // STOPPED_SUCCEEDED, the status is reset to NOT_RUN, and StartRecording does nothing,
            // so the next ResumeUDRecording starts a fresh recording.
            StopRecording(false);
            if (isPaused)
            {
                recordingStatus = RecordingStatus.NOT_RUN;
            }
            StartRecording();
        }

        public void RestartPlayer()
        {
            logger.Debug("RestartPlayer()");
            RestartRecording();
        }

        public void StopRecording(bool keepRecord)
        {
            logger.Debug("StopRecording(). keepRecord=" + keepRecord.ToString());

            if (recordingStatus == RecordingStatus.STARTED || recordingStatus == RecordingStatus.PAUSED)
            {
                try
                {
                    // Windows recorded by other engines and the player's own process ids are
                    // passed in so the recorder can leave them out.
                    universalRecorder.Stop(keepRecord, recordersDomains.GetWindowsRecordedByOtherEngines(this), recordersDomains.GetPlayerSelfProcessIds());
                    if (keepRecord)
                    {
                        // Uploads run only when the record is kept, and only after the recorder
                        // has stopped.
                        uploadScreenshots();
                    }
                    recordingStatus = RecordingStatus.STOPPED_SUCCEEDED;
                    // The overlay is hidden through the UI dispatcher, directly when already on
                    // the UI thread and queued otherwise.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(
                        delegate
                        {
                            screenMarkerForm.Hide();
                        });
                }
                catch (Exception e)
                {
                    // A failed stop is not rethrown: the status records it, and an error message
                    // box request is sent through the MVVM Light messenger.
                    recordingStatus = RecordingStatus.STOPPED_FAILED;
                    logger.ErrorException("Failed to stop recording.", e);
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle,
                        CyvovelStrings.Error_UniversalRecordingSaveFailed, CyvovelStrings.Close, null,
                       "https://support.example/troubleshooting/unexpected-problem-error-message.htm"));
                }
            }
            else
            {
                logger.Debug("engine is already stopped.");
            }

            logger.Info("End StopRecording()");
        }

        private string[] getImagesFilePaths()
        {
            string[] filePaths = null;
            string CurrentRunScreenshotDir = PlayerDirectories.getInstance().CurrentRunScreenshotDirectory;
            if (Directory.Exists(CurrentRunScreenshotDir))
            {
                // Only top-level files matching UD_*.png are picked up; a missing folder gives
                // null, which uploadScreenshots treats as nothing to upload.
                filePaths = Directory.GetFiles(CurrentRunScreenshotDir, "UD_*.png", SearchOption.TopDirectoryOnly);
            }
            return filePaths;
        }

        private void uploadScreenshots()
        {
            logger.Debug("Strat uploadScreenshots()");
            string[] screenshotFilePaths = getImagesFilePaths();
            if (screenshotFilePaths != null)
            {
                foreach (string filePath in screenshotFilePaths)
                {
                    string screenshotName = Path.GetFileNameWithoutExtension(filePath);

                    try
                    {
                        // Each file is uploaded under its name without extension; a failed upload
                        // is logged and the loop carries on with the next file.
                        RecorderMgr.getInstance().ScreenshotHandler.UploadScreenshot(filePath, screenshotName);
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException("Error while uploading screenshot " + screenshotName, e);
                    }
                }
            }
            logger.Info("End uploadScreenshots()");
        }

        public void FillUploadLogRequest(UploadLogRequest uploadLogRequest)
        {
            logger.Info("Start FillUploadLogRequest()");
            // Raw actions are serialised only when debug logging is on, and the request object is
            // not changed here.
            if (logger.IsDebugEnabled)
            {
                try
                {
                    string xmlRawActions = universalRecorder.GetRawActionsAsXml();
                    logger.Debug(xmlRawActions);
                }
                catch (Exception e)
                {
                    logger.ErrorException("Error on GetRawActionsAsXml", e);
                }
            }
            logger.Info("End FillUploadLogRequest()");
        }

        public void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList)
        {
            logger.Debug("Start FillRecordingDataEntryList()");
            // The same check as in GetRecordingValidity: when nothing was recorded outside other
            // engines' windows and the player's own processes, no entry is added.
            if (!universalRecorder.wasSomethingRecorded(recordersDomains.GetWindowsRecordedByOtherEngines(this), recordersDomains.GetPlayerSelfProcessIds()))
            {
                return;
            }

            // The file is read as UTF-8; a null or empty result leads to the warning below and no
            // entry is added.
            string recoreddata = IOUtil.ReadUtf8FileSafe(currentRunRecorderDir + "ud.xml", "universal-recording");
            if (string.IsNullOrEmpty(recoreddata))
            {
                logger.Warn("No universal recording was read. A data entry will not be created for universal recorder.");
                return;
            }

            RecordingDataEntry entry = new RecordingDataEntry();
            entry.recSysType = RecordingSystemType.UNIVERSAL_DOCUMENTER;
            // The entry is marked as a universal recording with READY session status and carries
            // the whole XML read from the file.
            entry.sessionStatus = GuiSessionStatus.READY.ToString();
            entry.guiRecordXml = recoreddata;
            logger.Info("finished reading recording data from files");

            recordingDataEntryList.Add(entry);
            logger.Info("End FillRecordingDataEntryList()");
        }

        public void CancelRecording()
        {
            logger.Info("Start CancelRecording. recordingStatus=" + recordingStatus.ToString());
            // Outside STARTED or PAUSED there is nothing to cancel; a cancel is a stop that does
            // not keep the record.
            if (recordingStatus == RecordingStatus.STARTED || recordingStatus == RecordingStatus.PAUSED)
            {
                StopRecording(false);
            }
            logger.Info("End CancelRecording.");
        }

        public void FocusRecordedWindow()
        {
            return; //no recorded window
        }

        public RecordingValidity GetRecordingValidity()
        {
            RecordingValidity recordingValidity;
            // The record is valid only when something was recorded beyond other engines' windows
            // and the player's own processes; otherwise it is invalid with a single message.
            if (universalRecorder.wasSomethingRecorded(recordersDomains.GetWindowsRecordedByOtherEngines(this), recordersDomains.GetPlayerSelfProcessIds()))
            {
                recordingValidity = RecordingValidity.createValid();
                logger.Info("GetRecordingValidity(). record is valid");
            }
            else
            {
                List<string> recordingStatusMessages = new List<string>();
                recordingStatusMessages.Add(CyvovelStrings.NoOtherApplicationsWereRecordedDot);
                recordingValidity = RecordingValidity.createInvalid(recordingStatusMessages);
                logger.Info("GetRecordingValidity(). record is not valid. Nothing was Recorded.");
            }

            return recordingValidity;
        }

        /// <summary>
        /// These registration methods accept handlers without storing them, so this engine never
        /// calls any of them.
        /// </summary>
        public void RegisterStartProcessing(EventHandler<EventArgs> eventHandler) { }

        public void RegisterEndProcessing(EventHandler<EventArgs> eventHandler) { }


        // Events registration
        public void RegisterCurrentRecordedScreenChange(EventHandler<TelraVan.ScreenChangedEventArgs> eventHandler) { }

        public void RegisterUnexpectedRecordingTermination(EventHandler<TelraVan.TerminateEventArgs> eventHandler) { }

        /// <summary>
        /// Shutdown the Universal recorder engine.
        /// </summary>
        public void ShutDown()
        {
            logger.Debug("Start ShutDown(). Recording status = " + recordingStatus.ToString());

            // The size file is written before old folders are pruned, so the current folder's size
            // counts toward the total limit. After a failed stop no file is written, and the
            // folder falls under the age rule instead.
            if (recordingStatus == RecordingStatus.STOPPED_SUCCEEDED)
            {
                // write working folder info to file.
                writeFilesInfoFile();
            }
            //delete recorder form
            if (screenMarkerForm != null)
            {
                screenMarkerForm.SafeDispose();
            }

            // clear old working folders
            deleteOldUDWorkingDir();

            logger.Info("End ShutDown()");
        }

        private void writeFilesInfoFile()
        {
            logger.Debug("Start writeFilesInfoFile().");

            // Only files directly in the working folder are summed; subfolders are not counted.
            DirectoryInfo udWorkingDir = new DirectoryInfo(currentUDWorkingDir);
            FileInfo[] currentFilesInDir = udWorkingDir.GetFiles();
            long totalFilesSizeInByte = 0;
            foreach (FileInfo f in currentFilesInDir)
            {
                totalFilesSizeInByte = totalFilesSizeInByte + f.Length;
            }

            WorkingFolderFilesInfo workingFolderFilesInfo = new WorkingFolderFilesInfo() { TotalFilesSizeInByte = totalFilesSizeInByte };
            string infoFiePath = Path.Combine(currentUDWorkingDir, INFO_FILE_NAME);

            logger.Debug("write the total working folder size in fileInfo. TotalFilesSizeInByte=" + totalFilesSizeInByte.ToString() + "file name=" + infoFiePath);
            try
            {
                // The file is overwritten each time; a write error is only logged and leaves the
                // folder without a usable size for later cleanup.
                using (TextWriter tw = new StreamWriter(infoFiePath, false))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(WorkingFolderFilesInfo));
                    xs.Serialize(tw, workingFolderFilesInfo);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error writting workingFolderFilesInfo into: " + infoFiePath, ex);
            }
            logger.Debug("End writeFilesInfoFile()");
        }

        private long getUDWorkingDirSize(DirectoryInfo udWorkingDir)
        {
            logger.Debug("Start getUDWorkingDirSize(). Dir=" + udWorkingDir.FullName);
            // Stays 0 when the folder or the size file is missing or the file cannot be read, and
            // the cleanup treats 0 as having no size file.
            long totalFilesSizeInByte = 0;
            if (udWorkingDir.Exists)
            {
                string infoFiePath = Path.Combine(udWorkingDir.FullName, INFO_FILE_NAME);
                if (File.Exists(infoFiePath))
                {
                    try
                    {
                        using (TextReader reader = new StreamReader(infoFiePath))
                        {
                            XmlSerializer xs = new XmlSerializer(typeof(WorkingFolderFilesInfo));
                            WorkingFolderFilesInfo filesInfo = (WorkingFolderFilesInfo)xs.Deserialize(reader);
                            totalFilesSizeInByte = filesInfo.TotalFilesSizeInByte;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.WarnException("error while reading file " + infoFiePath, e);
                    }
                }
            }

            return totalFilesSizeInByte;

        }

        private void deleteOldUDWorkingDir()
        {
            try
            {
                logger.Info("start deleting old " + UD_WORKING_DIR + " direcories . In folder =" + RECORDER_DIRECTORY);
                DirectoryInfo playerDirectoryInfo = new DirectoryInfo(RECORDER_DIRECTORY);

                if (playerDirectoryInfo.Exists)
                {
                    // Every folder with the working-folder name anywhere under the recorder
                    // directory is found, including the current run's.
                    DirectoryInfo[] listOfDirectories = playerDirectoryInfo.GetDirectories(UD_WORKING_DIR, SearchOption.AllDirectories);
                    logger.Debug(listOfDirectories.Length.ToString() + " directories were found");
                    SortedDictionary<long, DirectoryInfo> sortedOldDir = new SortedDictionary<long, DirectoryInfo>();
                    foreach (DirectoryInfo oldDir in listOfDirectories)
                    {
                        // Negating the creation ticks makes the ascending SortedDictionary yield
                        // the newest folder first. For example, a folder created at tick 200 gets
                        // key -200 and comes before one created at tick 100, whose key is -100.
                        long sortKey = oldDir.CreationTime.Ticks * -1;
                        sortedOldDir.Add(sortKey, oldDir);
                    }
                    long totalFilesSizeInByte = 0;
                    int deletedOldFolders = 0;

                    foreach (DirectoryInfo oldDir in sortedOldDir.Values)
                    {
                        try
                        {
                            long udWorkingDirSize = 0;
                            // Sizes are read only until the limit is reached; after that, every
                            // older folder sees a size of 0.
                            if (totalFilesSizeInByte < MAX_WORKING_FOLDERS_TOTAL_SIZE_IN_BYTE)
                            {
                                udWorkingDirSize = getUDWorkingDirSize(oldDir);
                                totalFilesSizeInByte = totalFilesSizeInByte + udWorkingDirSize;
                            }

                            // A folder lacks size data when its size is 0 or it has no size file;
                            // such a folder older than the day limit is deleted and the loop moves
                            // on.
                            string infoFiePath = Path.Combine(oldDir.FullName, INFO_FILE_NAME);

                            // if udWorkingDirSize==0 then there is no INFO_FILE_NAME or it didn't know how to parse it. 
                            if ((udWorkingDirSize == 0) || (!File.Exists(infoFiePath)))
                            {
                                //if this is not recent recording then it is a old files that we should delete.
                                if ((DateTime.Now - oldDir.CreationTime).TotalDays > MAX_DAYS_TO_KEEP_FAILED_RECORDINGS)
                                {
                                    oldDir.Delete(true);
                                    deletedOldFolders++;
                                    continue;
                                }
                            }
                            //if the total size exceed the limit delete the oldest files (not to the current universal recording)
                            if (totalFilesSizeInByte >= MAX_WORKING_FOLDERS_TOTAL_SIZE_IN_BYTE && !oldDir.FullName.Equals(currentUDWorkingDir))
                            {
                                // Example: the newest folder holds 150 MB and the next 80 MB, so
                                // after the second the total is 230 MB. That second folder and
                                // every older one are then deleted, except the current run's
                                // folder. A recent folder without size data is also deleted here
                                // once the limit is reached.
                                oldDir.Delete(true);
                                deletedOldFolders++;
                            }


                        }
                        catch (Exception e2)
                        {
                            // A folder that cannot be deleted is logged, and the loop moves on to
                            // the next one.
                            logger.WarnException("error while deleting folder " + oldDir.FullName, e2);
                        }
                    }

                    logger.Info(deletedOldFolders + " old recordings were deleted.");
                }
            }
            catch (Exception e)
            {
                // Any failure in listing or sorting ends the cleanup with a warning, and ShutDown
                // carries on without seeing it.
                logger.WarnException("error while deleting old folders.", e);
            }
        }

        public string GetCurrentRecordedScreenDesc()
        {
            return null; //no screen descriptions for universal recorder
        }

        /// <summary>
        /// Pauses recording and hides the screen marker
        /// </summary>
        public void PauseUDRecording()
        {
            // Expects an earlier start to have created the overlay. The status becomes PAUSED so
            // that a later stop or cancel still acts.
            universalRecorder.SetIsPaused(true);
            isPaused = true;
            screenMarkerForm.Hide();
            recordingStatus = RecordingStatus.PAUSED;
        }

        /// <summary>
        /// Resumes recording, starting it if it has not run yet
        /// </summary>
        public void ResumeUDRecording()
        {
            // The pause flag is cleared first, since StartRecording does nothing while isPaused is
            // true.
            universalRecorder.SetIsPaused(false);
            isPaused = false;
            if (recordingStatus == RecordingStatus.NOT_RUN)
            {
                StartRecording();
            }
            else
            {
                if (recordingStatus == RecordingStatus.PAUSED)
                {
                    recordingStatus = RecordingStatus.STARTED;
                }
                // A BLACK record status in the recorder's settings is switched to OFF on resume;
                // other values are left as they are.
                if (universalRecorder.settings.BlackWhiteState.RecordStatus == UniversalRecorderStatus.BLACK)
                {
                    universalRecorder.settings.BlackWhiteState.RecordStatus = UniversalRecorderStatus.OFF;
                }
                screenMarkerForm.Show();
            }
        }

        /// <summary>
        /// Checks if recorder was paused
        /// </summary>
        public bool IsPaused()
        {
            return isPaused;
        }
    }

    /// <summary>
    /// Serialised as a root element holding totalFilesSizeInByte; writeFilesInfoFile writes it and
    /// getUDWorkingDirSize reads it back.
    /// </summary>
    [XmlRoot("root")]
    public class WorkingFolderFilesInfo
    {
        [XmlElement(ElementName = "totalFilesSizeInByte")]
        public long TotalFilesSizeInByte { get; set; }
    }
}
