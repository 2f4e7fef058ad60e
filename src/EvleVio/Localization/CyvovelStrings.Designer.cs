namespace EvleVio.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CyvovelStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CyvovelStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvleVio.Localization.CyvovelStrings", typeof(CyvovelStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        public static string AboutMenuEntry {
            get {
                return ResourceManager.GetString("AboutMenuEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version {0}.
        /// </summary>
        public static string AboutVersion {
            get {
                return ResourceManager.GetString("AboutVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The actual value '{0}' does not match the expected value '{1}'..
        /// </summary>
        public static string ActualExpectedValuesNotMatchMessage {
            get {
                return ResourceManager.GetString("ActualExpectedValuesNotMatchMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actual value of the parameter '{0}'.
        /// </summary>
        public static string ActualValue {
            get {
                return ResourceManager.GetString("ActualValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The ad hoc test cannot be started.
        /// </summary>
        public static string AdHocTestCannotBeStarted {
            get {
                return ResourceManager.GetString("AdHocTestCannotBeStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application restart required.
        /// </summary>
        public static string ApplicationRestartRequired {
            get {
                return ResourceManager.GetString("ApplicationRestartRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blueprints.
        /// </summary>
        public static string Blueprints {
            get {
                return ResourceManager.GetString("Blueprints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Instant Test Recorder.
        /// </summary>
        public static string CYVOVEL_InstantTestRecorder {
            get {
                return ResourceManager.GetString("CYVOVEL_InstantTestRecorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Outline Player.
        /// </summary>
        public static string CYVOVEL_OutlinePlayer {
            get {
                return ResourceManager.GetString("CYVOVEL_OutlinePlayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Scenario Recorder.
        /// </summary>
        public static string CYVOVEL_ScenarioRecorder {
            get {
                return ResourceManager.GetString("CYVOVEL_ScenarioRecorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Synchronizer - {1}.
        /// </summary>
        public static string CYVOVEL_SynchronizerOBJECT {
            get {
                return ResourceManager.GetString("CYVOVEL_SynchronizerOBJECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Test Player.
        /// </summary>
        public static string CYVOVEL_TestPlayer {
            get {
                return ResourceManager.GetString("CYVOVEL_TestPlayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The {0} Test Player application is already running. Please close it and try again..
        /// </summary>
        public static string CYVOVEL_TestPlayerApplicationIsAlreadyRunningPle {
            get {
                return ResourceManager.GetString("CYVOVEL_TestPlayerApplicationIsAlreadyRunningPle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Test Player is running.
        /// </summary>
        public static string CYVOVEL_TestPlayerIsRunning {
            get {
                return ResourceManager.GetString("CYVOVEL_TestPlayerIsRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Test Player update available.
        /// </summary>
        public static string CYVOVEL_TestPlayerUpdateAvailable {
            get {
                return ResourceManager.GetString("CYVOVEL_TestPlayerUpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Test Player Application.
        /// </summary>
        public static string CYVOVEL_TestPlayer_Application {
            get {
                return ResourceManager.GetString("CYVOVEL_TestPlayer_Application", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The calling task wasn't saved on the web site. The player is canceled..
        /// </summary>
        public static string CallingTaskWasnTSavedOnWebSiteCancelPlayer {
            get {
                return ResourceManager.GetString("CallingTaskWasnTSavedOnWebSiteCancelPlayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot collapse the node in the tree..
        /// </summary>
        public static string CannotCollapseNodeInTheTree {
            get {
                return ResourceManager.GetString("CannotCollapseNodeInTheTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot connect to the {0} web site. Please check your network and proxy settings..
        /// </summary>
        public static string CannotConnectToCYVOVELWebSite {
            get {
                return ResourceManager.GetString("CannotConnectToCYVOVELWebSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot connect to the SAP client.
        /// </summary>
        public static string CannotConnectToSAPClient {
            get {
                return ResourceManager.GetString("CannotConnectToSAPClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot deselect the columns in the tree..
        /// </summary>
        public static string CannotDeselectColumnsInTheTree {
            get {
                return ResourceManager.GetString("CannotDeselectColumnsInTheTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot deselect the node in the tree..
        /// </summary>
        public static string CannotDeselectNodeInTree {
            get {
                return ResourceManager.GetString("CannotDeselectNodeInTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot expand the node in the tree..
        /// </summary>
        public static string CannotExpendNodeInTheTree {
            get {
                return ResourceManager.GetString("CannotExpendNodeInTheTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot export {0} to SAP..
        /// </summary>
        public static string CannotExportObjectToSAP {
            get {
                return ResourceManager.GetString("CannotExportObjectToSAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the item in the tree..
        /// </summary>
        public static string CannotFindItemInTheTree {
            get {
                return ResourceManager.GetString("CannotFindItemInTheTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the menu item..
        /// </summary>
        public static string CannotFindMenuItem {
            get {
                return ResourceManager.GetString("CannotFindMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the row in the table..
        /// </summary>
        public static string CannotFindRowInTable {
            get {
                return ResourceManager.GetString("CannotFindRowInTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot focus on the cell..
        /// </summary>
        public static string CannotFocusOnCell {
            get {
                return ResourceManager.GetString("CannotFocusOnCell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot obtain {0} from SAP..
        /// </summary>
        public static string CannotObtainObjectFromSAP {
            get {
                return ResourceManager.GetString("CannotObtainObjectFromSAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot press on the tab..
        /// </summary>
        public static string CannotPressInTab {
            get {
                return ResourceManager.GetString("CannotPressInTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot press on the item..
        /// </summary>
        public static string CannotPressOnItem {
            get {
                return ResourceManager.GetString("CannotPressOnItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot select the columns in the tree..
        /// </summary>
        public static string CannotSelectColumnsInTheTree {
            get {
                return ResourceManager.GetString("CannotSelectColumnsInTheTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot {0} the grid columns..
        /// </summary>
        public static string CannotSelectGridColumns {
            get {
                return ResourceManager.GetString("CannotSelectGridColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot {0} the grid rows..
        /// </summary>
        public static string CannotSelectGridRows {
            get {
                return ResourceManager.GetString("CannotSelectGridRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot select the node in the tree..
        /// </summary>
        public static string CannotSelectNodeInTree {
            get {
                return ResourceManager.GetString("CannotSelectNodeInTree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot select the table rows ({0})..
        /// </summary>
        public static string CannotSelectTableRows {
            get {
                return ResourceManager.GetString("CannotSelectTableRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot select the tree item..
        /// </summary>
        public static string CannotSelectedTreeItem {
            get {
                return ResourceManager.GetString("CannotSelectedTreeItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot validate the screen: the program name is empty..
        /// </summary>
        public static string CannotValidateScreenProgramNameIsEmpty {
            get {
                return ResourceManager.GetString("CannotValidateScreenProgramNameIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot initialize the Cyvovel recorder..
        /// </summary>
        public static string CannottInitializeCyvovelRecorderDot {
            get {
                return ResourceManager.GetString("CannottInitializeCyvovelRecorderDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change Requests.
        /// </summary>
        public static string ChangeRequests {
            get {
                return ResourceManager.GetString("ChangeRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking for updates....
        /// </summary>
        public static string CheckingForUpdates {
            get {
                return ResourceManager.GetString("CheckingForUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} was updated. Please restart it..
        /// </summary>
        public static string ClickonceUpdateCompletedMessage {
            get {
                return ResourceManager.GetString("ClickonceUpdateCompletedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update completed.
        /// </summary>
        public static string ClickonceUpdateCompletedTitle {
            get {
                return ResourceManager.GetString("ClickonceUpdateCompletedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quit.
        /// </summary>
        public static string ClosePlayerQuitOption {
            get {
                return ResourceManager.GetString("ClosePlayerQuitOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to the {0} web site....
        /// </summary>
        public static string ConnectingTo_CYVOVEL_WebSite {
            get {
                return ResourceManager.GetString("ConnectingTo_CYVOVEL_WebSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection Error.
        /// </summary>
        public static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to SAP....
        /// </summary>
        public static string ConnectionToSAP {
            get {
                return ResourceManager.GetString("ConnectionToSAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current screen is synchronized..
        /// </summary>
        public static string CurrentScreenIsSynchronized {
            get {
                return ResourceManager.GetString("CurrentScreenIsSynchronized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyvovel cannot connect to the SAP client. Possible reasons:.
        /// </summary>
        public static string CyvovelCannotConnectToTheSAPClientPossible {
            get {
                return ResourceManager.GetString("CyvovelCannotConnectToTheSAPClientPossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The player did not finish. Do you want to run it again?.
        /// </summary>
        public static string CyvovelMessageBoxForm_PlayerMain_ShouldRunAgain {
            get {
                return ResourceManager.GetString("CyvovelMessageBoxForm_PlayerMain_ShouldRunAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Abort.
        /// </summary>
        public static string CyvovelMessageBoxOperations_Abort {
            get {
                return ResourceManager.GetString("CyvovelMessageBoxOperations_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string CyvovelMessageBoxOperations_Cancel {
            get {
                return ResourceManager.GetString("CyvovelMessageBoxOperations_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string CyvovelMessageBoxOperations_No {
            get {
                return ResourceManager.GetString("CyvovelMessageBoxOperations_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string CyvovelMessageBoxOperations_Yes {
            get {
                return ResourceManager.GetString("CyvovelMessageBoxOperations_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyvovel Player.
        /// </summary>
        public static string CyvovelPlayerTitle {
            get {
                return ResourceManager.GetString("CyvovelPlayerTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyvovel Recorder.
        /// </summary>
        public static string CyvovelRecorderTitle {
            get {
                return ResourceManager.GetString("CyvovelRecorderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard.
        /// </summary>
        public static string Discard {
            get {
                return ResourceManager.GetString("Discard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The display scaling is set to more than 100%. Screenshots may not match the screen. Please set the display scaling to 100%..
        /// </summary>
        public static string DisplaySettingsMoreThen100 {
            get {
                return ResourceManager.GetString("DisplaySettingsMoreThen100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recovered.
        /// </summary>
        public static string DoneRecovering {
            get {
                return ResourceManager.GetString("DoneRecovering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading the upgrade....
        /// </summary>
        public static string DownloadUpgrade {
            get {
                return ResourceManager.GetString("DownloadUpgrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading the scenario....
        /// </summary>
        public static string DownloadingScenario {
            get {
                return ResourceManager.GetString("DownloadingScenario", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred..
        /// </summary>
        public static string ErrorOccured {
            get {
                return ResourceManager.GetString("ErrorOccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while validating the output..
        /// </summary>
        public static string ErrorValidatingOutput {
            get {
                return ResourceManager.GetString("ErrorValidatingOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while saving the script.
        /// </summary>
        public static string ErrorWhileSavingScript {
            get {
                return ResourceManager.GetString("ErrorWhileSavingScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected failure occurred. Please try again or contact support..
        /// </summary>
        public static string Error_UnexpectedFailure {
            get {
                return ResourceManager.GetString("Error_UnexpectedFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving the recording failed..
        /// </summary>
        public static string Error_UniversalRecordingSaveFailed {
            get {
                return ResourceManager.GetString("Error_UniversalRecordingSaveFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capture grid screenshots.
        /// </summary>
        public static string EvidenceCaptureGridScreenshots {
            get {
                return ResourceManager.GetString("EvidenceCaptureGridScreenshots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use account default.
        /// </summary>
        public static string EvidenceUseAccountDefaultForSkipCaptureGridScreenshots {
            get {
                return ResourceManager.GetString("EvidenceUseAccountDefaultForSkipCaptureGridScreenshots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exporting {0}....
        /// </summary>
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The expression could not be resolved..
        /// </summary>
        public static string ExpressionResolverErrorMessage {
            get {
                return ResourceManager.GetString("ExpressionResolverErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to export {0}..
        /// </summary>
        public static string FailToExportObject {
            get {
                return ResourceManager.GetString("FailToExportObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save {0}..
        /// </summary>
        public static string FailToSaveObject {
            get {
                return ResourceManager.GetString("FailToSaveObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to press the toolbar button..
        /// </summary>
        public static string FailedPressButtonWithToolbar {
            get {
                return ResourceManager.GetString("FailedPressButtonWithToolbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to retrieve the value assigned to the parameter '{0}'..
        /// </summary>
        public static string FailedRetriveAssignedParameterValue {
            get {
                return ResourceManager.GetString("FailedRetriveAssignedParameterValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to recover.
        /// </summary>
        public static string FailedToRecover {
            get {
                return ResourceManager.GetString("FailedToRecover", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to start the recording.
        /// </summary>
        public static string FailedToStartRecording {
            get {
                return ResourceManager.GetString("FailedToStartRecording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The field was not found..
        /// </summary>
        public static string FieldNotFound {
            get {
                return ResourceManager.GetString("FieldNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} the recording of the test '{1}' from {2}..
        /// </summary>
        public static string FinishRecover {
            get {
                return ResourceManager.GetString("FinishRecover", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Follow the steps in this article.
        /// </summary>
        public static string FollowTheStepsInThisArticle {
            get {
                return ResourceManager.GetString("FollowTheStepsInThisArticle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to For detailed information, see the manual..
        /// </summary>
        public static string ForDetailedInformationSeeTheManual {
            get {
                return ResourceManager.GetString("ForDetailedInformationSeeTheManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} steps were skipped. Click Resume to continue the test from step {1}..
        /// </summary>
        public static string GAP_StepsWereSkippedClickResumeToContinueThe {
            get {
                return ResourceManager.GetString("GAP_StepsWereSkippedClickResumeToContinueThe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insufficient user authorization: {0}.
        /// </summary>
        public static string InsufficientUserAuthorization {
            get {
                return ResourceManager.GetString("InsufficientUserAuthorization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insufficient user authorization for the authorization object S_GUI..
        /// </summary>
        public static string InsufficientUserAuthorizationS_GUIObject {
            get {
                return ResourceManager.GetString("InsufficientUserAuthorizationS_GUIObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The popup command parameters are invalid..
        /// </summary>
        public static string InvalidPopupCommandsParams {
            get {
                return ResourceManager.GetString("InvalidPopupCommandsParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Languages.
        /// </summary>
        public static string Languages {
            get {
                return ResourceManager.GetString("Languages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Launching {0}....
        /// </summary>
        public static string Launching {
            get {
                return ResourceManager.GetString("Launching", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low speed connection detected.
        /// </summary>
        public static string LowSpeedConnectionDetected {
            get {
                return ResourceManager.GetString("LowSpeedConnectionDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move to the next step..
        /// </summary>
        public static string MoveToNextStep {
            get {
                return ResourceManager.GetString("MoveToNextStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move to step .
        /// </summary>
        public static string MoveToStep {
            get {
                return ResourceManager.GetString("MoveToStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No command found for the command type {0}..
        /// </summary>
        public static string NoCommandFound {
            get {
                return ResourceManager.GetString("NoCommandFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No manual actions were recorded..
        /// </summary>
        public static string NoManualActionsWereRecordedDot {
            get {
                return ResourceManager.GetString("NoManualActionsWereRecordedDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No other applications were recorded..
        /// </summary>
        public static string NoOtherApplicationsWereRecordedDot {
            get {
                return ResourceManager.GetString("NoOtherApplicationsWereRecordedDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No SAP session was selected..
        /// </summary>
        public static string NoSAPSessionWasSelected {
            get {
                return ResourceManager.GetString("NoSAPSessionWasSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No screenshot.
        /// </summary>
        public static string NoScreenshot {
            get {
                return ResourceManager.GetString("NoScreenshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no step to display..
        /// </summary>
        public static string NoStepToDisplay {
            get {
                return ResourceManager.GetString("NoStepToDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is nothing to export for {0}..
        /// </summary>
        public static string NoThingToExport {
            get {
                return ResourceManager.GetString("NoThingToExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No transactions were recorded..
        /// </summary>
        public static string NoTransactionsWereRecordedDot {
            get {
                return ResourceManager.GetString("NoTransactionsWereRecordedDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No user is logged in in the chosen SAP session. Please log in and try again..
        /// </summary>
        public static string NoUserIsLoggedInInTheChosenSAPSession {
            get {
                return ResourceManager.GetString("NoUserIsLoggedInInTheChosenSAPSession", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The system is not defined in the ERP naming..
        /// </summary>
        public static string NotDefinedInErpNaming {
            get {
                return ResourceManager.GetString("NotDefinedInErpNaming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nothing was recorded..
        /// </summary>
        public static string NothingWasRecorded {
            get {
                return ResourceManager.GetString("NothingWasRecorded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obtaining {0}....
        /// </summary>
        public static string ObtainObject {
            get {
                return ResourceManager.GetString("ObtainObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application ran out of memory and must close. Please restart it..
        /// </summary>
        public static string OutOfMemoryMsgBody {
            get {
                return ResourceManager.GetString("OutOfMemoryMsgBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Out of memory.
        /// </summary>
        public static string OutOfMemoryMsgTitle {
            get {
                return ResourceManager.GetString("OutOfMemoryMsgTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unexpected error occurred while running the instruction..
        /// </summary>
        public static string PlayerInstructionRunUnhandledException {
            get {
                return ResourceManager.GetString("PlayerInstructionRunUnhandledException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please change the network settings of the SAP logon entry to high speed connection..
        /// </summary>
        public static string PleaseChangeTheNetworkSettingsOfTheSAP {
            get {
                return ResourceManager.GetString("PleaseChangeTheNetworkSettingsOfTheSAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please create the transaction {0}..
        /// </summary>
        public static string PleaseCreateTheTransaction {
            get {
                return ResourceManager.GetString("PleaseCreateTheTransaction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please download the correct Scenario Recorder version..
        /// </summary>
        public static string PleaseDownloadTheCorrectScenarioRecorderVersion {
            get {
                return ResourceManager.GetString("PleaseDownloadTheCorrectScenarioRecorderVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please install the new version available..
        /// </summary>
        public static string PleaseInstallTheNewVersionAvailable {
            get {
                return ResourceManager.GetString("PleaseInstallTheNewVersionAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please launch the program from the {0} web site..
        /// </summary>
        public static string PleaseLaunchTheProgramWithAnAssociatedFile {
            get {
                return ResourceManager.GetString("PleaseLaunchTheProgramWithAnAssociatedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please log in to SAP: cannot find an SAP connection..
        /// </summary>
        public static string PleaseLoginToSAPCannotFindConnection {
            get {
                return ResourceManager.GetString("PleaseLoginToSAPCannotFindConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please log in to SAP: cannot find an SAP session..
        /// </summary>
        public static string PleaseLoginToSAPCannotFindSession {
            get {
                return ResourceManager.GetString("PleaseLoginToSAPCannotFindSession", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please set the proxy address..
        /// </summary>
        public static string PleaseSetProxyAddress {
            get {
                return ResourceManager.GetString("PleaseSetProxyAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please validate your SAP server configuration..
        /// </summary>
        public static string PleaseValidateYourSAPServerConfiguration {
            get {
                return ResourceManager.GetString("PleaseValidateYourSAPServerConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recording cannot be started..
        /// </summary>
        public static string RecordingCannotBeStarted {
            get {
                return ResourceManager.GetString("RecordingCannotBeStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A recording {0}from {1} of the test '{2}' was found. Do you want to recover it?{3}.
        /// </summary>
        public static string RecordingToRecover {
            get {
                return ResourceManager.GetString("RecordingToRecover", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (append) .
        /// </summary>
        public static string RecordingToRecoverAppend {
            get {
                return ResourceManager.GetString("RecordingToRecoverAppend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Note: you are the owner of this recording..
        /// </summary>
        public static string RecordingToRecoverNote {
            get {
                return ResourceManager.GetString("RecordingToRecoverNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recording of {0} was completed. Save the test scenario?.
        /// </summary>
        public static string RecordingWasCompletedSaveTestScenario {
            get {
                return ResourceManager.GetString("RecordingWasCompletedSaveTestScenario", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieving the test data....
        /// </summary>
        public static string RetrieveTestData {
            get {
                return ResourceManager.GetString("RetrieveTestData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An SAP message appeared: .
        /// </summary>
        public static string SAPMessageAppeared {
            get {
                return ResourceManager.GetString("SAPMessageAppeared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SAP Server Setup Issue.
        /// </summary>
        public static string SAPServerSetupIssue {
            get {
                return ResourceManager.GetString("SAPServerSetupIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The SAP server version is {0} while the Scenario Recorder version is {1}..
        /// </summary>
        public static string SAPServerVersionIsX0WhileTheScenarioRecord {
            get {
                return ResourceManager.GetString("SAPServerVersionIsX0WhileTheScenarioRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving {0}....
        /// </summary>
        public static string SavingObject {
            get {
                return ResourceManager.GetString("SavingObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The screen {0} in step {1} was skipped..
        /// </summary>
        public static string ScreenNAMEInStepINDEXWasSkipped {
            get {
                return ResourceManager.GetString("ScreenNAMEInStepINDEXWasSkipped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The screen {0} was not recorded in the current test transaction..
        /// </summary>
        public static string ScreenNAMEWasNotRecordedInCurrentTestTransac {
            get {
                return ResourceManager.GetString("ScreenNAMEWasNotRecordedInCurrentTestTransac", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Screen: {0} .
        /// </summary>
        public static string Screen_NAME {
            get {
                return ResourceManager.GetString("Screen_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to - Scripting isn't enabled on your SAP client..
        /// </summary>
        public static string ScriptingIsnTEnabledOnYourSAPClient {
            get {
                return ResourceManager.GetString("ScriptingIsnTEnabledOnYourSAPClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to - Scripting isn't enabled on your SAP server..
        /// </summary>
        public static string ScriptingIsnTEnabledOnYourSAPServer {
            get {
                return ResourceManager.GetString("ScriptingIsnTEnabledOnYourSAPServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to select.
        /// </summary>
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a screen to capture.
        /// </summary>
        public static string SelectAScreenToCapture {
            get {
                return ResourceManager.GetString("SelectAScreenToCapture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server file access error: {0}.
        /// </summary>
        public static string ServerFileAccessError {
            get {
                return ResourceManager.GetString("ServerFileAccessError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server parameter that disables recording is incorrect..
        /// </summary>
        public static string ServerParameterDisableRecordingIsIncorrect {
            get {
                return ResourceManager.GetString("ServerParameterDisableRecordingIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server parameter sets a read-only version of SAP GUI scripting..
        /// </summary>
        public static string ServerParameterReadOnlyVersionOfSAPGUI {
            get {
                return ResourceManager.GetString("ServerParameterReadOnlyVersionOfSAPGUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server parameter sapgui/user_scripting is incorrect..
        /// </summary>
        public static string ServerParameterUserScriptingIsIncorrect {
            get {
                return ResourceManager.GetString("ServerParameterUserScriptingIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session: {0} .
        /// </summary>
        public static string Session_NAME {
            get {
                return ResourceManager.GetString("Session_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step {0} was skipped. Click Resume to continue the test..
        /// </summary>
        public static string StepWasSkippedClickResumeToContinueTheTest {
            get {
                return ResourceManager.GetString("StepWasSkippedClickResumeToContinueTheTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Synchronization of the accelerator completed..
        /// </summary>
        public static string SynAccCompleted {
            get {
                return ResourceManager.GetString("SynAccCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Synchronize Accelerator.
        /// </summary>
        public static string SyncAcc {
            get {
                return ResourceManager.GetString("SyncAcc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Synchronization completed successfully..
        /// </summary>
        public static string SynchronizationOfCompletedSuccessfully {
            get {
                return ResourceManager.GetString("SynchronizationOfCompletedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A technical error occurred..
        /// </summary>
        public static string TechnicalError {
            get {
                return ResourceManager.GetString("TechnicalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test.
        /// </summary>
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The actual SAP message doesn't match the expected message..
        /// </summary>
        public static string TheActualSAPMessageDoesnTMatchTheExpected {
            get {
                return ResourceManager.GetString("TheActualSAPMessageDoesnTMatchTheExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The actual SAP screen doesn't match the expected screen ({0})..
        /// </summary>
        public static string TheActualSAPScreenDoesntMatchTheExpected {
            get {
                return ResourceManager.GetString("TheActualSAPScreenDoesntMatchTheExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The ad hoc test cannot be started because the ad hoc test is not available..
        /// </summary>
        public static string TheAdHocTestCannotBeStartedBecauseTheAdHoc {
            get {
                return ResourceManager.GetString("TheAdHocTestCannotBeStartedBecauseTheAdHoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Cyvovel playback recording had failed to start..
        /// </summary>
        public static string TheCyvovelPlaybackRecordingHadFailedToStart {
            get {
                return ResourceManager.GetString("TheCyvovelPlaybackRecordingHadFailedToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The parameter '{0}' is invalid..
        /// </summary>
        public static string TheParameterIsInvalid {
            get {
                return ResourceManager.GetString("TheParameterIsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recording cannot be started because the required components are missing..
        /// </summary>
        public static string TheRecordingCannotBeStartedBecauseTheRequi {
            get {
                return ResourceManager.GetString("TheRecordingCannotBeStartedBecauseTheRequi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The SAP session was closed..
        /// </summary>
        public static string TheSAPSessionWasClosedDot {
            get {
                return ResourceManager.GetString("TheSAPSessionWasClosedDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The SAP session was closed. The recording was stopped..
        /// </summary>
        public static string TheSAPSessionWasClosedTheRecording {
            get {
                return ResourceManager.GetString("TheSAPSessionWasClosedTheRecording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The SAP system network setting is low speed connection..
        /// </summary>
        public static string TheSAPSystemNetworkSettingIsLowSpeed {
            get {
                return ResourceManager.GetString("TheSAPSystemNetworkSettingIsLowSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The script cannot be saved..
        /// </summary>
        public static string TheScriptCannotBeSaved {
            get {
                return ResourceManager.GetString("TheScriptCannotBeSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test cannot be downloaded from the {0} site. Please check your access and try again..
        /// </summary>
        public static string TheTestCannotBeDownloadedFromTheX0SitePlea {
            get {
                return ResourceManager.GetString("TheTestCannotBeDownloadedFromTheX0SitePlea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The test cannot be saved..
        /// </summary>
        public static string TheTestCannotBeSaved {
            get {
                return ResourceManager.GetString("TheTestCannotBeSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The transaction object {0} that executes the Cyvovel recording returned an error..
        /// </summary>
        public static string TheTransactionObjectThatExecutesTheCyvovelRecordingError {
            get {
                return ResourceManager.GetString("TheTransactionObjectThatExecutesTheCyvovelRecordingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The transaction {0} does not exist in the SAP system..
        /// </summary>
        public static string TheTransactionX0DoesNotExistInTheSAPSystem {
            get {
                return ResourceManager.GetString("TheTransactionX0DoesNotExistInTheSAPSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This change requires to log in to the system again..
        /// </summary>
        public static string ThisChangeRequiresToReLoginToTheSystem {
            get {
                return ResourceManager.GetString("ThisChangeRequiresToReLoginToTheSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This change will take effect after restarting the application..
        /// </summary>
        public static string ThisChangeWillTakeEffectAfterRestartingTheAPP {
            get {
                return ResourceManager.GetString("ThisChangeWillTakeEffectAfterRestartingTheAPP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred..
        /// </summary>
        public static string TicketId0 {
            get {
                return ResourceManager.GetString("TicketId0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A network issue occurred..
        /// </summary>
        public static string TicketId0NetworkIssue {
            get {
                return ResourceManager.GetString("TicketId0NetworkIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ticket ID: {0}..
        /// </summary>
        public static string TicketIdIs {
            get {
                return ResourceManager.GetString("TicketIdIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  The recording was kept on this computer and will be recovered the next time you start the recorder..
        /// </summary>
        public static string TicketIdRecoveryExplanation {
            get {
                return ResourceManager.GetString("TicketIdRecoveryExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - {1}: {2}.
        /// </summary>
        public static string Title_TCategory_Tid {
            get {
                return ResourceManager.GetString("Title_TCategory_Tid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to set the server parameters..
        /// </summary>
        public static string ToSetTheServerParameters {
            get {
                return ResourceManager.GetString("ToSetTheServerParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to to set the user authorizations..
        /// </summary>
        public static string ToSetUserAuthorizations {
            get {
                return ResourceManager.GetString("ToSetUserAuthorizations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transaction: {0} .
        /// </summary>
        public static string Transaction_NAME {
            get {
                return ResourceManager.GetString("Transaction_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transports.
        /// </summary>
        public static string Transports {
            get {
                return ResourceManager.GetString("Transports", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Troubleshooting mode.
        /// </summary>
        public static string TroubleshootingModeEntry {
            get {
                return ResourceManager.GetString("TroubleshootingModeEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Troubleshooting mode writes detailed logs. Do you want to continue?.
        /// </summary>
        public static string TroubleshootingModeMessage {
            get {
                return ResourceManager.GetString("TroubleshootingModeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to unselect.
        /// </summary>
        public static string Unselect {
            get {
                return ResourceManager.GetString("Unselect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The update installation will be started. The application will relaunch when it is done..
        /// </summary>
        public static string UpdateInstallationWillBeStartedRelaunch {
            get {
                return ResourceManager.GetString("UpdateInstallationWillBeStartedRelaunch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use the test evidence {0} to see the screenshots..
        /// </summary>
        public static string UseTestEvidence {
            get {
                return ResourceManager.GetString("UseTestEvidence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User not logged in.
        /// </summary>
        public static string UserNotLoggedIn {
            get {
                return ResourceManager.GetString("UserNotLoggedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validating the export....
        /// </summary>
        public static string ValidateExport {
            get {
                return ResourceManager.GetString("ValidateExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View screenshot.
        /// </summary>
        public static string ViewScreenshot {
            get {
                return ResourceManager.GetString("ViewScreenshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display settings warning.
        /// </summary>
        public static string WarningDisplaySettingsSize {
            get {
                return ResourceManager.GetString("WarningDisplaySettingsSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The element was not found on the web page..
        /// </summary>
        public static string WebPlayerElementNotFoundErrorMessage {
            get {
                return ResourceManager.GetString("WebPlayerElementNotFoundErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while playing the web instruction..
        /// </summary>
        public static string WebPlayerGeneralErrorMessage {
            get {
                return ResourceManager.GetString("WebPlayerGeneralErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A wrong Scenario Recorder version is installed..
        /// </summary>
        public static string WrongScenarioRecorderVersionIsInstalled {
            get {
                return ResourceManager.GetString("WrongScenarioRecorderVersionIsInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are not authorized to use the transaction ZP_RECORD..
        /// </summary>
        public static string YouAreNotAuthorizedToUseTransactionZP_RECORD {
            get {
                return ResourceManager.GetString("YouAreNotAuthorizedToUseTransactionZP_RECORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to - You are not logged in to SAP..
        /// </summary>
        public static string YouAreNotLoggedInToSAP {
            get {
                return ResourceManager.GetString("YouAreNotLoggedInToSAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You seem to lack write permission to the log files..
        /// </summary>
        public static string YouSeemToLackWritePermissionToLogFiles {
            get {
                return ResourceManager.GetString("YouSeemToLackWritePermissionToLogFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your ABAP recording program is outdated..
        /// </summary>
        public static string YourABAPRecordingProgramIsOutdated {
            get {
                return ResourceManager.GetString("YourABAPRecordingProgramIsOutdated", resourceCulture);
            }
        }
    }
}
