/*
 * Connects the player to a SAP GUI session and tracks which engines are using that connection.
 * StartConnectionToSap returns at once when the session is already valid; otherwise it repeats
 * ConnectToSystem while the user answers Retry and throws ConnectToSystemException on No. Each
 * caller's GUID is added to a set. TryEndSapConnection removes one GUID and disconnects only when
 * the set is empty, while ForceEndSapConnection disconnects regardless. Every dialog is raised by
 * a synchronous Messenger send, bracketed by SeamlessMgr.WaitingForUserInput and
 * UserInputReceived.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using Cyvovel.Player.Record;
using TelraVan;
using TelraVan.Interfaces;
using CyvovelPlayer.Wpf.Events;
using Cyvovel.Player.Runner.Seamless;


namespace Cyvovel.Player.SapGui
{
    public class SapGuiConnectionManager
    {
        #region Fields
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// GUIDs of the engines holding the connection. Because this is a set, a GUID added twice
        /// still needs only one release.
        /// </summary>
        private readonly HashSet<string> engineRequestedConnections = new HashSet<string>();
        /// <summary>
        /// True only until the first session selection dialog of this instance, so automatic
        /// selection is offered once.
        /// </summary>
        private bool toRunAutoselector = true;
        /// <summary>
        /// Built from the localized strings when the instance is created, and exposed through
        /// SapGuiErrorMsg for the cannot-connect dialog.
        /// </summary>
        private readonly string SAP_GUI_ERROR_MSG = CyvovelStrings.CyvovelCannotConnectToTheSAPClientPossible + "\n" +
                                                    CyvovelStrings.YouAreNotLoggedInToSAP + "\t\n" +
                                                    CyvovelStrings.ScriptingIsnTEnabledOnYourSAPClient + "\t\n" +
                                                    CyvovelStrings.ScriptingIsnTEnabledOnYourSAPServer;
        #endregion

        public SapGuiConnectionManager(ISapGuiComConnectorService sapGuiComConnectorService)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
        }


        /// <summary>
        /// Returns OK or throws. ConnectToSystem yields only OK, Retry or No; Retry repeats the
        /// attempt and No throws, so the GUID is recorded only once a connection exists.
        /// </summary>
        public DialogResult StartConnectionToSap(ISapListener sapListener, string engineGuide)
        {
            // An already valid session skips all dialogs and listener setup.
            if (sapGuiComConnectorService.SessionStatus == GuiSessionStatus.VALID)
            {
                engineRequestedConnections.Add(engineGuide);
                return DialogResult.OK;
            }

            logger.Info("Start StartConnectionToSap()");
            DialogResult userDecision = DialogResult.Retry;
            while (userDecision == DialogResult.Retry)
            {
                userDecision = ConnectToSystem(sapListener);
            }
            if (userDecision == DialogResult.No)
            {
                throw new ConnectToSystemException("Failed to connect to SAP system.", RecordingSystemType.SAP);
            }
            engineRequestedConnections.Add(engineGuide);
            return userDecision;
        }

        /// <summary>
        /// Connect Player to a SAP GUI session and initialize the SAP event listeners
        /// </summary>
        /// <param name="sapListener">message filter to listen on SAP events</param>
        public DialogResult ConnectToSystem(ISapListener sapListener)
        {
            // Starts at No, which below means no session has been chosen yet and leads to the
            // selection dialog.
            DialogResult dialogResult = DialogResult.No;

            // If There Is Any Error While Connecting To SAP Client, Ask The User How To Continue
            if (sapGuiComConnectorService.InitializeConnection() == null)// Exist SAP process
            {
                // Listeners are set up on every successful InitializeConnection, before any
                // session is chosen.
                sapListener.InitListeners();
                // Automatic single-session handling applies only in SAP player, recorder, ad hoc
                // test and unit test modes. Other modes go straight to the selection dialog.
                if ((LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode) || LaunchModeHelper.IsRecorder(PlayerAppContext.GetInstance().LaunchMode)) ||
                    (LaunchModeHelper.IsAdHocTestMode(PlayerAppContext.GetInstance().LaunchMode) || LaunchModeHelper.IsUnitTestMode(PlayerAppContext.GetInstance().LaunchMode)))
                {
                    List<string> sessions = sapGuiComConnectorService.GetCurrentSessions();
                    // In case single session and not low speed connection - connect to that session
                    if (sessions != null && sessions.Count == 1)
                    {
                        // Index 0 is the only session. If the user is logged in and the connection
                        // is not low speed, that session is chosen directly. If logged in but low
                        // speed, the result stays No and the selection dialog opens. If not logged
                        // in, the error dialog below returns at once.
                        bool lowSpeedConnection = sapGuiComConnectorService.IsSessionLowSpeedConnection(0);
                        bool isUserLoggedIn = sapGuiComConnectorService.IsSessionLoggedInConnection(0);
                        logger.Info("ConnectToSystem(). hasSingleSession=true, " +
                                    "lowSpeedConnection=" + lowSpeedConnection +
                                    " isUserLoggedIn=" + isUserLoggedIn);
                        if (!lowSpeedConnection && isUserLoggedIn)
                        {
                            sapGuiComConnectorService.ChooseSession(0);
                            dialogResult = DialogResult.OK;
                        }
                        if (!isUserLoggedIn)
                        {
                            SeamlessMgr.WaitingForUserInput();
                            OpenSapErrorMessageBoxEvent eventInfoError = new OpenSapErrorMessageBoxEvent(DialogResult.None,
                                                                                                          CyvovelStrings.UserNotLoggedIn,
                                                                                                          CyvovelStrings.NoUserIsLoggedInInTheChosenSAPSession,
                                                                                                          true, null, null, null);
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<OpenSapErrorMessageBoxEvent>(eventInfoError);
                            SeamlessMgr.UserInputReceived();
                            // Only Retry is passed on. Any other button becomes No, which makes
                            // StartConnectionToSap throw.
                            dialogResult =  eventInfoError.DialogResult == DialogResult.Retry ? eventInfoError.DialogResult : DialogResult.No;
                            logger.Info("ConnectToSystem() No User Is Loggedin In The Chosen SAP Session. User selected " + dialogResult.ToString());
                            return dialogResult;
                        }
                    }
                }
                if (dialogResult ==  DialogResult.No)
                {
                    SeamlessMgr.WaitingForUserInput();
                    OpenSapSessionSelectionDialogEvent eventInfo = new OpenSapSessionSelectionDialogEvent(DialogResult.None, false, toRunAutoselector);

                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<OpenSapSessionSelectionDialogEvent>(eventInfo);
                    bool success = eventInfo.DialogResult == DialogResult.OK;
                    
                    // Cleared after the first dialog whatever its result, so retries open the
                    // dialog without automatic selection.
                    toRunAutoselector = false;
                    SeamlessMgr.UserInputReceived();
                    // Only OK from the dialog counts; anything else becomes No.
                    dialogResult = success ? DialogResult.OK : DialogResult.No;
                    logger.Info("ConnectToSystem() ChooseSessionForm. User selected " + dialogResult.ToString());
                }
            }
            else
            {

                // A non-null result from InitializeConnection is handled as a connection failure.
                // Only a Retry answer to this dialog changes the result from No.
                SeamlessMgr.WaitingForUserInput();
                logger.Warn("Cannot Connect To SAP Client");
                OpenSapErrorMessageBoxEvent eventInfo = new OpenSapErrorMessageBoxEvent(DialogResult.None, 
                                                                                         CyvovelStrings.CannotConnectToSAPClient, 
                                                                                         SapGuiErrorMsg, 
                                                                                         true,
                                                                                         "https://support.example/troubleshooting/cannot-connect-to-the-sap-client.htm",
                                                                                         null, null);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<OpenSapErrorMessageBoxEvent>(eventInfo);
                SeamlessMgr.UserInputReceived();
                if (eventInfo.DialogResult == DialogResult.Retry)
                {
                    dialogResult = eventInfo.DialogResult;
                }
            }

            return dialogResult;
        }

        public string SapGuiErrorMsg {
            get 
            {
                return SAP_GUI_ERROR_MSG;
            
            }  
        }

        /// <summary>
        /// Release the engine's connection request and disconnect from SAP when no requests remain
        /// </summary>
        public bool TryEndSapConnection(string connectionGuid)
        {
            // An unknown GUID is ignored. If the set is empty afterwards, even because it was
            // already empty, the connection is closed and true tells the caller that no engine is
            // left.
            if (engineRequestedConnections.Contains(connectionGuid))
            {
                engineRequestedConnections.Remove(connectionGuid);
            }

            if (engineRequestedConnections.Count == 0)
            {
                sapGuiComConnectorService.Disconnect();
                return true;
            }
            return false;
        }

        public void ForceEndSapConnection()
        {
            // Drops every engine's registration, so the set starts empty for the next
            // StartConnectionToSap.
            engineRequestedConnections.Clear();
            sapGuiComConnectorService.Disconnect();
        }

        public string GetCurrentScreenTitle()
        {
            // Returns an empty string, after logging, when the service throws.
            string result = "";
            try
            {
                result = sapGuiComConnectorService.GetCurrentScreenTitle();
            }
            catch (Exception e)
            {
                logger.ErrorException("error while getting session screen title", e);
            }
            return result;
        }
    }
}
