/*
 * Saves the data of a test run that could not be sent into a zip package under the player root
 * directory, and later sends that data again. CreateRecoveryZipFile writes five things into one
 * package: a key=value properties part, the run's screenshots, the web screenshots, and two
 * XML-serialized requests. RecoverFailedRuns walks every for_recovery_* file. For each one,
 * RecoverFailedRun opens the package (OpenZipFile), reads its properties (GetZipProperties) and
 * asks the user, then resends the main request, the log request and the screenshots in that order.
 * A RecoveryObj carries the open package, its sorted parts and the parsed values between these
 * steps, while the static applyToAll flag, set from the popups, lets one answer cover the
 * remaining packages.
 */
namespace Cyvovel.Player.Recovery
{
    using EvleVio.Localization;
    using WeltaRa.Config;
    using WeltaRa.Data.Enums;
    using WeltaRa.PlayerData;
    using WeltaRa.Utils;
    using WeltaRa.WebSite;
    using WeltaRa.WebSite.ResponseXml;
    using TelraVan;
    using CyvovelPlayer.Wpf.Events;
    using Player.Screenshot;
    using Player.WebSite;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Packaging;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;

    public class RecoveryUtils
    {
        /// <summary>
        /// Keys of the properties part. Each is written as the key followed by its value on one
        /// line, and GetZipProperties finds lines by the same strings with Contains, so the writer
        /// and the reader must share these values.
        /// </summary>
        private static string PROPERTIES_FILE_NAME = "recoveryParams.txt";
        private static string REQUEST_TYPE = "request.type=";
        private static string UID = "uid=";
        private static string GROUP_ID = "group.id=";
        private static string TEST_NAME = "test.name=";
        private static string APPEND = "append=";

        /// <summary>
        /// Maps the short type name stored under request.type= back to the type to deserialize. The
        /// static constructor fills it with the two request types RecoverRequest can resend, so a
        /// package holding any other type name fails recovery.
        /// </summary>
        private static Dictionary<String, Type> requestTypes = new Dictionary<String, Type>();

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        static RecoveryUtils()
        {
            requestTypes.Add("FinishPlaybackRequest", typeof(FinishPlaybackRequest));
            requestTypes.Add("UploadMultiRecordingRequest", typeof(UploadMultiRecordingRequest));
        }

        #region zip creation

        /// <summary>
        /// Builds a package named for_recovery_&lt;FormattedDate&gt;.zip in the player root.
        /// FileMode.OpenOrCreate means that a package with the same date text already present is
        /// opened and added to rather than replaced. Any exception is only logged, so the caller
        /// gets no signal that the package is missing or partial.
        /// </summary>
        public static void CreateRecoveryZipFile<T>(T request, UploadLogRequest uploadLogRequest, string playerLauncInfoUid, string screenshotsGroupId, string testName, List<Screenshot> webScreenshots) where T : new()
        {
            logger.Info("Starting to zip files for later recovery");

            PlayerDirectories playerDirs = PlayerDirectories.getInstance();

            string screenshotPath = playerDirs.CurrentRunScreenshotDirectory;
            string webScreenshotsPath = playerDirs.CurrentRunWebRecorderScreenshotDirectory;
            string formattedDate = playerDirs.FormattedDate;

            string zipFileName = playerDirs.PlayerRootDirectory + "for_recovery_" + formattedDate  + ".zip";
            // Append is recorded as True only for an UploadMultiRecordingRequest whose append flag
            // is set; every other request stores False.
            bool isAppend = request.GetType() == typeof(UploadMultiRecordingRequest) && (request as UploadMultiRecordingRequest).append;

            try
            {
                using (Package zip = Package.Open(zipFileName, FileMode.OpenOrCreate))
                {
                    AddPropertiesFileToZip(zip, request, playerLauncInfoUid, screenshotsGroupId, testName, isAppend);
                    AddScreenshotsToZip(zip, screenshotPath);
                    AddWebScreenshotsToZip(zip, webScreenshots, webScreenshotsPath);
                    // The isLog flag selects the file name that GetRequestFullFileName returns for
                    // each request. OpenZipFile later tells the two parts apart by the name
                    // endings _uploadLogRequest.xml and _request.xml.
                    AddRequestFileToZip(zip, request, false);
                    AddRequestFileToZip(zip, uploadLogRequest, true);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Problem creating recovery zip file", e);
            }

            logger.Info("Done zipping");
        }

        //add request file to zip
        private static void AddRequestFileToZip<T>(Package zip, T request, bool isLog) where T : new()
        {
            // Serializes the request to an XML file on disk, copies that file into the package
            // root (empty folder), and then deletes it. If writing or adding throws, the delete is
            // skipped and the exception reaches the catch in CreateRecoveryZipFile.
            string requestFileName = PlayerDirectories.getInstance().GetRequestFullFileName( isLog);
            FileSystemUtils.WriteToXmlFile<T>(requestFileName, request, false);
            FileSystemUtils.AddFileToZip(zip, requestFileName, "");
            File.Delete(requestFileName);
        }

        //add properties file
        private static void AddPropertiesFileToZip<T>(Package zip, T request, string playerLauncInfoUid, string screenshotsGroupId, string testName, bool isAppend)
        {
            // The properties text is built in memory and handed to CreateFileInZip as its own part
            // at the package root.
            Uri propertiesFileUri = PackUriHelper.CreatePartUri(new Uri(PROPERTIES_FILE_NAME, UriKind.Relative));
            string propertiesContent = "";
            // Stores the short runtime type name, for example FinishPlaybackRequest, which
            // RecoverRequest later looks up in requestTypes.
            propertiesContent += REQUEST_TYPE + request.GetType().Name + Environment.NewLine;
            propertiesContent += UID + playerLauncInfoUid + Environment.NewLine;
            propertiesContent += GROUP_ID + screenshotsGroupId + Environment.NewLine;
            propertiesContent += TEST_NAME + testName + Environment.NewLine;
			// bool.ToString gives True or False, which are forms that bool.Parse accepts when
			// GetZipProperties reads the line back.
			propertiesContent += APPEND + isAppend.ToString() + Environment.NewLine;

            FileSystemUtils.CreateFileInZip(zip, propertiesFileUri, propertiesContent);
        }

        //adds screenshots to zip
        private static void AddScreenshotsToZip(Package zip, string screenshotFolder)
        {
            // A null folder skips the run screenshots. Directory.GetFiles returns only top-level
            // files, so subfolders are not included.
            if (screenshotFolder != null)
            {
                string[] screenshotFilesNames = Directory.GetFiles(screenshotFolder);
                string folderInZip = GetScreenshotsFolderInZip(screenshotFolder);
                foreach (string screenshotFileName in screenshotFilesNames)
                {
                    FileSystemUtils.AddFileToZip(zip, screenshotFileName, folderInZip);
                }
            }
        }

        //adds web screenshots to zip
        private static void AddWebScreenshotsToZip(Package zip, List<Screenshot> webScreenshots, string screenshotFolder)
        {
            // Both the list and the folder must be non-null here, because the folder is split and
            // the list is enumerated.
            string folderInZip = GetScreenshotsFolderInZip(screenshotFolder);
            foreach (Screenshot sc in webScreenshots)
            {
                // Null entries are skipped. Each file is stored as <ScreenshotId>.png, so after
                // extraction its base name is the screenshot id that UploadScreenshots passes to
                // the handler.
                if (sc != null)
                {
                    FileSystemUtils.AddFileToZip(zip, sc.Path, folderInZip, sc.ScreenshotId + ".png");
                }
            }
        }

        //generates the zip folder path for screenshots
        private static string GetScreenshotsFolderInZip(string screenshotFolder)
        {
            // Takes the second-to-last path segment. For "C:\p\run1\" the split yields [...,
            // "run1", ""], which gives "screenshots\run1\"; without a trailing separator, the
            // parent folder's name would be taken instead.
            string[] splitFolder = screenshotFolder.Split('\\', '/');
            return @"screenshots\" + splitFolder[splitFolder.Length - 2] + @"\";
        }
        #endregion

        #region zip extraction
        public static bool IsRecoveryFilesExist()
        {
            // True when at least one for_recovery_* file exists in the player root.
            return GetRecoveryFiles().Length != 0;
        }

        public static string[] GetRecoveryFiles()
        {
            // Searches only the top level of the player root, and the pattern matches any file
            // starting with for_recovery_, whatever its extension.
            return Directory.GetFiles(PlayerDirectories.getInstance().PlayerRootDirectory, "for_recovery_*");
        }

        //open zip of failed test run and recover it
        public static void RecoverFailedRuns()
        {
           string[] filesPath = GetRecoveryFiles();

            // userApprove holds the last answer across iterations. Because it starts at None, the
            // first package is processed only when applyToAll is false at entry.
            DialogResult userApprove = DialogResult.None;
            foreach (string file in filesPath)
            {
                try
                {
                    logger.Info("Starting to recover from file: " + file);
                    
                    bool deleteZip = false;
                    // RecoverFailedRun runs when no apply-to-all answer is active, or when one is
                    // active and the last answer was Yes. Otherwise the previous answer is reused
                    // without opening the package: a package under a reused No is deleted, and one
                    // under a reused Abort or Ignore is kept.
                    if (!applyToAll || (applyToAll && userApprove == DialogResult.Yes))
                        userApprove = RecoverFailedRun(file, out deleteZip);
                    // The answer overrides the success flag. Ignore and Abort keep the package,
                    // and No deletes it even though nothing was sent; any other answer keeps what
                    // RecoverFailedRun reported.
                    if (userApprove == DialogResult.Ignore || userApprove == DialogResult.Abort)
                        deleteZip = false;
                    if (userApprove == DialogResult.No)
                        deleteZip = true;

                    // The package's age comes from the date in its file name. Days counts whole
                    // days: a package 30 days and 23 hours old gives 30 and is kept, while one 31
                    // days old gives 31 and is deleted whatever the answer.
                    DateTime date = PlayerDirectories.ParseDateFromRecoveryFilePath(file);
                    bool isOlderThan30Days = (DateTime.Now - date).Days > 30;
                    //erase zip only of success or 30 days passed
                    if (deleteZip || isOlderThan30Days)
                        File.Delete(file);

                }
                catch (Exception e)
                {
                    // An exception, such as bool.Parse rejecting the append value or a missing
                    // part, skips only this package, which is neither deleted nor retried in this
                    // loop.
                    logger.Warn("Problem recovering from: " + file + " cause: " + e.Message);
                }
            }
        }

        //recover test from zip
        private static DialogResult RecoverFailedRun(string recoveryFilePath, out bool success)
        {
            // Returns the user's answer and sets success. Failures before or during the request
            // send return Abort, which the caller treats as keep. A declined popup returns its
            // answer, with success still true from the properties step.
            RecoveryObj recoveryObj = new RecoveryObj() { RecoveryFilePath = recoveryFilePath };

            DialogResult res = DialogResult.Abort; 
            success = OpenZipFile(recoveryObj);

            if (!success)
                return res;

            DialogResult userChoice;
            // Disposing the package here closes the file opened in OpenZipFile, including on the
            // early returns, before the caller may delete it.
            using (recoveryObj.Zip)
            { 
                success = GetZipProperties(recoveryObj);

                if (!success)
                    return res;

                // With apply-to-all active the popup is skipped and Yes is assumed. In that case
                // the caller reaches this point only after a Yes.
                if (applyToAll)
                    userChoice = DialogResult.Yes;
                else
                    userChoice = ShowRecoveryPopup(recoveryObj);

                if (userChoice == DialogResult.Yes)
                {
                    // The main request must succeed before anything else is sent. On failure the
                    // package is kept and neither the log nor the screenshots are uploaded.
                    success = RecoverRequest(recoveryObj);
                    if (!success)
                        return res;
                    // The log and screenshot uploads are best effort: their exceptions are only
                    // logged, and the package still counts as recovered.
                    try
                    {
                        RecoverLogRequest(recoveryObj.LogRequestPart);
                    }
                    catch (Exception e)
                    {
                        logger.Warn("Problem recovering log from: " + recoveryObj.RecoveryFilePath + " cause: " + e.Message);
                    }
                    try
                    {
                        UploadScreenshots(recoveryObj);
                    }
                    catch (Exception e)
                    {
                        logger.Warn("Problem recovering screenshots from: " + recoveryObj.RecoveryFilePath + " cause: " + e.Message);
                    }
                    // The result popup can turn apply-to-all on or off for the packages that
                    // follow.
                    ShowRecoveryResultPopup(recoveryObj, true);
                }
            }

            return userChoice;
        }

        //open popup informing user on recovering result 
        private static void ShowRecoveryResultPopup(RecoveryObj recoveryObj, bool success)
        {
            // Shows the outcome with the test name and package date through a synchronous
            // Messenger send, then reads back the result the handler stored on the event. A Cancel
            // result turns apply-to-all on; any other result turns it off.
            DateTime date = PlayerDirectories.ParseDateFromRecoveryFilePath(recoveryObj.RecoveryFilePath);
            string doneRecovering = success ? CyvovelStrings.DoneRecovering : CyvovelStrings.FailedToRecover; 
            string caption = string.Format(CyvovelStrings.FinishRecover, doneRecovering, recoveryObj.TestName, date);

            // The title is chosen with IsRecorder here, whereas ShowRecoveryPopup tests IsPlayer,
            // so a mode that is neither gets the player title here and the recorder title there.
            string title = LaunchModeHelper.IsRecorder(PlayerAppContext.GetInstance().LaunchMode)
                          ? CyvovelStrings.CyvovelRecorderTitle
                          : CyvovelStrings.CyvovelPlayerTitle;

            OpenCyvovelMessageBoxEvent cyvovelInfo = new OpenCyvovelMessageBoxEvent(
             MessageBoxResult.None, title, caption,
             CyvovelStrings.CyvovelMessageBoxOperations_Abort,
             CyvovelStrings.Continue);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(cyvovelInfo);
            applyToAll = (cyvovelInfo.MessageBoxResult == System.Windows.MessageBoxResult.Cancel);
        }

        //open popup to get approval on recovering 
        private static DialogResult ShowRecoveryPopup(RecoveryObj recoveryObj)
        {
            bool isOwner = false;

            // isOwner becomes true only for a non-append upload request whose uid the server
            // answers with a true BooleanResultResponse. FinishPlaybackRequest packages and append
            // uploads never query the server.
            if (recoveryObj.RequestType != typeof(FinishPlaybackRequest).Name)
            {
                if (!recoveryObj.IsAppend)
                {
                    AppBaseResponse appBaseResponse = Player.WebSite.PlayerWebSiteFacade.GetInstance().CheckIfScenarioExistsRequest(recoveryObj.PlayerLaunchInfoUid);
                    // Any other response type counts as false.
                    isOwner = appBaseResponse is BooleanResultResponse && ((BooleanResultResponse)appBaseResponse).result;
                }                
            }

            DateTime date = PlayerDirectories.ParseDateFromRecoveryFilePath(recoveryObj.RecoveryFilePath);
            // Empty strings drop the append part and the owner part from the formatted caption.
            string append_caption = recoveryObj.IsAppend ? CyvovelStrings.RecordingToRecoverAppend : "";
            string ownerNote = isOwner ? CyvovelStrings.RecordingToRecoverNote : "";
            string caption = string.Format(CyvovelStrings.RecordingToRecover, append_caption, date, recoveryObj.TestName, ownerNote);

            string title = LaunchModeHelper.IsPlayer(PlayerAppContext.GetInstance().LaunchMode)
                         ? CyvovelStrings.CyvovelPlayerTitle
                         : CyvovelStrings.CyvovelRecorderTitle;

            // The current applyToAll is passed in so the dialog can show it. After the synchronous
            // send, the handler's choice for it is read back along with the answer.
            OpenRecoverMessageBoxEvent cyvovelInfo = new OpenRecoverMessageBoxEvent(DialogResult.None, title, caption, false, applyToAll);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<OpenRecoverMessageBoxEvent>(cyvovelInfo);

            applyToAll = cyvovelInfo.ApplyToAll;
            return cyvovelInfo.DialogResult;
        }

        //reads the properties file of the zip folder
        private static bool GetZipProperties(RecoveryObj recoveryObj)
        {
            // Reads the properties part line by line. Each line is assigned to the first key it
            // contains, and the key text is removed with Replace, so "uid=abc" yields "abc". Keys
            // never seen leave their property null, and an append value that bool.Parse rejects
            // throws out to the caller.
            using (Stream stream = recoveryObj.PropertiesPart.GetStream(FileMode.Open))
            {
                //Open the stream and read it back
                using (StreamReader reader = new StreamReader(stream))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (line.Contains(REQUEST_TYPE))
                            recoveryObj.RequestType = line.Replace(REQUEST_TYPE, "");
                        else if (line.Contains(UID))
                            recoveryObj.PlayerLaunchInfoUid = line.Replace(UID, "");
                        else if (line.Contains(GROUP_ID))
                            recoveryObj.ScreenshotGroupId = line.Replace(GROUP_ID, "");
                        else if (line.Contains(TEST_NAME))
                            recoveryObj.TestName = line.Replace(TEST_NAME, "");
						else if (line.Contains(APPEND))
                            recoveryObj.IsAppend = bool.Parse(line.Replace(APPEND, ""));
                    }
                }
            }
            // Request type, uid and group id are required, while test name and append may be
            // absent. A failure shows the failed-result popup, which also updates applyToAll.
            if (recoveryObj.RequestType == null || recoveryObj.PlayerLaunchInfoUid == null || recoveryObj.ScreenshotGroupId == null)
            {
                logger.Error("Couldn't parse recovery properties file: requestType="
                    + recoveryObj.RequestType + " playerLaunchInfoUid="
                    + recoveryObj.PlayerLaunchInfoUid
                    + " groupId=" + recoveryObj.ScreenshotGroupId);
                ShowRecoveryResultPopup(recoveryObj, false);
                return false;
            }

            return true;
        }

        //recovers request from zip file (either FinishPlaybackRequest or UploadMultiRecordingRequest) 
        private static bool RecoverRequest(RecoveryObj recoveryObj)
        {
            // RequestType is non-null here because GetZipProperties rejects a missing one.
            Type requestType; 
            bool isValid = requestTypes.TryGetValue(recoveryObj.RequestType, out requestType);
            bool success = false;

            if (isValid)
            {
                recoveryObj.Type = requestType;
                // Deserializes the main request part into the mapped type. The request is then
                // resent through the website facade method that matches its type.
                object request = GetRequestFromZipFile(recoveryObj.RequestPart, requestType);
                if (request != null)
                {
                    if (requestType == typeof(FinishPlaybackRequest))
                        success = Player.WebSite.PlayerWebSiteFacade.GetInstance().RecoverFinishTest((FinishPlaybackRequest)request);
                    else
                        success = Player.WebSite.PlayerWebSiteFacade.GetInstance().RecoverScenarioUpload((UploadMultiRecordingRequest)request);
                }
            }

            // An unknown type name, a null deserialization result or a false result from the
            // facade all end here, with one error log and the failed-result popup.
            if (!success)
            {
                logger.Error("Failed to send recovery request to cyvovel.");
                ShowRecoveryResultPopup(recoveryObj, success);
            }
            return success;
        }

        private static void RecoverLogRequest(PackagePart logRequestPart)
        {
            // A missing log part makes GetStream throw, and RecoverFailedRun catches and logs that
            // exception.
            UploadLogRequest request = (UploadLogRequest) GetRequestFromZipFile(logRequestPart, typeof(UploadLogRequest));
            UpdateLogWithRecoveryInfo(request);
            // A failed log upload is only logged, and recovery continues with the screenshots.
            if (!PlayerWebSiteFacade.UploadLog(request))
                logger.Error("Failed to send player log to cyvovel, continuing..");
        }

        private static void UpdateLogWithRecoveryInfo(UploadLogRequest request)
        {
            // Decodes the stored base64 log and prefixes a line naming the current session's uid.
            // The result is stored back as base64 on the same request object, which the caller
            // then uploads.
            string uid = Player.WebSite.PlayerWebSiteFacade.GetInstance().GetUid();
            string recoveryContent = "Recovered with uid= " + uid + ", details on recovery can be found in log of " + uid + "\n\n";
            string logContent = IOUtil.convertBase64ToString(request.logBase64);
            logContent = recoveryContent + logContent;
            byte[] textAsBytes = System.Text.Encoding.Default.GetBytes(logContent);
            request.logBase64 = Convert.ToBase64String(textAsBytes);
    }


        //deserializes xml to type object
        private static Object GetRequestFromZipFile(PackagePart requestPart, Type type)
        {
            // The XmlSerializer is built for the runtime type passed in, so callers cast the
            // returned object to that type.
            using (Stream stream = requestPart.GetStream(FileMode.Open))
            {
                System.Xml.Serialization.XmlSerializer formatter = new System.Xml.Serialization.XmlSerializer(type);
                return formatter.Deserialize(stream);
            }
        }

        //send all web and non web screenshots to cyvovel and deletes screenshots folder
        private static void UploadScreenshots(RecoveryObj recoveryObj)
        {
            // copy screenshots to root folder
            string screenshotsDir = GetScreenshotsDirFromZip(recoveryObj.RecoveryFilePath, recoveryObj.ScreenshotsParts);

            // Screenshots are first extracted into a folder beside the package. The handler is
            // bound to the stored group id and uid.
            ScreenshotHandler scHandler = new ScreenshotHandler(screenshotsDir, recoveryObj.ScreenshotGroupId, recoveryObj.PlayerLaunchInfoUid);
            string[] screenshotFiles = Directory.GetFiles(screenshotsDir);

            //upload each screenshot;
            foreach (string fullFileName in screenshotFiles)
            {
                // Derives the file name without folder or extension. For
                // "C:\r\for_recovery_X\42.png", folderIndex points after the last backslash and
                // extensionIndex at the dot, giving "42". A file with no dot after the last
                // backslash is skipped.
                int folderIndex = fullFileName.LastIndexOf("\\") + 1; //start 
                int extensionIndex = fullFileName.LastIndexOf(".");

                if (extensionIndex > folderIndex)
                {
                    string file = fullFileName.Substring(folderIndex, extensionIndex - folderIndex);
                    scHandler.UploadScreenshot(fullFileName, file, recoveryObj.PlayerLaunchInfoUid);
                }
            }
            //wait until upload done
            while (!scHandler.IsUploadDone(recoveryObj.ScreenshotGroupId))
            {
                // Polls once per second until the handler reports the group finished, so the
                // calling thread blocks for the whole upload. The extracted folder and its
                // contents are deleted afterwards.
                Thread.Sleep(1000);
            }
            scHandler.FinishUpload();
            Directory.Delete(screenshotsDir, true);
        }

        //open zip file stream
        private static bool OpenZipFile(RecoveryObj recoveryObj)
        {
            // The set is created before the package is opened, so it exists even for a package
            // with no screenshot parts.
            recoveryObj.ScreenshotsParts = new HashSet<PackagePart>();
            // Removing the backslash leaves "screenshots", which is matched against part URIs;
            // pack URIs use forward slashes.
            string screenshotsPath = (@"screenshots\").Replace("\\", ""); 
            recoveryObj.Zip = Package.Open(recoveryObj.RecoveryFilePath);

            // On success the package stays open, and RecoverFailedRun's using block later closes
            // it.
            if (recoveryObj.Zip != null)
            {

                // get zip folder contents
                foreach (PackagePart part in recoveryObj.Zip.GetParts())
                {
                    // Parts are sorted by substrings of their URI. A part matching none of them is
                    // ignored, and if two parts match the same single-part kind, the later one
                    // wins.
                    string partUri = part.Uri.ToString();

                    if (partUri.Contains("_uploadLogRequest.xml"))
                        recoveryObj.LogRequestPart = part;
                    else if (partUri.Contains("_request.xml"))
                        recoveryObj.RequestPart = part;
                    else if (partUri.Contains(screenshotsPath))
                        recoveryObj.ScreenshotsParts.Add(part);
                    else if (partUri.Contains(PROPERTIES_FILE_NAME))
                        recoveryObj.PropertiesPart = part;
                }
                return true;
            }

            logger.Error("Failed to open zip file: " + recoveryObj.RecoveryFilePath);
            ShowRecoveryResultPopup(recoveryObj, false);
            return false;
        }

        private static string GetScreenshotsDirFromZip(string recoveryFilePath, HashSet<PackagePart> screenshotsPackageParts)
        {
            //create temp folder to extract screenshots
            string screenshotsDir = recoveryFilePath.Replace(".zip", @"\");
            // The folder is the package path with .zip replaced by a backslash, so
            // "C:\r\for_recovery_X.zip" extracts to "C:\r\for_recovery_X\".
            Directory.CreateDirectory(screenshotsDir);

            // copy each screenshot from zip to temp folder
            foreach (PackagePart screen in screenshotsPackageParts)
            {
                string screenFileName = screen.Uri.ToString();
                // Only the text after the last slash of the part URI is kept. Run and web
                // screenshots from different zip folders therefore land in one flat folder, and
                // File.Create overwrites any file with the same name.
                screenFileName = screenFileName.Substring(screenFileName.LastIndexOf("/") + 1);
                using (Stream fileStream = File.Create(screenshotsDir + screenFileName))
                using (Stream partStream = screen.GetStream()) //read screenshot files from zip
                {
                    FileSystemUtils.CopyStream(partStream, fileStream);
                }
            }
            return screenshotsDir;
        }
       
        #endregion

        /// <summary>
        /// Per-package state passed between the recovery steps. OpenZipFile fills the package and
        /// parts, GetZipProperties fills the string and flag values, and RecoverRequest fills the
        /// resolved Type.
        /// </summary>
        public class RecoveryObj
        {
            public string RecoveryFilePath { get; set; }
            public PackagePart RequestPart { get; set; }
            public PackagePart LogRequestPart { get; set; }
            public HashSet<PackagePart> ScreenshotsParts { get; set; }
            public PackagePart PropertiesPart { get; set; }
            /// <summary>
            /// Opened by OpenZipFile and disposed by RecoverFailedRun.
            /// </summary>
            public Package Zip { get; set; }
            public string PlayerLaunchInfoUid { get; set; }
            public string RequestType { get; set; }
            public Type Type { get; set; }
            public string ScreenshotGroupId { get; set; }
            public string TestName { get; set; }
            public bool IsAppend { get; set; }

        }
        /// <summary>
        /// Shared across packages and calls. Only the two popups assign it, and it keeps its value
        /// between calls of RecoverFailedRuns, so an earlier choice affects the next run's first
        /// package.
        /// </summary>
        private static bool applyToAll = false;
    }
}
