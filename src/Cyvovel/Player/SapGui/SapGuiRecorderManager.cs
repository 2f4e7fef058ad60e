/*
 * Runs a recording or playback session against the SAP GUI through a scripting connector. It opens
 * a connection, sends a start command to the ZP_RECORD transaction, and then checks the result
 * twice: once from the status bar message and once from a formats file written on the server side.
 * That file is read into the shared user-formats object and the process-wide statistics singleton.
 * Each failed check sends one error-dialog event through the MvvmLight messenger. RunRecordingEnd
 * sends the matching end command, may retry it once, and closes the GUI recorder file. The class
 * also takes screenshots at request boundaries, builds synchronization commands and tracks whether
 * a real transaction has been entered.
 */
using GalaSoft.MvvmLight.Messaging;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using WeltaRa.Text;
using Cyvovel.Player.Record;
using Cyvovel.Player.Record.SAP;
using Cyvovel.Player.Screenshot;
using Cyvovel.Player.WebSite;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using CyvovelPlayer.Wpf.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Cyvovel.Player.SapGui
{
    /// <summary>
    /// Keeps only a little state of its own: a connection id fixed for the life of the instance,
    /// the current capture object, and two flags, one for a started recording and one for an
    /// entered transaction. Most paths, modes and statistics come from the PlayerDirectories,
    /// PlayerAppContext and StatisticsMgr singletons at the moment of each call. A change to those
    /// singletons between a start and an end call therefore changes what the end call does.
    /// </summary>
    public class SapGuiRecorderManager : ISapGuiRecorderManager
    {
        /// <summary>
        /// The one connector used for every GUI interaction here: sending commands, reading the
        /// status bar type and text, setting and clearing the session recording flags, and opening
        /// and closing the GUI recorder file.
        /// </summary>
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;

        /// <summary>
        /// Screenshot taker that ConfigureScreenshotUpload replaces on each recording start. It is
        /// null before the first start and whenever screenshots are disabled, and Capture checks
        /// for null before using it.
        /// </summary>
        private SapCapture capture;

        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Generated once per instance and passed as a string both to StartConnectionToSap and to
        /// TryEndSapConnection. ShutdownRecorder can therefore end only the connection that this
        /// same instance opened.
        /// </summary>
        private readonly Guid connectionGuid = Guid.NewGuid();
        private readonly SapGuiConnectionManager sapGuiConnectionManager;
        private readonly SapUserParametersManager sapUserParametersManager;
        /// <summary>
        /// Transaction codes that UpdateEnteredTxnFlag ignores. List.Contains compares exactly and
        /// case-sensitively, so a code in lower case, or one with stray spaces, does not match and
        /// would set the flag.
        /// </summary>
        private readonly List<string> SESSION_MANAGER_TXNS = new List<string> { "SESSION_MANAGER", "SMEN" , "S000" };
        public bool IsCaptureScreenshots { get; set; }
        /// <summary>
        /// Decides whether ConfigureScreenshotUpload builds a capture object, and whether
        /// CaptureFromDefect and Capture do anything. The constructor does not set it, so it starts
        /// as false.
        /// </summary>
        public bool EnableScreenshot { get; set; }
        /// <summary>
        /// When this is true and the launch mode is recorder, unit-test or ad-hoc, both the start
        /// and the end commands use mode R. The constructor sets it to false.
        /// </summary>
        public bool SaveRecordingParameters { get; set; }

        /// <summary>
        /// Set by InitRecordingFiles on each recording start. While it is still null,
        /// RunRecordingStart skips the GUI recorder setup and RunRecordingEnd passes null to
        /// CloseRecorderFile.
        /// </summary>
        public string RecorderFilePath { get; private set; }

        /// <summary>
        /// Copied from PlayerDirectories by InitRecordingFiles. The methods of this class read the
        /// singleton's values directly, so these properties only show what was current at the last
        /// start.
        /// </summary>
        public string AbapRecorderLogFilePath { get; private set; }

        /// <summary>
        /// Also a copy taken at start. ValidateRecordingStart checks File.Exists against the
        /// singleton's path, not against this property.
        /// </summary>
        public string RecorderFormatsFilePath { get; private set; }

        /// <summary>
        /// Copied at start. RunRecordingEnd and DeleteParametersFiles test and delete the
        /// singleton's directory, not the value held here.
        /// </summary>
        public string TraceParamsDirectory { get; private set; }
        /// <summary>
        /// Sticky flag that only UpdateEnteredTxnFlag sets and isEnteredTransaction reads. Nothing
        /// in this class resets it.
        /// </summary>
        private bool enteredTxn;
        /// <summary>
        /// Guards SatrtRecordingForPlayer against starting twice. It is set at the end of a
        /// successful StartRecording and cleared by RunRecordingEnd only when its end command was
        /// sent successfully.
        /// </summary>
        private bool isRecordingStart;

        /// <summary>
        /// Only stores the injected collaborators and sets defaults. No connection is made and no
        /// command is sent until a start method is called.
        /// </summary>
        public SapGuiRecorderManager(ISapGuiComConnectorService sapGuiComConnectorService,
            SapGuiConnectionManager sapGuiConnectionManager, SapUserParametersManager sapUserParametersManager)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiConnectionManager = sapGuiConnectionManager;
            this.sapUserParametersManager = sapUserParametersManager;
            // With these defaults, a new instance ends in an empty or P mode rather than R, and
            // takes no screenshots until EnableScreenshot is turned on.
            this.SaveRecordingParameters = false;
            this.IsCaptureScreenshots = true;
        }

        /// <summary>
        /// Starts only once. The flag is cleared again only by a successful RunRecordingEnd.
        /// </summary>
        public void SatrtRecordingForPlayer(ISapListener sapListener)
        {
            // While the flag is set, a repeated call returns at once without opening a new
            // connection or sending any command.
            if (!isRecordingStart)
            {
                StartRecording(sapListener);
            }
        }

        /// <summary>
        /// Throws StartRecordingException if validation fails. isRecordingStart is set only on
        /// success.
        /// </summary>
        public void StartRecording(ISapListener sapListener)
        {
            logger.Info("Start startRecord()");

            // The connection is opened before anything is sent, because StartAndValidateRecording
            // sends its commands over it. The listener and this instance's connection id go to the
            // connection manager together.
            sapGuiConnectionManager.StartConnectionToSap(sapListener, connectionGuid.ToString());

            // By the time this is false, the user has already seen a dialog from
            // ValidateRecordingStart and the session flags have been cleared. The exception only
            // tells the caller that start failed.
            if (StartAndValidateRecording())
            {
                // Reached only when validation passed, which includes the case where validation
                // threw and was counted as success.
                SapInstructionPlayerUtil.ActivateSapWindow(sapGuiComConnectorService);

                logger.Info("StartRecording Succeded");
            }
            else
            {
                // The throw skips the flag assignment below, so isRecordingStart stays false and a
                // later SatrtRecordingForPlayer call tries the whole start again, connection
                // included.
                throw new StartRecordingException("Failed start recording SAP session.", RecordingSystemType.SAP);
            }


            isRecordingStart = true;
        }

        /// <summary>
        /// Returns the validation result. Because ValidateRecordingStart returns true when one of
        /// its own steps throws, true means no explicit check failed, not that every check ran. The
        /// session recording flags are set before the start command and removed again on failure.
        /// </summary>
        public bool StartAndValidateRecording()
        {
            // The flags must be in place before the start command goes out. The failure branch
            // below is their counterpart, so a failed start does not leave them on the session.
            this.sapGuiComConnectorService.InitSessionRecordingFlags();

            // This call writes the formats file and sets the statistics that
            // ValidateRecordingStart reads. Validation has to run after it, or the checks see
            // missing or stale values.
            RecordingStartResult recordingStarted = RunRecordingStart();


            // The guard only saves building the debug message. Validation below runs whatever the
            // log level is.
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Before validating recorder start");
            }
            bool validationResult = ValidateRecordingStart(recordingStarted);

            if (logger.IsDebugEnabled)
            {
                logger.Debug("After validating recorder start");
            }

            // clear recording flags if validation failed (so playback continue won't attempted)
            if (!validationResult)
            {
                logger.Info(
                    "validation of start-recording failed. clearing recording-flags from SAP-GUI session.");
                // Only the flags are cleared here. An end command for a failed start is sent only
                // from the missing-formats-file and version-mismatch branches of
                // ValidateRecordingStart; the other failures send none.
                this.sapGuiComConnectorService.ClearSessionRecordingFlags();
            }

            return validationResult;
        }

        /// <summary>
        /// Runs the checks in a fixed order. The first one that fails sends one dialog event and
        /// returns false, so the user sees only the first problem found. Example: if the server and
        /// recorder versions differ and AuthFailed1 is also bad, only the version dialog appears,
        /// because the version check comes first.
        /// </summary>
        private bool ValidateRecordingStart(RecordingStartResult recordStarted)
        {
            // The four strings start empty and are reused across checks. Each check that fills
            // them returns right after sending, so a dialog never carries link text left over from
            // another check.
            string message = "";
            string linkUrl = "";
            string linkLabel = "";
            string linkDesc = "";

            try
            {
                // The start-result checks come first. For those failures the formats file may not
                // exist, and the file-based checks below depend on it.
                if (recordStarted == RecordingStartResult.FAILED_ZP_RECORD_NOT_DEFINED)
                {
                    // The transaction name is inserted into a localized format string, and a help
                    // link is attached. The event is sent through the shared messenger with
                    // DialogResult.None, and false is returned straight away.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, string.Format(CyvovelStrings.TheTransactionX0DoesNotExistInTheSAPSystem + "\n" + CyvovelStrings.PleaseCreateTheTransaction, "ZP_RECORD"), false, "https://support.example/troubleshooting/zp-record-authorization.htm"));

                    return false;
                }

                // This result, like the previous and next one, comes from the status bar text
                // matched in GetRecordingStartResultBySapMessage, not from the formats file.
                if (recordStarted == RecordingStartResult.FAILED_NO_AUTH)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, CyvovelStrings.YouAreNotAuthorizedToUseTransactionZP_RECORD + "\n\n",
                            false, "https://support.example/troubleshooting/zp-record-authorization.htm"));
                    return false;
                }

                // Maps the status bar match for the format-file transfer error to an authorization
                // dialog about the S_GUI object.
                if (recordStarted == RecordingStartResult.UserNotAuthorizedToRunTransition)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, CyvovelStrings.InsufficientUserAuthorizationS_GUIObject,
                            false, "https://support.example/setup/required-authorizations.htm"));
                    return false;
                }

                // FAILED_UNKNOWN covers a send that returned false, a null trace path, and an
                // exception inside RunRecordingStart, because that method starts with this value
                // and only a completed classification changes it.
                if (recordStarted == RecordingStartResult.FAILED_UNKNOWN)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, CyvovelStrings.TheCyvovelPlaybackRecordingHadFailedToStart+"\n"+CyvovelStrings.PleaseValidateYourSAPServerConfiguration,
                            false, "https://support.example/setup/server-scripting-parameters.htm"));
                    return false;
                }

                // A missing formats file means ZP_RECORD ran but did not write its output. The
                // recording is ended here so the server-side step does not stay open, and the user
                // is shown a permission error.
                if (!File.Exists(PlayerDirectories.getInstance().RecorderFormatsFilePath))
                {
                    // The existence check uses the singleton's path, the same source that
                    // InitRecordingFiles copied into the property on this class.
                    logger.Fatal("Formats file wasn't created by ZP_RECORD. This means that an old version of the ABAP recorder (less than version 1.27) is used by the user (this version cannot be runned with the player \\ recorder-from-site)." +
                                 "Formats file path is: " + PlayerDirectories.getInstance().RecorderFormatsFilePath);

                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, string.Format(CyvovelStrings.TheTransactionObjectThatExecutesTheCyvovelRecordingError + "\n" + CyvovelStrings.YouSeemToLackWritePermissionToLogFiles, "ZP_RECORD"),
                            false, "https://support.example/setup/required-authorizations.htm"));

                    // Passing false keeps the session flags here. StartAndValidateRecording clears
                    // them itself as soon as this method returns false.
                    RunRecordingEnd(false);
                    return false;
                }


                // Creates the shared formats object the first time it is needed, so
                // getFormatsFromFile has a target. An existing object is updated in place, and any
                // field the file does not mention keeps its earlier value.
                if (PlayerAppContext.GetInstance().CurrentUserFormats == null)
                {
                    PlayerAppContext.GetInstance().CurrentUserFormats = new UserFormatsData();
                }

                //read and set formats in current system
                getFormatsFromFile(PlayerAppContext.GetInstance().CurrentUserFormats);
                // The expression resolver is given the same object, not a copy, so later changes
                // to the player's current formats are seen by both.
                WeltaRa.ExpressionResolver.Cyvovel.ExpressionResolverContext.GetInstance().CurrentUserFormats = PlayerAppContext.GetInstance().CurrentUserFormats;

                // The fields checked below were just filled from the formats file. A key missing
                // from the file leaves the value that an earlier run stored in the singleton,
                // which the checks then use.
                PlayerStatistics stats = StatisticsMgr.getInstance().Stats;
                // Compares the server version with the version the recorder code was built for.
                // The readable descriptions are built only for the log entry and the message,
                // after the mismatch is found.
                if (!DataUtils.checkIfVersionsMatch(stats.ServerSapVersion, stats.CodeSapVersion))
                {
                    String codeSapVersionDesc = DataUtils.getSapVersionDescription(DataUtils.convertCodeSapVersion(stats.CodeSapVersion));
                    String serverSapVersionDesc = DataUtils.getSapVersionDescription(DataUtils.convertServerSapVersion(stats.ServerSapVersion));
                    logger.Fatal("Scenario recorder sap-version (" + stats.CodeSapVersion + " - " + codeSapVersionDesc + ") is not matched to SAP server version (" + stats.ServerSapVersion + " - " + serverSapVersionDesc + ").");
                    
                    // The recording is ended before the dialog is shown, so the server-side step
                    // does not stay open after a version mismatch. The later checks return false
                    // without ending the recording this way.
                    RunRecordingEnd(false);

                    //prepare UI data
                    
                    message = string.Format(CyvovelStrings.WrongScenarioRecorderVersionIsInstalled + "\n" + CyvovelStrings.SAPServerVersionIsX0WhileTheScenarioRecord +
                                            "\n" + CyvovelStrings.PleaseDownloadTheCorrectScenarioRecorderVersion + "\n\n" + CyvovelStrings.ForDetailedInformationSeeTheManual
                        , serverSapVersionDesc,
                        codeSapVersionDesc);
                    // Each message in this method gets one trailing newline before it is sent.
                    message += "\n";

                    // linkUrl, linkLabel and linkDesc are still empty at this point, so this
                    // dialog is sent with empty link fields.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));


                    return false;
                }
                logger.Info("Scenario recorder sap-version (" + stats.CodeSapVersion + ") is matched to SAP server version (" + stats.ServerSapVersion + ").");


                // This check and the next two each test one profile-parameter value from the file.
                // All three point to the same help article and fill in the link label and
                // description.
                if (!DataUtils.checkSapGuiUserScript(stats.SapGuiUserScript))
                {
                    message = string.Format(CyvovelStrings.ServerParameterUserScriptingIsIncorrect);
                    message += "\n";

                    linkUrl = "https://support.example/setup/server-scripting-parameters.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetTheServerParameters;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));

                    return false;
                }

                if (!DataUtils.checkSapGuiDisableRecord(stats.SapGuiDisableRecord))
                {
                    message = string.Format(CyvovelStrings.ServerParameterDisableRecordingIsIncorrect);
                    message += "\n";

                    linkUrl = "https://support.example/setup/server-scripting-parameters.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetTheServerParameters;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));

                    return false;
                }

                if (!DataUtils.checkSapGuiSetReadonly(stats.SapGuiSetReadonly))
                {
                    message = string.Format(CyvovelStrings.ServerParameterReadOnlyVersionOfSAPGUI);
                    message += "\n";

                    linkUrl = "https://support.example/setup/server-scripting-parameters.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetTheServerParameters;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));

                    return false;
                }

                // The authorization fields are tested one at a time in the order 1, 2, 3, 7, 8, 9,
                // 10 and 11, and each failing value is inserted into the message. Only the fields
                // listed here are checked.
                if (!DataUtils.checkAuth(stats.AuthFailed1))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed1);
                    message += "\n";


                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed2))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed2);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed3))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed3);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed7))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed7);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed8))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed8);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed9))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed9);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed10))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed10);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkAuth(stats.AuthFailed11))
                {
                    message = string.Format(CyvovelStrings.InsufficientUserAuthorization, stats.AuthFailed11);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    linkLabel = CyvovelStrings.FollowTheStepsInThisArticle;
                    linkDesc = CyvovelStrings.ToSetUserAuthorizations;
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                // The five server-file checks set only linkUrl. Any earlier check that filled the
                // label and description has already returned, so both are still empty in these
                // dialogs.
                if (!DataUtils.checkServerFileFailed(stats.ServerFileFailed1))
                {
                    message = string.Format(CyvovelStrings.ServerFileAccessError, stats.ServerFileFailed1);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkServerFileFailed(stats.ServerFileFailed2))
                {
                    message = string.Format(CyvovelStrings.ServerFileAccessError, stats.ServerFileFailed2);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkServerFileFailed(stats.ServerFileFailed3))
                {
                    message = string.Format(CyvovelStrings.ServerFileAccessError, stats.ServerFileFailed3);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));

                    return false;
                }

                if (!DataUtils.checkServerFileFailed(stats.ServerFileFailed4))
                {
                    message = string.Format(CyvovelStrings.ServerFileAccessError, stats.ServerFileFailed4);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));
                    return false;
                }

                if (!DataUtils.checkServerFileFailed(stats.ServerFileFailed5))
                {
                    message = string.Format(CyvovelStrings.ServerFileAccessError, stats.ServerFileFailed5);
                    message += "\n";

                    linkUrl = "https://support.example/setup/required-authorizations.htm";
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, message,
                            false, linkUrl, linkLabel, linkDesc));

                    return false;
                }

                // The minimal-version check is skipped when either version string is null or
                // empty. So a formats file without ScenarioRecorderVersion never triggers the
                // outdated-recorder alert.
                if (!string.IsNullOrEmpty(stats.RecorderVersion) && !string.IsNullOrEmpty(stats.RecorderMinimalVersion))
                {
                    logger.Info("Recorder minimal version is " + stats.RecorderMinimalVersion + ", running recorder version is " + stats.RecorderVersion);
                    // The comparison itself happens in DataUtils. A true result stops the start
                    // with an install-link dialog; unlike the version-mismatch case, no end
                    // command is sent.
                    if (DataUtils.checkIfOldRecorderVersion(stats.RecorderMinimalVersion, stats.RecorderVersion))
                    {
                        logger.Info("User not running minimal ABAP recorder version - alert the user");
                        string link = "https://support.example/setup/installation.htm";

                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None,
                            CyvovelStrings.SAPServerSetupIssue, CyvovelStrings.YourABAPRecordingProgramIsOutdated + "\n" + CyvovelStrings.PleaseInstallTheNewVersionAvailable,
                            false, link));


                        return false;
                    }
                }

                // Reached when every check passed, including when the minimal-version check was
                // skipped because a version string was missing.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown during validation counts as success, so recording goes on
                // even when a check could not run. Only the explicit checks above can make
                // validation fail.
                logger.ErrorException("Error while validating recording start. validation result will be regarded as true", ex);
                return true;
            }
        }

        /// <summary>
        /// Reads the key=value lines of the formats file and keeps only keys it knows. Each value
        /// is trimmed after its prefix. If a key appears more than once, the last line wins.
        /// Returns false if the path is null or reading throws; lines read before the error have
        /// already been applied.
        /// </summary>
        private bool getFormatsFromFile(UserFormatsData playerFormatData)
        {
            // Stays false unless the whole file was read without error. A null path also returns
            // false and reads nothing.
            bool ret = false;

            try
            {
                logger.Info("get formats in current system...");
                // The path is read from the singleton each time it is used, so this null test and
                // the open below use the same current value.
                if (WeltaRa.Config.PlayerDirectories.getInstance().RecorderFormatsFilePath != null)
                {

                    using (StreamReader formatFileReader = new StreamReader(WeltaRa.Config.PlayerDirectories.getInstance().RecorderFormatsFilePath))
                    {
                        string strLine;

                        // Each line is tested against the prefixes in order, and the first match
                        // wins. Prefixes are case-sensitive and must start the line, so a line
                        // with leading spaces or an unknown key is skipped silently.
                        while ((strLine = formatFileReader.ReadLine()) != null)
                        {
                            if (strLine.StartsWith("UserDateFormat="))
                            {
                                // Only the text after the prefix is trimmed. Example:
                                // "UserDateFormat=  K  " gives the trace key "K".
                                string dateFormatTraceKey = strLine.Substring("UserDateFormat=".Length).Trim();
                                // The trace key is turned into a date-format object by
                                // SapDateFormatUtils, and the result is stored as returned.
                                SapDateFormat dateFormatObj = SapDateFormatUtils.GetFormatByTraceKey(dateFormatTraceKey);
                                playerFormatData.DateFormat = dateFormatObj;
                                logger.Info("UserDateFormat is... " + dateFormatTraceKey);
                            }
                            else if (strLine.StartsWith("UserDecimalFormat="))
                            {
                                // Stored as a trimmed string with no checking. The decimal format
                                // is kept on the shared formats object, not in the statistics.
                                playerFormatData.DecimalFormat = strLine.Substring("UserDecimalFormat=".Length).Trim();
                                logger.Info("UserDecimalFormat is " + playerFormatData.DecimalFormat);
                            }
                            else if (strLine.StartsWith("ScenarioRecorderVersion="))
                            {
                                // From here on, values go into the process-wide statistics
                                // singleton, where ValidateRecordingStart and RunRecordingEnd read
                                // them after this method returns.
                                StatisticsMgr.getInstance().Stats.RecorderVersion = strLine.Substring("ScenarioRecorderVersion=".Length).Trim();
                                logger.Info("ScenarioRecorderVersion="+ StatisticsMgr.getInstance().Stats.RecorderVersion);
                            }
                            else if (strLine.StartsWith("CodeSAPVersion="))
                            {
                                // CodeSAPVersion and SAPVersion end up as the two sides of the
                                // version comparison in ValidateRecordingStart.
                                StatisticsMgr.getInstance().Stats.CodeSapVersion = strLine.Substring("CodeSAPVersion=".Length).Trim();
                                logger.Info("CodeSAPVersion=" + StatisticsMgr.getInstance().Stats.CodeSapVersion);
                            }
                            else if (strLine.StartsWith("SAPVersion="))
                            {
                                // "CodeSAPVersion=" lines never reach this branch because they
                                // matched the one before. A "SAPVersion=" line does not start with
                                // "CodeSAPVersion=", so the two keys stay apart.
                                StatisticsMgr.getInstance().Stats.ServerSapVersion = strLine.Substring("SAPVersion=".Length).Trim();
                                logger.Info("SAPVersion=" + StatisticsMgr.getInstance().Stats.ServerSapVersion);
                            }
                            else if (strLine.StartsWith("sapgui/user_scripting="))
                            {
                                // The "=" in this prefix comes straight after "scripting", so the
                                // longer user_scripting_disable_recording and
                                // user_scripting_set_readonly keys do not match here and go on to
                                // their own branches.
                                StatisticsMgr.getInstance().Stats.SapGuiUserScript = strLine.Substring("sapgui/user_scripting=".Length).Trim();
                                logger.Info("sapgui/user_scripting=" + StatisticsMgr.getInstance().Stats.SapGuiUserScript);
                            }
                            else if (strLine.StartsWith("sapgui/user_scripting_disable_recording="))
                            {
                                StatisticsMgr.getInstance().Stats.SapGuiDisableRecord = strLine.Substring("sapgui/user_scripting_disable_recording=".Length).Trim();
                                logger.Info("sapgui/user_scripting_disable_recording=" + StatisticsMgr.getInstance().Stats.SapGuiDisableRecord);
                            }
                            else if (strLine.StartsWith("sapgui/user_scripting_set_readonly="))
                            {
                                StatisticsMgr.getInstance().Stats.SapGuiSetReadonly = strLine.Substring("sapgui/user_scripting_set_readonly=".Length).Trim();
                                logger.Info("sapgui/user_scripting_set_readonly=" + StatisticsMgr.getInstance().Stats.SapGuiSetReadonly);
                            }
                            else if (strLine.StartsWith("rdisp/TRACE_LOGGING="))
                            {
                                StatisticsMgr.getInstance().Stats.TraceLogging = strLine.Substring("rdisp/TRACE_LOGGING=".Length).Trim();
                                logger.Info("rdisp/TRACE_LOGGING=" + StatisticsMgr.getInstance().Stats.TraceLogging);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed1="))
                            {
                                // The "=" in each prefix keeps similar keys apart. Example:
                                // "AuthorizationFailed10=x" does not start with
                                // "AuthorizationFailed1=", so it reaches its own branch further
                                // down.
                                StatisticsMgr.getInstance().Stats.AuthFailed1 = strLine.Substring("AuthorizationFailed1=".Length).Trim();
                                logger.Info("AuthorizationFailed1=" + StatisticsMgr.getInstance().Stats.AuthFailed1);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed2="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed2 = strLine.Substring("AuthorizationFailed2=".Length).Trim();
                                logger.Info("AuthorizationFailed2=" + StatisticsMgr.getInstance().Stats.AuthFailed2);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed3="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed3 = strLine.Substring("AuthorizationFailed3=".Length).Trim();
                                logger.Info("AuthorizationFailed3=" + StatisticsMgr.getInstance().Stats.AuthFailed3);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed7="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed7 = strLine.Substring("AuthorizationFailed7=".Length).Trim();
                                logger.Info("AuthorizationFailed7=" + StatisticsMgr.getInstance().Stats.AuthFailed7);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed8="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed8 = strLine.Substring("AuthorizationFailed8=".Length).Trim();
                                logger.Info("AuthorizationFailed8=" + StatisticsMgr.getInstance().Stats.AuthFailed8);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed9="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed9 = strLine.Substring("AuthorizationFailed9=".Length).Trim();
                                logger.Info("AuthorizationFailed9=" + StatisticsMgr.getInstance().Stats.AuthFailed9);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed10="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed10 = strLine.Substring("AuthorizationFailed10=".Length).Trim();
                                logger.Info("AuthorizationFailed10=" + StatisticsMgr.getInstance().Stats.AuthFailed10);
                            }
                            else if (strLine.StartsWith("AuthorizationFailed11="))
                            {
                                StatisticsMgr.getInstance().Stats.AuthFailed11 = strLine.Substring("AuthorizationFailed11=".Length).Trim();
                                logger.Info("AuthorizationFailed11=" + StatisticsMgr.getInstance().Stats.AuthFailed11);
                            }
                            else if (strLine.StartsWith("ServerFileFailed1="))
                            {
                                // The server-file keys follow the same pattern as the
                                // authorization keys, each filling one statistics field that
                                // ValidateRecordingStart tests later.
                                StatisticsMgr.getInstance().Stats.ServerFileFailed1 = strLine.Substring("ServerFileFailed1=".Length).Trim();
                                logger.Info("ServerFileFailed1=" + StatisticsMgr.getInstance().Stats.ServerFileFailed1);
                            }
                            else if (strLine.StartsWith("ServerFileFailed2="))
                            {
                                StatisticsMgr.getInstance().Stats.ServerFileFailed2 = strLine.Substring("ServerFileFailed2=".Length).Trim();
                                logger.Info("ServerFileFailed2=" + StatisticsMgr.getInstance().Stats.ServerFileFailed2);
                            }
                            else if (strLine.StartsWith("ServerFileFailed3="))
                            {
                                StatisticsMgr.getInstance().Stats.ServerFileFailed3 = strLine.Substring("ServerFileFailed3=".Length).Trim();
                                logger.Info("ServerFileFailed3=" + StatisticsMgr.getInstance().Stats.ServerFileFailed3);
                            }
                            else if (strLine.StartsWith("ServerFileFailed4="))
                            {
                                StatisticsMgr.getInstance().Stats.ServerFileFailed4 = strLine.Substring("ServerFileFailed4=".Length).Trim();
                                logger.Info("ServerFileFailed4=" + StatisticsMgr.getInstance().Stats.ServerFileFailed4);
                            }
                            else if (strLine.StartsWith("ServerFileFailed5="))
                            {
                                StatisticsMgr.getInstance().Stats.ServerFileFailed5 = strLine.Substring("ServerFileFailed5=".Length).Trim();
                                logger.Info("ServerFileFailed5=" + StatisticsMgr.getInstance().Stats.ServerFileFailed5);
                            }
                            else if (strLine.StartsWith("SAP_APPL="))
                            {
                                StatisticsMgr.getInstance().Stats.CurrentSystemSapAppl = strLine.Substring("SAP_APPL=".Length).Trim();
                                logger.Info("SAP_APPL=" + StatisticsMgr.getInstance().Stats.CurrentSystemSapAppl);
                            }
                        }
                        // The explicit Close is followed by Dispose when the using block ends.
                        // Calling Close more than once on a StreamReader has no further effect.
                        formatFileReader.Close();
                    }
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Problem reading formats file:" + PlayerDirectories.getInstance().RecorderFormatsFilePath, ex);
            }
            return ret;
        }
        #region Record Transactions

        /// <summary>
        /// Returns FAILED_UNKNOWN unless the start command was sent and its result classified. Even
        /// when the trace path is null and no command is sent, the GUI recorder file may still be
        /// set up below. The server side of this command writes the formats file that validation
        /// reads next.
        /// </summary>
        public RecordingStartResult RunRecordingStart()
        {
            RecordingStartResult ret = RecordingStartResult.FAILED_UNKNOWN;
            try
            {
                logger.Info("run recording start...");
                // Refreshes the trace file and all the path properties first. The command embeds
                // the trace path, and the GUI recorder setup below needs RecorderFilePath.
                InitRecordingFiles();

                // If the trace path is still null after initialization, no start command is sent
                // and the result stays FAILED_UNKNOWN.
                if (PlayerDirectories.getInstance().TraceFilePath != null)
                {
                    string mode;
                    string userParamsGroup = string.Empty;
                    // "R" saves user parameters under a new group id, and only in recorder,
                    // unit-test or ad-hoc launch modes. "P" resumes a paused run, and the paused
                    // parameters are first written to the file the server reads. An empty mode is
                    // a plain run. This must stay in step with GetZpRecordMode, which ends the
                    // same step.
                    if (SaveRecordingParameters && (PlayerAppContext.GetInstance().LaunchMode.IsRecorder() || PlayerAppContext.GetInstance().LaunchMode.IsUnitTestMode() || PlayerAppContext.GetInstance().LaunchMode.IsAdHocTestMode()))
                    {
                        mode = "R";
                        // The generated id is sent as P_PGRPID in the command below. In the P and
                        // plain modes that field is empty.
                        userParamsGroup = this.sapUserParametersManager.GenerateUserParametersGroupId();
                    }
                    else
                    {
                        if (PlayerAppContext.GetInstance().IsResumeMode)
                        {
                            mode = "P";
                            // userParamsGroup is still empty at this point, so the params file is
                            // created with an empty group id.
                            sapUserParametersManager.CreateUserParamsFile(userParamsGroup, PlayerAppContext.GetInstance().PausedUserParams, PlayerDirectories.getInstance().UserParamsToSapFilePath);
                        }
                        else
                        {
                            // A plain run sends an empty P_MODE and an empty P_PGRPID.
                            mode = "";
                        }
                    }

                    // EXAMPLE: "/*ZP_RECORD P_TCODE=$CYVOVEL_START_REC$;P_MODE=R;P_SCENAR=TRACE_DIRECTORY\SAPTraceFile.txt"

                    string command = string.Format("/*ZP_RECORD P_TCODE=$CYVOVEL_START_REC$;P_MODE={0};P_SCENAR={1};P_PGRPID={2}", mode, PlayerDirectories.getInstance().TraceFilePath.ShortPath,
                        userParamsGroup);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Before sending ZPrecord command");
                    }
                    // The sent and done timestamps wrap only the SendCommand call, so the
                    // statistic measures the server round trip.
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPStartRecordCommandSent();

                    // The boolean only says whether the command could be sent. The status bar is
                    // read next to turn it into a specific result.
                    bool commandSucceeded = this.sapGuiComConnectorService.SendCommand(command);
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPStartRecordCommandDone();
                    logger.Info(
                        "start of recording / playback with SAP transaction ZP_RECORDcommand:" + command);

                    // Classifies straight after the send, so the status bar still shows the
                    // message produced by this command.
                    ret = GetRecordingStartResultBySapMessage(commandSucceeded);
                    logger.Info("end of recording start with ZP_RECORD transaction");
                }

                // The GUI recorder file is set up even when the ZP_RECORD start was skipped or
                // failed. Only an exception stops it.
                if (this.sapGuiComConnectorService.EnableGuiRecorder && RecorderFilePath != null)
                {
                    logger.Info("init gui-recorder file " + RecorderFilePath);
                    // The player uid and the screenshot group id are both written into the
                    // recorder file. The group id is also passed to ConfigureScreenshotUpload
                    // below.
                    string playerUid = PlayerWebSiteFacade.GetInstance().GetUid();
                    // If there is no ScreenshotHandler, an empty group id is used and recording
                    // continues without uploads.
                    string screenshotGroupUid = RecorderMgr.getInstance().ScreenshotHandler != null
                        ? RecorderMgr.getInstance().ScreenshotHandler.ScreenshotGroupId
                        : "";
                    // The warning is logged only when screenshots are wanted. With
                    // EnableScreenshot off, a missing handler produces no log entry.
                    if (EnableScreenshot && RecorderMgr.getInstance().ScreenshotHandler == null)
                    {
                        logger.Warn("warning in start recording. ScreenshotHandler is null. No screenshots will be uploaded.");
                    }

                    logger.Info("Player/Recorder UID " + playerUid + "; screenshotGroupUid " + screenshotGroupUid);
                    // Opens the GUI recorder file at RecorderFilePath, tagged with the ids above.
                    // RunRecordingEnd closes it again.
                    this.sapGuiComConnectorService.InitRecorderFile(RecorderFilePath, screenshotGroupUid, playerUid);
                    // This runs only inside this branch. With the GUI recorder disabled or
                    // RecorderFilePath null, the capture object keeps whatever the previous start
                    // left in it.
                    ConfigureScreenshotUpload(screenshotGroupUid,
                        PlayerWebSiteFacade.GetInstance().CaptureConfig);
                }
            }
            catch (Exception ex)
            {
                // An exception returns the current value of ret: FAILED_UNKNOWN if it came before
                // classification, or the classified result if it came later, for example from the
                // GUI recorder setup.
                logger.ErrorException("error in start recording", ex);
            }

            logger.Info("RunRecordingStart result is " + ret.ToString());
            return ret;
        }

        /// <summary>
        /// All steps run in order under one try. An exception leaves the properties not yet reached
        /// with their previous values and is only logged, so RunRecordingStart goes on with them.
        /// </summary>
        private void InitRecordingFiles()
        {
            try
            {

                // Called first, so the path reads that follow see whatever state it sets up,
                // including the trace path that RunRecordingStart tests for null.
                PlayerDirectories.getInstance().initTraceFile(false);

                AbapRecorderLogFilePath = PlayerDirectories.getInstance().AbapRecorderLogFilePath;

                RecorderFormatsFilePath = PlayerDirectories.getInstance().RecorderFormatsFilePath;
                TraceParamsDirectory = PlayerDirectories.getInstance().TraceParamsDirectory;


                // The path is built by plain string concatenation, so CurrentRunRecorderDir is
                // expected to end with a separator.
                RecorderFilePath = PlayerDirectories.getInstance().CurrentRunRecorderDir + "SAPGui_Recorder.xml";

                logger.Info("gui-recording mode set to " + this.sapGuiComConnectorService.EnableGuiRecorder);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while initializing recording files", ex);
            }
        }

        /// <summary>
        /// A successful send is not enough on its own. An error or abend message on the status bar
        /// can still turn the result into a specific failure. The checks run in order, and a later
        /// match overwrites an earlier one. An error message with none of these texts still counts
        /// as Started.
        /// </summary>
        private RecordingStartResult GetRecordingStartResultBySapMessage(bool success)
        {
            RecordingStartResult result;
            if (success)
            {
                result = RecordingStartResult.SUCCEEDED;
                // check sap-msg does not indicate error
                MessageType messageType = DataUtils.getMessageType(this.sapGuiComConnectorService.GetMessageType());

                // Success, warning and information messages, and any other type except these two,
                // leave SUCCEEDED in place.
                if (messageType == WeltaRa.Data.Enums.MessageType.ERROR || messageType == WeltaRa.Data.Enums.MessageType.SapAbendMessage)
                {
                    string message = this.sapGuiComConnectorService.GetMessageText();
                    // Each match is tested with Contains and overwrites the result in turn.
                    // Example: a message containing both the missing-transaction text and the
                    // authorization text ends as FAILED_NO_AUTH, because that test runs later.
                    if (!string.IsNullOrEmpty(message) && message.Contains("ZP_RECORD does not exist"))
                    {
                        logger.Fatal("ZP_RECORD transaction not exist on SAP system. player won't be started");
                        result = RecordingStartResult.FAILED_ZP_RECORD_NOT_DEFINED;
                    }

                    if (!string.IsNullOrEmpty(message) && message.Contains("authorized to use transaction ZP_RECORD"))
                    {
                        logger.Fatal(
                            "ZP_RECORD user not authorized. player won't be started");
                        result = RecordingStartResult.FAILED_NO_AUTH;
                    }

                    if (!string.IsNullOrEmpty(message) && message.Contains("format file to client.Error code:5"))
                    {
                        logger.Fatal("User authorization failure S_GUI object");
                        result = RecordingStartResult.UserNotAuthorizedToRunTransition;
                    }

                }
            }
            else
            {
                // A failed send is not classified any further; the status bar is not read.
                result = RecordingStartResult.FAILED_UNKNOWN;
            }

            return result;
        }

        /// <summary>
        /// Returns whether the end command was sent. isRecordingStart is cleared only on success,
        /// so a failed end leaves SatrtRecordingForPlayer refusing to start again. The recorder
        /// file is closed even if the end command throws.
        /// </summary>
        public bool RunRecordingEnd(bool clearRecordingParams)
        {
            // Stays false if the trace path is null, if an exception occurs before a send, or if
            // the send fails. When a retry happens, its result replaces the first one.
            bool commandSucceeded = false;
            try
            {
                logger.Info("run recording end...");

                // Leaves the current transaction first, so the ZP_RECORD command is not run from
                // inside it.
                if (PlayerAppContext.GetInstance().IsExitTransactionBeforeRecordingEnd)
                {
                    // The result of this navigation command is ignored. It runs even when no trace
                    // path is set and no end command follows.
                    this.sapGuiComConnectorService.SendCommand("/n");
                }

                // With no trace path, no end command is sent, the method returns false, and
                // isRecordingStart stays set.
                if (PlayerDirectories.getInstance().TraceFilePath != null)
                {
                    //run transaction in-order to write trace file
                    string mode = GetZpRecordMode(); 

                    // P_SCENAR is fixed at 1 here, while the start command passes the trace path.
                    // The mode has to match the one used at start for the same session.
                    string command = string.Format("/*ZP_RECORD P_TCODE=$CYVOVEL_END$;P_SCENAR=1;P_MODE={0}", mode);
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPEndRecordCommandSent();

                    commandSucceeded = this.sapGuiComConnectorService.SendCommand(command);
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPEndRecordCommandDone();
                    logger.Info(
                        "end of run recording end with SAP transaction ZP_RECORDcommand:" + command);


                    // The end command is retried once if there is no trace file and the ABAP log
                    // shows the end mode never started. A second miss is only logged.
                    FileInfo tempFile = new FileInfo(PlayerDirectories.getInstance().TraceFilePath.LongPath);

                    // The ABAP log is parsed again before each test, so ZPEndModeStarted reflects
                    // the most recent attempt.
                    AbapRecorderLogUtils.getInstance().parseAbapLog();

                    // A retry needs both conditions: either an existing trace file or a started
                    // end mode in the log is enough to skip it.
                    if (!(tempFile.Exists) && !(AbapRecorderLogUtils.getInstance().ZPEndModeStarted))
                    {
                        logger.Info("traceFile doesn't exist, re-run ZP_RECORDcommand:" + command);
                        StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPEndRecordCommandSent();

                        commandSucceeded = this.sapGuiComConnectorService.SendCommand(command);
                        StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPEndRecordCommandDone();
                        logger.Info("after re-run of ZP_RECORD");

                        AbapRecorderLogUtils.getInstance().parseAbapLog();
                        // A second miss does not change commandSucceeded, which keeps the retry's
                        // send result.
                        if (!(tempFile.Exists) && !(AbapRecorderLogUtils.getInstance().ZPEndModeStarted))
                        {
                            logger.Info("trace file still missing");
                        }
                    }

                    // Recorder versions above 1.42 delete the parameters directory themselves, so
                    // if it is still there, that is only logged. Older versions need the client to
                    // delete it. With an unknown version, nothing is deleted. The version is
                    // parsed with the invariant culture so that, for example, "1.43" reads the
                    // same under any locale. A non-numeric version throws, and the outer catch
                    // handles it.
                    if (Directory.Exists(PlayerDirectories.getInstance().TraceParamsDirectory))
                    {
                        if (string.IsNullOrEmpty(StatisticsMgr.getInstance().Stats.RecorderVersion))
                        {
                            logger.Info("ZP_RECORD version unknown");    //we have to validate the version before version 1.43 onwards the folder is deleted
                        }
                        else if (Convert.ToSingle(StatisticsMgr.getInstance().Stats.RecorderVersion, System.Globalization.CultureInfo.InvariantCulture) > 1.42)
                        {

                            logger.Warn("Parameters Directory " + PlayerDirectories.getInstance().TraceParamsDirectory + " was not deleted at the end of ZP_RECORD." +
                                                "This Recording was done with user parameters and was supposed to be played with user parameters and yet the directory was not deleted." +
                                                "This could be as a result of an error.");
                        }
                        else
                        {
                            // Deletes recursively. An exception here goes to the outer catch,
                            // after which the recorder file is still closed and the flags are
                            // handled as usual.
                            DeleteUserParametersDirectory();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in end recording on SAP", ex);
            }

            // close GUI-Recorder file
            this.sapGuiComConnectorService.CloseRecorderFile(RecorderFilePath);

            // ValidateRecordingStart passes false because its caller clears the flags itself. A
            // true argument clears them here after the recorder file is closed.
            if (clearRecordingParams)
            {
                this.sapGuiComConnectorService.ClearSessionRecordingFlags();
            }

            // Only a successful send clears the flag. A failed end keeps this instance refusing to
            // start again through SatrtRecordingForPlayer.
            if (commandSucceeded)
            {
                isRecordingStart = false;
            }

            return commandSucceeded;
        }

        /// <summary>
        /// Mirrors the start mode, but checks IsPauseMode where RunRecordingStart checks
        /// IsResumeMode.
        /// </summary>
        private  string GetZpRecordMode()
        {
            string mode;
            // The R condition is the same as in RunRecordingStart, so a recording started in mode
            // R ends in mode R as long as SaveRecordingParameters and the launch mode have not
            // changed in between.
            if (SaveRecordingParameters && (PlayerAppContext.GetInstance().LaunchMode.IsRecorder() || PlayerAppContext.GetInstance().LaunchMode.IsUnitTestMode() || PlayerAppContext.GetInstance().LaunchMode.IsAdHocTestMode()))
            {
                mode = "R";

            }
            else if (PlayerAppContext.GetInstance().IsPauseMode)
            {
                // P is sent here only when the player is pausing. An ordinary end, with neither R
                // nor pause, sends an empty mode.
                mode = "P";

                logger.Info("pause of playback run");
            }
            else
            {
                mode = "";
            }

            return mode;
        }

        /// <summary>
        /// Deletes recursively. It is called only when the directory exists and the recorder
        /// version is 1.42 or lower.
        /// </summary>
        private void DeleteUserParametersDirectory()
        {
            Directory.Delete(PlayerDirectories.getInstance().TraceParamsDirectory, true);
            // Logged only after the recursive delete has returned; a failed delete skips this line
            // and goes to RunRecordingEnd's catch.
            logger.Info("Delete user parameters directory: " + PlayerDirectories.getInstance().TraceParamsDirectory +
                ". Only recorder version 1.43 and up uses and deletes this direcrory, and this is recorder version " + StatisticsMgr.getInstance().Stats.RecorderVersion +
                                ". The recording had user parameters which were not restored");
        }
        #endregion


        #region Delete parameters files

        /// <summary>
        /// delete the parameters directory, must be called only at the end of the scenario
        /// </summary>
        public void DeleteParametersFiles()
        {
            // Checking first means a call made after the directory is already gone does nothing,
            // with no exception.
            if (Directory.Exists(PlayerDirectories.getInstance().TraceParamsDirectory))
            {
                Directory.Delete(PlayerDirectories.getInstance().TraceParamsDirectory, true);
            }
        

        }
        #endregion

        /// <summary>
        /// Configure screenshot upload object, create SapCapture instance.
        /// </summary>
        /// <param name="screenshotGroupId">group id to assign to this screnario-log</param>
        /// <param name="captureConfig">Capture configurations (image quality & compression III)</param>
        private void ConfigureScreenshotUpload(string screenshotGroupId, CaptureConfig captureConfig)
        {

            // capture is replaced on every recording start. When screenshots are off it is set to
            // null, so Capture becomes a no-op.
            if (EnableScreenshot)
            {
                
                // The capture object writes into the current run's screenshot directory under the
                // given group id and takes screenshots through the same connector.
                capture = new SapCapture(this.sapGuiComConnectorService, PlayerDirectories.getInstance().CurrentRunScreenshotDirectory, screenshotGroupId);
                // CaptureViaWDll.Instance is a shared singleton, so the new capture settings apply
                // to every user of that instance, not only this recorder.
                CaptureViaWDll.Instance.Configure(captureConfig);
            }
            else
            {
                capture = null;
            }
            
        }

        /// <summary>
        /// Returns null when screenshots are off. Otherwise it uploads the file that Capture should
        /// have written. If capture was null, no file was written for this id.
        /// </summary>
        public string CaptureFromDefect(string screenshotId)
        {
            if (EnableScreenshot)
            {
                // Captures with the defect id as its key, then builds the expected file name from
                // the same id and the configured image format, so the two must agree.
                Capture(screenshotId);
                String playerUid = PlayerWebSiteFacade.GetInstance().GetUid();
                String fileName = PlayerDirectories.getInstance().getScreenshotFullFilename(screenshotId, CaptureBase.CaptureImageFormat.ToString());	///full path
                // The upload result is returned to the caller unchanged.
                return PlayerWebSiteFacade.GetInstance().UploadScreenshot(fileName, playerUid, screenshotId, playerUid);
            }
            return null;
        }

        private void Capture(string capturePositioning)
        {
            // Does nothing unless screenshots are enabled and ConfigureScreenshotUpload has
            // already built a capture object.
            if (EnableScreenshot)
            {
                if (this.capture != null)
                {
                    this.capture.Capture(capturePositioning);
                }
            }
        }

        public void CaptureFromStartRequest()
        {
            // The prefix keeps the start and end shots of one request apart. Example: request id
            // 12 gives "StartRequest12" here and "EndRequest12" in CaptureFromEndRequest.
            Capture("StartRequest" + this.sapGuiComConnectorService.GetCurrentRequestId());
        }

        public void CaptureFromEndRequest()
        {
            Capture("EndRequest" + this.sapGuiComConnectorService.GetCurrentRequestId());
        }

        /// <summary>
        /// Callback method should be called when recorder/player is listening and sap-message is received.
        /// General validation of message triggers overloading capture
        /// </summary>
        /// <param name="message">SapMessage</param>
        public void OnSapMessageReceivedRecaptureScreenshot(SapMessage message)
        {
            // A null message causes no sleep and no screenshot.
            if (message != null)
            {
                // Waits one second after a message arrives, so the screen has a chance to update
                // before the end-request screenshot is taken.
                Thread.Sleep(1000);
                // Takes the end-request shot after the wait. The sleep blocks the calling thread
                // for that second.
                CaptureFromEndRequest();
            }
        }
        #region Session functions

        public string GetCurrentRecordedScreenDesc()
        {
            // Builds three lines from the session description, the current transaction and the
            // screen title, each put into a localized format string. The last line has no trailing
            // newline.
            StringBuilder screenDesc = new StringBuilder();
            string sessionDesc = sapGuiComConnectorService.GetSessionDescription();
            screenDesc.Append(string.Format(CyvovelStrings.Session_NAME, sessionDesc));
            screenDesc.AppendLine();
            // Goes through GetTransaction, so a connector error shows as an empty transaction name
            // instead of throwing.
            string transaction = GetTransaction();
            screenDesc.Append(string.Format(CyvovelStrings.Transaction_NAME, transaction));
            screenDesc.AppendLine();
            string screen = sapGuiConnectionManager.GetCurrentScreenTitle();
            screenDesc.Append(string.Format(CyvovelStrings.Screen_NAME, screen));
            return screenDesc.ToString();
        }
        #endregion

        #region Transaction functions

        /// <summary>
        /// Returns an empty string if the connector throws, so callers cannot tell a failure from
        /// having no transaction.
        /// </summary>
        public string GetTransaction()
        {
            string tcode = "";
            try
            {
                tcode = sapGuiComConnectorService.GetTransaction();
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while getting transaction", ex);
            }
            return tcode;
        }
        #endregion



        /// <summary>
        /// Builds at most one synchronization command for the launch mode and sends it. Returns the
        /// send result, or false when neither path is set, the mode has no branch, or an exception
        /// occurs.
        /// </summary>
        public bool SynchronizeSAPData(LaunchMode launchMode, SynchronizationParams synchParams)
        {
            bool commandSucceeded = false;
            try
            {
                logger.Info("start synchronize SAP data for " + launchMode.ToString());

                // Proceeds if either path is set, but each branch uses only one of them. The
                // chosen path may therefore be null and formatted as empty.
                if (PlayerDirectories.getInstance().SynchronizerImportFilePath != null || PlayerDirectories.getInstance().SynchronizerExportFilePath != null)
                {
                    //run transaction
                    string command = null;

                    // Only this branch reads the per-system dates. The other modes use the paths,
                    // and for change requests the single date in synchParams.
                    if (launchMode == LaunchMode.IMPORT_TRANSPORTS)
                    {
                        //get correct lastSynchDate
                        SystemAndLastSynchDate systemSynch = null;
                        // The sync date is picked for the current session's system. If there is no
                        // match, the date is empty.
                        systemSynch = synchParams.systemsAndLastSynchDates.FirstOrDefault(s => s.System.Equals(this.sapGuiComConnectorService.GetSessionSystemName()));
                        // With no entry for the current system, an empty date is sent in P_RELDAT.
                        string lastSynchDate = "";
                        if (systemSynch != null)
                        {
                            lastSynchDate = systemSynch.LastSynchDate;
                        }

                        command = string.Format("/*ZPANAYA_EXPORT_CRS P_RELDAT={0}; P_FILE={1}",
                            lastSynchDate, PlayerDirectories.getInstance().SynchronizerImportFilePath);
                    }
                    else if (launchMode == LaunchMode.IMPORT_BLUEPRINTS)
                    {
                        // IMPORT_BLUEPRINTS sends R_EXP_BP with the import path, while
                        // EXPORT_BLUEPRINTS below sends R_IMP_BP with the export path.
                        command = string.Format("/*ZPANAYA_SOLMAN_SYNCH R_EXP_BP=X; FILENAME={0}",
                            PlayerDirectories.getInstance().SynchronizerImportFilePath);
                    }
                    else if (launchMode == LaunchMode.EXPORT_BLUEPRINTS)
                    {
                        command = string.Format("/*ZPANAYA_SOLMAN_SYNCH R_IMP_BP=X; FILENAME={0}",
                            PlayerDirectories.getInstance().SynchronizerExportFilePath);
                    }
                    else if (launchMode == LaunchMode.IMPORT_CHANGE_REQUESTS)
                    {
                        // Within this launch mode, IsImport picks the direction. Only the import
                        // form sends a date.
                        if (synchParams.IsImport)
                        {
                            // A null date is sent as an empty EXP_TIME value.
                            string lastSynchDate = synchParams.LastSynchDate ?? string.Empty;
                            command = string.Format(
                                "/*ZPANAYA_SOLMAN_SYNCH R_EXP_CR=X; FILENAME={0}; EXP_TIME={1}",
                                PlayerDirectories.getInstance().SynchronizerImportFilePath, lastSynchDate);
                        }
                        else
                        {
                            command = string.Format("/*ZPANAYA_SOLMAN_SYNCH R_IMP_CR=X; FILENAME={0}",
                                PlayerDirectories.getInstance().SynchronizerExportFilePath);
                        }
                    }
                    else if (launchMode == LaunchMode.SYNC_ACC)
                    {
                        // SYNC_ACC passes the export path as P_FL_IN and the ABAP log path as
                        // P_FL_OUT. Only the import and export paths are null-checked at the top;
                        // the log path is not.
                        command = string.Format("/*ZPANAYA_ACC_SYNC P_FL_IN={0}; P_FL_OUT={1}",
                            PlayerDirectories.getInstance().SynchronizerExportFilePath, PlayerDirectories.getInstance().SynchronizerABAPLogFilePath);
                    }

                    // Launch modes not listed above build no command, so the method returns false
                    // without contacting the server.
                    if (command != null)
                    {
                        logger.Info("running synchronize command on SAP: " + command);

                        // The result is only the send result. No output file is checked here.
                        commandSucceeded = this.sapGuiComConnectorService.SendCommand(command);
                        logger.Info("end of synchronize data");
                    }
                    
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while synchronize SAP data", ex);
            }


            return commandSucceeded;
        }

      
        /// <summary>
        /// Once set, the flag stays set for the life of this instance. Empty transaction codes and
        /// session-manager codes never set it.
        /// </summary>
        public void UpdateEnteredTxnFlag()
        {
            // Once the flag is set, later calls skip the transaction lookup completely.
            if (!enteredTxn)
            {
                String tcode = GetTransaction();
                // Example: "S000" or an empty code leaves the flag unchanged. Any other non-empty
                // code, such as "XYZ1", sets it for good.
                if (!string.IsNullOrEmpty(tcode) && !SESSION_MANAGER_TXNS.Contains(tcode))
                {
                    enteredTxn = true;
                }

            }
        }

        public bool isEnteredTransaction()
        {
            // Returns the sticky flag. Nothing in this class clears it, so a new instance is
            // needed to start over.
            return enteredTxn;
            
        }

        /// <summary>
        /// Listener events are unregistered only if the connection was actually ended here.
        /// </summary>
        public void ShutdownRecorder(ISapListener sapListener)
        {
            logger.Debug("Start ShutDownRecorder()");

            // in case connection still open, shutdown
            if (this.sapGuiConnectionManager.TryEndSapConnection(connectionGuid.ToString()))
            {
                // The connection id here is the one StartRecording passed to StartConnectionToSap.
                // isRecordingStart is not changed, so shutdown alone does not let
                // SatrtRecordingForPlayer start again.
                sapListener.UnRegisterAllEvents();
            }

            logger.Info("Finished ShutDownRecorder()");
        }
    }
}
