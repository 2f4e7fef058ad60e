/*
 * Turns the raw launch arguments from StartupUtil into a ProgramArguments object by reading fixed
 * positions in order: a possible launch-file substitution, the player uid with optional QC fields,
 * the server URL, the launch mode, the launched-by source, an external run id and a parameter
 * pair. Each position is read only when the array is long enough, so a shorter launch stops after
 * its last field. This method sets AreAllArgumentsValid to true only at its very end, never on an
 * early return. A launched-by value of "M" takes a separate path that shows one numbered error
 * dialog instead of reading further.
 */
using GalaSoft.MvvmLight.Messaging;
using NLog;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using Cyvovel.Player.Infrastructure;
using CyvovelPlayer.Wpf.Controls.CyvovelMessageBox;
using CyvovelPlayer.Wpf.Events;
using System;
using System.Windows;

namespace Cyvovel.Player.Utils
{
    /// <summary>
    /// Holds no state of its own apart from the static logger shared by all instances.
    /// </summary>
    public class ProgramArgumentsReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Creates a new ProgramArguments on each call; because several branches return a partly
        /// filled object, callers have to check AreAllArgumentsValid before relying on the fields.
        /// </summary>
        public ProgramArguments ReadProgramArguments()
        {            
            var programArguments = new ProgramArguments();
            string[] args = StartupUtil.GetArguments();
            // The arguments are logged before any check, so both a null array and the raw values
            // show up in the log.
            this.LogProgramArguments(args);
            if (args == null)
            {
                // The recorder loading view is hidden before the blocking dialog below is shown.
                Messenger.Default.Send(new HideRecorderLoadingViewEvent());
                Logger.Info("MessageBox: Please Launch the program with an associated file from the " + CorporateFinals.CORPORATE_NAME + " web site", CorporateFinals.CORPORATE_NAME + " Test Player");

                // show message
                ICyvovelMessageBox cyvovelMessageBox = IocContainer.Container.Resolve<ICyvovelMessageBox>();
                // ShowDialog waits until the user closes the box; after that the object is
                // returned with only its default values.
                cyvovelMessageBox.ShowDialog(new CyvovelMessageBoxArgs()
                {
                    Title = string.Format(CyvovelStrings.CYVOVEL_TestPlayer, CorporateFinals.CORPORATE_NAME),
                    OkText = CyvovelStrings.ClosePlayerQuitOption,
                    Message = string.Format(CyvovelStrings.PleaseLaunchTheProgramWithAnAssociatedFile, CorporateFinals.CORPORATE_NAME)                    
                });
                return programArguments;
            }            
            // With two or more entries the array may be replaced with the contents of a launch
            // file. It is passed by ref, so every later length check and index reads the
            // replacement; a false result ends parsing.
            if (args.Length >= 2) // PlayerUid,ServerUrl
            {                       
                if (!StartupUtil.TryReadArgsFromLaunchFile(ref args))
                {
                    return programArguments;
                }
            }

            // Entry 1 packs several values separated by "&&&"; for example "u1&&&alice&&&/tests"
            // gives PlayerUid "u1", QcUserName "alice" and QcFolderPath "/tests", with no
            // instant-test folder id.
            if (args.Length >= 2)
            {
                // Get Player uid from command line.
                string[] infos = args[1].Split(new string[] { "&&&" }, StringSplitOptions.None);
                programArguments.PlayerUid = infos[0];
                Logger.Info("player uid is: " + programArguments.PlayerUid);

                // The QC fields are positional, so a folder id at index 3 is only read when the
                // user name and folder path are also present, even if they are empty.
                if (infos.Length > 1)
                {
                    programArguments.QcUserName = infos[1];

                    if (infos.Length > 2)
                    {
                        programArguments.QcFolderPath = infos[2];
                    }

                    if (infos.Length > 3)
                    {
                        programArguments.QcInstantTestFolderId = infos[3];
                    }
                }
            }
            if (args.Length >= 3)
            {
                programArguments.ServerUrl = args[2];                                
                Logger.Info("server url is: " + programArguments.ServerUrl);

                if (string.IsNullOrEmpty(programArguments.ServerUrl) == false)
                {
                    programArguments.ServerUrl = programArguments.ServerUrl.Replace(":443", "");
                }
            }

            if (args.Length >= 4) // LaunchMode
            {                
                int stepId;
                // In "appender" mode a numeric entry 4 is stored as the step to break at; a
                // non-numeric entry leaves stepIdToBreak unchanged. Entry 4 is still read again
                // below as the launched-by value.
                if (args[3] == "appender" && args.Length >= 5 && int.TryParse(args[4], out stepId))
                {
                    programArguments.stepIdToBreak = stepId;
                }
                string launchMode = args[3];
                // A null entry 3 logs an error and ends parsing without the valid flag.
                if (launchMode != null)
                {
                    // Get launch mode from command line.             
                    if (launchMode.ToUpper().Equals(LaunchMode.RECORDER_INSTANT_TEST.ToString()))
                    {
                        programArguments.LaunchMode = LaunchMode.RECORDER_INSTANT_TEST;
                    }
                    else if (launchMode.ToUpper().Equals("RECORDER_INSTANT_TEST_SEAMLESS"))
                    {
                        programArguments.LaunchMode = LaunchMode.RECORDER_INSTANT_TEST_SEAMLESS;
                        programArguments.IsSeamless = true;
                    }
                    else if ("ORACLE_RECORDER_INSTANT_TEST_SEAMLESS".Equals(launchMode.ToUpper()))
                    {
                        programArguments.LaunchMode = LaunchMode.ORACLE_RECORDER_INSTANT_TEST_SEAMLESS;
                        programArguments.IsSeamless = true;
                    }
                    else if (launchMode.ToUpper().Equals(LaunchMode.RECORDER_UNIVERSAL_CAPTURE_SAP_WEBGUI_SIDEPANEL.ToString()))
                    {
                        programArguments.LaunchMode = LaunchMode.RECORDER_UNIVERSAL_CAPTURE_SAP_WEBGUI_SIDEPANEL;
                    }
                    else if (launchMode.ToUpper().Equals(LaunchMode.RECORDER_UNIVERSAL_CAPTURE_WEBGUI_SIDEPANEL_IPC_HYBRID.ToString()))
                    {
                        programArguments.LaunchMode = LaunchMode.RECORDER_UNIVERSAL_CAPTURE_WEBGUI_SIDEPANEL_IPC_HYBRID;
                    }
                    else if (launchMode.ToUpper().Equals(LaunchMode.RECORDER_UNIVERSAL_CAPTURE_RECORDER_TOOL_SIDEPANEL.ToString()))
                    {
                        programArguments.LaunchMode = LaunchMode.RECORDER_UNIVERSAL_CAPTURE_RECORDER_TOOL_SIDEPANEL;
                    }
                    else
                    {
                        // Any text not matched above goes to ParseEnum_Safe, which is given
                        // LaunchMode.Unknown as its fallback.
                        programArguments.LaunchMode = DataUtils.ParseEnum_Safe<LaunchMode>(launchMode, LaunchMode.Unknown);  
                    }   
                    Logger.Info("Launch Mode is: " + programArguments.LaunchMode.ToString());                     
                }
                else
                {
                    Logger.Error("Missing launch mode param");
                    return programArguments;
                }
            }

            if (args.Length >= 5) // LaunchBy
            {
                // "M" (in any case) is a diagnostic launch: entry 5 must hold the message number.
                // The dialog is shown and parsing ends without the valid flag.
                if (args[4].ToUpper() == "M")
                {
                    int key = int.Parse(args[5]);
                    this.errorMessagesShowCase(key);
                    return programArguments;
                }
                if (args[4].ToUpper() == "TAMPERED_JAVA_CHECK")
                {
                    // With this marker LaunchBy is not assigned here, so the run-id and parameter
                    // steps below, which require LaunchBy other than Unknown, only run if LaunchBy
                    // already holds another value.
                    programArguments.tamperedJavaCheck = true;
                }
                else
                {
                    // Get launched-by source from command line.
                    programArguments.LaunchBy = DataUtils.ParseEnum_Safe<LaunchBy>(args[4], LaunchBy.Unknown);
                    Logger.Info("launched From: " + programArguments.LaunchBy.ToString()); 
                }
            }

            // A run id is read only for player modes, or for instant-test modes that were marked
            // seamless above; other modes ignore entry 5.
            if (args.Length >= 6 && programArguments.LaunchBy != LaunchBy.Unknown)
            {
                // #0 - Only in Player modes.
                // #1 - In Instant modes - only when running from External App
                if (programArguments.LaunchMode.IsPlayer() ||
                    (programArguments.LaunchMode.IsInstantTestMode() && programArguments.IsSeamless))
                {
                    // The parsed value goes straight into the ExternalApplicationRunId field
                    // through out. A non-numeric entry 5 logs an error and ends parsing without
                    // the valid flag.
                    if (!int.TryParse(args[5], out programArguments.ExternalApplicationRunId))
                    {
                        Logger.Error("Problem occured - Can't Parse External Application Run-Id ({0}) in mode {1}", args[5], programArguments.LaunchMode);
                        return programArguments;
                    }                        
                }                    
            }

            if (args.Length >= 8 && programArguments.LaunchBy != LaunchBy.Unknown)
            {
                // The parameter name and value pair at entries 6 and 7 is kept only in player
                // modes.
                if (programArguments.LaunchMode.IsPlayer())
                {
                    programArguments.ParamName = args[6];
                    programArguments.ParamValue = args[7];
                }
            }

            // Reached only when no branch above returned early.
            programArguments.AreAllArgumentsValid = true;
            return programArguments;
        }

        private void LogProgramArguments(string[] args)
        {
            if (args != null)
            {
                // The entries are joined with commas, so { "a", "b" } is logged as args=[a,b].
                string programArguments = String.Format("args=[{0}]", string.Join(",", args));
                Logger.Info("Program arguments are: " + programArguments);
            }
            else
            {
                Logger.Info("Program arguments cannot be found.");
            }
        }

        /// <summary>
        /// Sends one predefined error-dialog event, chosen by msgId, through the default Messenger.
        /// The dialog is not shown here; it is shown by whatever handles the event.
        /// </summary>
        private void errorMessagesShowCase(int msgId)
        {
            string title = "";
            string message = "";
            string link = "";
            string linktext = "";

            switch (msgId)
            {
                // Ids without a case, such as 0, 23 or anything above 24, return without sending
                // an event.
                default:
                    return;
                case 1:
                    // Cases 1 to 8 send OpenCyvovelMessageBoxEvent with no preset result, a
                    // localized title and body, Close as the button text, and a help link.
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.OutOfMemoryMsgTitle, CyvovelStrings.OutOfMemoryMsgBody, CyvovelStrings.Close, null, "https://help.vendor.example/articles/1045341931"));
                    break;
                case 2:
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle, CyvovelStrings.NothingWasRecorded, CyvovelStrings.Close, null, "https://help.vendor.example/articles/1045341931"));
                    break;
                case 3:
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.ConnectionError, string.Format(CyvovelStrings.CannotConnectToCYVOVELWebSite, CorporateFinals.CORPORATE_NAME), CyvovelStrings.Close, null, "https://help.vendor.example/articles/unexpected-problem"));
                    break;
                case 4:
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle, CyvovelStrings.Error_UniversalRecordingSaveFailed, CyvovelStrings.Close, null, "https://help.vendor.example/articles/unexpected-problem"));
                    break;
                case 5:
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle, CyvovelStrings.Error_UnexpectedFailure, CyvovelStrings.Close, null, "https://help.vendor.example/articles/unexpected-problem"));
                    break;
                case 6:
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.CyvovelRecorderTitle, string.Format(CyvovelStrings.TheTestCannotBeDownloadedFromTheX0SitePlea, CorporateFinals.CORPORATE_NAME), CyvovelStrings.Close, null, "https://help.vendor.example/articles/access-denied-403?Type=SAP"));
                    break;
                case 7:
                    // Only this case uses a fixed English title instead of a localized string.
                    title = "Unable To Open The Add Messages Dialog";
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, title, CyvovelStrings.Error_UnexpectedFailure, CyvovelStrings.Close, null, "https://help.vendor.example/articles/unexpected-problem"));
                    break;
                case 8:
                    Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(System.Windows.MessageBoxResult.None, CyvovelStrings.FailedToStartRecording, CyvovelStrings.Error_UnexpectedFailure, CyvovelStrings.Close, null, "https://help.vendor.example/articles/unexpected-problem"));
                    break;
                case 9:                    
                    // Cases 9 to 24 send OpenSapErrorMessageBoxEvent with DialogResult.None;
                    // multi-line bodies are built by joining localized lines with "\n".
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.LowSpeedConnectionDetected,
                            CyvovelStrings.TheSAPSystemNetworkSettingIsLowSpeed + "\n" +
                            CyvovelStrings.PleaseChangeTheNetworkSettingsOfTheSAP + "\n" +
                            CyvovelStrings.ThisChangeRequiresToReLoginToTheSystem, false, "https://help.vendor.example/articles/sap-network-high-speed"));
                    break;
                case 10:                    
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.UserNotLoggedIn,
                            CyvovelStrings.NoUserIsLoggedInInTheChosenSAPSession, true, null));
                    break;
                case 11:
                    string content = CyvovelStrings.CyvovelCannotConnectToTheSAPClientPossible + "\n" +
                        CyvovelStrings.YouAreNotLoggedInToSAP + "\t\n" +
                        CyvovelStrings.ScriptingIsnTEnabledOnYourSAPClient + "\t\n" +
                        CyvovelStrings.ScriptingIsnTEnabledOnYourSAPServer;
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.CannotConnectToSAPClient, content, true,
                      "https://help.vendor.example/articles/cannot-connect-sap-client"));
                    break;
                case 12:
                    // The two resource strings are joined first, and "ZP_RECORD" is then placed
                    // into the combined text's first placeholder.
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                            string.Format(CyvovelStrings.TheTransactionX0DoesNotExistInTheSAPSystem + "\n" +
                            CyvovelStrings.PleaseCreateTheTransaction, "ZP_RECORD"), false, "https://help.vendor.example/articles/zp-record-authorization"));
                    break;
                case 13:
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                            CyvovelStrings.YouAreNotAuthorizedToUseTransactionZP_RECORD, false, "https://help.vendor.example/articles/zp-record-authorization"));
                    break;
                case 14:
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                            CyvovelStrings.InsufficientUserAuthorizationS_GUIObject, false, "https://help.vendor.example/articles/required-authorizations"));
                    break;
                 case 15:
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                        CyvovelStrings.TheCyvovelPlaybackRecordingHadFailedToStart + "\n" + CyvovelStrings.PleaseValidateYourSAPServerConfiguration, false, "https://help.vendor.example/articles/gui-scripting-server-parameters"));
                    break;
                case 16:
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                        string.Format(CyvovelStrings.TheTransactionObjectThatExecutesTheCyvovelRecordingError + "\n" + CyvovelStrings.YouSeemToLackWritePermissionToLogFiles, "ZP_RECORD_TXN"), false, "https://help.vendor.example/articles/required-authorizations"));
                    break;
                case 17:
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                        CyvovelStrings.YourABAPRecordingProgramIsOutdated + "\n" + CyvovelStrings.PleaseInstallTheNewVersionAvailable, false, "https://help.vendor.example/articles/testing-tool-installation"));
                    break;
                case 18:
                    // Cases 18 to 21 follow one pattern: a title ending in a newline, a shared
                    // help link, the instruction text and the link text, all passed to the longer
                    // event constructor.
                    title = string.Format(CyvovelStrings.ServerParameterUserScriptingIsIncorrect);
                    title = title + "\n";
                    link = "https://help.vendor.example/articles/gui-scripting-server-parameters";
                    message = CyvovelStrings.FollowTheStepsInThisArticle;
                    linktext = CyvovelStrings.ToSetTheServerParameters;
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue, title, false, link, message, linktext));
                    break;
                case 19:
                    title = string.Format(CyvovelStrings.ServerParameterDisableRecordingIsIncorrect);
                    title = title + "\n";
                    link = "https://help.vendor.example/articles/gui-scripting-server-parameters";
                    message = CyvovelStrings.FollowTheStepsInThisArticle;
                    linktext = CyvovelStrings.ToSetTheServerParameters;
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue, title, false, link, message, linktext));
                    break;
                case 20:
                    title = string.Format(CyvovelStrings.ServerParameterReadOnlyVersionOfSAPGUI);
                    title = title + "\n";
                    link = "https://help.vendor.example/articles/gui-scripting-server-parameters";
                    message = CyvovelStrings.FollowTheStepsInThisArticle;
                    linktext = CyvovelStrings.ToSetTheServerParameters;
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue, title, false, link, message, linktext));
                    break;
                case 21:
                    // The literal text "{to be replaced}" is placed into the resource string's
                    // first placeholder.
                    title = string.Format(CyvovelStrings.InsufficientUserAuthorization, "{to be replaced}");
                    title = title + "\n";
                    link = "https://help.vendor.example/articles/required-authorizations";
                    message = CyvovelStrings.FollowTheStepsInThisArticle;
                    linktext = CyvovelStrings.ToSetUserAuthorizations;
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue, title, false, link, message, linktext));
                    break;
                case 22:
                    title = string.Format(CyvovelStrings.ServerFileAccessError, "{to be replaced}");
                    title = title + "\n";
                    link = "https://help.vendor.example/articles/required-authorizations";
                    // Here message and linktext are still the empty strings they were set to at
                    // the start.
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue, title, false, link, message, linktext));
                    break;
                case 24:
                    Messenger.Default.Send(new OpenSapErrorMessageBoxEvent(System.Windows.Forms.DialogResult.None, CyvovelStrings.SAPServerSetupIssue,
                        CyvovelStrings.NotDefinedInErpNaming, false, "https://help.vendor.example/articles/system-id-per-system"));
                    break;

            }
        }
    }
}
