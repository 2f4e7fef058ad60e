/*
 * Puts a SAP GUI scripting connector behind a service interface, covering connection setup,
 * session choice, liveness tracking, recorder settings and many single-call UI actions. The
 * expected order is: set the recorder properties, call InitializeConnection to build the connector
 * and validate it, call GetCurrentSessions to build a session chooser, then call ChooseSession or
 * CreateSessionByAnotherSession before driving screens. The class-wide state is the connector, the
 * chooser, the created-session flag, the logged-on user name and SessionStatus. Setup and query
 * methods catch exceptions and return a fallback value, while the many one-line forwarding methods
 * let connector exceptions reach the caller.
 */
using NLog;
using EvleVio.Localization;
using Cyvovel.Player.Properties;
using WeltaRa;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using TelraVan.Interfaces;
using SapGuiConnector;
using System;
using System.Collections.Generic;
using System.Text;

namespace Cyvovel.Player.SapGui
{
    public class SapGuiComConnectorService : ISapGuiComConnectorService
    {
        /// <summary>
        /// Created only by InitializeConnection and never set back to null. Until that call every
        /// method that uses it directly fails with a null reference, and the guarded methods turn
        /// that failure into their fallback value.
        /// </summary>
        private SapGuiCOMConnector comConnector = null;

        /// <summary>
        /// Replaced on each GetCurrentSessions call and set to null when that call fails. The
        /// per-index session methods do nothing while it is null.
        /// </summary>
        private SessionChooser sessionChooser = null;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// True only after CreateSessionByAnotherSession succeeds, and set back to false by
        /// ChooseSession. CloseCreatedSession reads it so that it closes only a session this
        /// service opened, not one the user chose.
        /// </summary>
        private bool usingCreatedSession = false;

        /// <summary>
        /// Filled from the connector when a session is chosen or created. IsCurrentUserField
        /// compares field values against it, so before that point no field value can match.
        /// </summary>
        private string sapLogonUsername = null;

        /// <summary>
        /// Set by InitializeConnection. It can be true only when the SAP GUI version passes the
        /// check, the dump_sap_screen setting is on, and the GUI recorder is off.
        /// </summary>
        public bool DumpSapScreen { get; set; }

        /// <summary>
        /// Defaults to true in the constructor. It must be set before InitializeConnection, because
        /// that call passes the value into the connector and may then turn it off.
        /// </summary>
        public bool EnableGuiRecorder { get; set; }

        public bool WriteXmlToLog { get; set; }

        /// <summary>
        /// Moves to VALID when a session is chosen or created, to KILLED when GetSessionStatus
        /// finds a VALID session no longer answering, and back to Disconnected on Disconnect.
        /// </summary>
        public GuiSessionStatus SessionStatus { get; set; }
        /// <summary>
        /// Passed to the connector constructor in InitializeConnection, so later changes do not
        /// reach a connector that already exists. It is null unless a caller sets it.
        /// </summary>
        public List<SapRecorderOption> SapRecorderOptions { get; set; }

        /// <summary>
        /// DumpSapScreen is left at false here. InitializeConnection sets it.
        /// </summary>
        public SapGuiComConnectorService()
        {
            EnableGuiRecorder = true; 
            WriteXmlToLog = false;
            SessionStatus = GuiSessionStatus.Disconnected;

        }

        /// <summary>
        /// Returns null on success and an error message for the user otherwise. Any exception
        /// during setup becomes one fixed message asking the user to log in.
        /// </summary>
        public string InitializeConnection()
        {           
            string validationMessage = null;
            try
            {
                logger.Info("validating at least one open session exist");
                // The connector gets EnableGuiRecorder as it stands before the version check
                // below. A bool is passed by value, so turning the flag off afterwards changes
                // only this service's own copy.
                comConnector = new SapGuiCOMConnector(EnableGuiRecorder, WriteXmlToLog, StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics, SapRecorderOptions);
                int version = comConnector.GetSapGUIVersion();
                int minorVersion = comConnector.GetSapGUIMinorVersion();
                int patchLevel = comConnector.GetSapGUIPatchLevel();

                // Dump screen to log is supported from SAP 6.40 patch 224 
                if ((version < 6405) || ((version == 6405) && minorVersion < 224))
                {
                    logger.Info("DUMP SCREEN and GUI RECORDER are disabled for SAP-GUI version " +
                        version.ToString() + "." + minorVersion.ToString());
                    EnableGuiRecorder = false;
                    DumpSapScreen = false;
                } else
                {
                    DumpSapScreen = Settings.Default.dump_sap_screen;
                }
                
                // When Recorder is Enabled dump screen to log disabled
                if(EnableGuiRecorder)
                {
                    logger.Info("DUMP SCREEN is disabled because the Gui Recorder is Enabled");
                    DumpSapScreen = false;
                }

                logger.Info("DUMP SAP screen set to " + DumpSapScreen.ToString());
                logger.Info("ENABLE GUI RECORDER screen set to " + EnableGuiRecorder.ToString());

                // The version numbers go into the shared statistics before validation, so they are
                // recorded even when no SAP connection or session is found.
                StatisticsMgr.getInstance().Stats.SapGuiVersion = version;
                StatisticsMgr.getInstance().Stats.SapGuiMinorVersion = minorVersion;
                StatisticsMgr.getInstance().Stats.SapGuiPatchLevel = patchLevel;

                // A null result means at least one connection and one session exist. Only then is
                // the connected banner logged.
                validationMessage = ValidateSapConnection();
                if (validationMessage == null)
                {
                    logger.Info("register sap event listener");
                    LogSapIsConnected();
                }
            }
            catch (Exception e)
            {
                logger.WarnException("error initializing sap-gui-connector: " + e.Message, e);
                validationMessage = "Cannot connect to sap, please login to sap";
            }
            return validationMessage;

        }

        private void LogSapIsConnected()
        {
            logger.Info("##############################################################################################");
            logger.Info("############################### player is now connected to sap ###############################");
            logger.Info("##############################################################################################");
        }

        /// <summary>
        /// Turns the exceptions from ValidateSapConnectionInternal into a return value. A
        /// SapInstructionPlayerException passes its own message to the user, and any other
        /// exception becomes the generic "Technical Error" text.
        /// </summary>
        public string ValidateSapConnection()
        {
            try
            {
                ValidateSapConnectionInternal();
                return null;
            }
            catch (SapInstructionPlayerException se)
            {
                logger.WarnException("error while validating sap connection", se);
                return se.Message;
            }
            catch (Exception e)
            {
                logger.ErrorException("error while validating sap connection", e);
                return "Technical Error";
            }
        }

        /// <summary>
        /// Runs three checks in order and stops at the first that fails: the connector exists, at
        /// least one connection exists, and at least one session exists. Each failure throws with
        /// its own user-facing message.
        /// </summary>
        private void ValidateSapConnectionInternal()
        {

            if (comConnector == null)
            {
                throw new SapInstructionPlayerException("Technical Error (cannot access Sap scripting engine)");
            }

            if (comConnector.GetConnectionsCount() < 1)
            {
                throw new SapInstructionPlayerException(CyvovelStrings.PleaseLoginToSAPCannotFindConnection);
            }

            if (comConnector.GetSessionsCount() < 1)
            {
                throw new SapInstructionPlayerException(CyvovelStrings.PleaseLoginToSAPCannotFindSession);
            }

        }

        /// <summary>
        /// Each resource has its own try block, so a failure while releasing the chooser does not
        /// stop the connector from being released. The fields keep their objects, and only
        /// SessionStatus is reset.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                logger.Info("disconnect from sap-gui");

                if (sessionChooser != null)
                {
                    try
                    {
                        sessionChooser.Disconnect();
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException("erroe while disconnect session chooser", e);
                    }
                }

                if (comConnector != null)
                {
                    try
                    {
                        comConnector.Disconnect();
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException("erroe while disconnect sap gui com connector", e);
                    }
                }

                SessionStatus = GuiSessionStatus.Disconnected;

            }
            catch (Exception e)
            {
                logger.ErrorException("error while check if has session", e);
            }
        }

        /// <summary>
        /// Creates a new chooser on every call and replaces the previous one. On any failure,
        /// including a connector that was never initialized, it sets the chooser to null and
        /// returns null rather than an empty list.
        /// </summary>
        public List<string> GetCurrentSessions()
        {

            List<string> sessions = null;
            try
            {
                sessionChooser = comConnector.CreateSessionChooser();
                sessions = sessionChooser.GetCurrentSesssions();
            }
            catch (Exception e)
            {
                logger.ErrorException("error while getting current sessions", e);
                sessionChooser = null;
            }

            return sessions;
        }

        /// <summary>
        /// Passes the index through to the chooser without any range check. Errors and a missing
        /// chooser are silent apart from the log.
        /// </summary>
        public void IdentifySession(int index)
        {
            try
            {
                if (sessionChooser != null)
                {
                    sessionChooser.IdnetifySession(index);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while identifying session number " + index, e);
            }
        }

        /// <summary>
        /// Returns true only if a chooser exists and the switch itself did not throw. The result is
        /// set to true right after the switch, so a later failure while reading the user or
        /// statistics still returns true, but SessionStatus is then not set to VALID.
        /// </summary>
        public bool ChooseSession(int index)
        {
            bool chooseSessionResult = false;
            try
            {
                if (sessionChooser != null)
                {
                    sessionChooser.ChooseSession(index);
                    chooseSessionResult = true;
                    // A session the user already had open is in use, so CloseCreatedSession must
                    // leave it alone.
                    usingCreatedSession = false;
                    sapLogonUsername = comConnector.GetUser();
                    logger.Info("SAP username is = " + sapLogonUsername);
                    // Only this path records the system name and response time in the statistics.
                    // CreateSessionByAnotherSession does not.
                    StatisticsMgr.getInstance().Stats.SapSystemName = comConnector.GetSystemName();
                    StatisticsMgr.getInstance().Stats.SapResponseTimeMs = comConnector.GetSessionResponseTime();

                    SessionStatus = GuiSessionStatus.VALID;
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while choosing session number " + index, e);
            }
            return chooseSessionResult;
        }

        /// <summary>
        /// Initializing the session flags to be recorded.
        /// </summary>
        public void InitSessionRecordingFlags()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Before initializing session recording flags.");
            }

            try
            {
                // The done marker is reached only when the connector call succeeds. A failure
                // leaves the statistics with a start marker and no matching end.
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateInitSessionRecordingFlagsStarted();
                comConnector.InitSessionRecordingFlags();
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateInitSessionRecordingFlagsDone();
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while initializing session recording flags", ex);
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("After initializing session recording flags.");
            }
        }

        /// <summary>
        /// Restoring to the original session flags  - after recording.
        /// </summary>
        public void ClearSessionRecordingFlags()
        {
            try
            {
                comConnector.ClearSessionRecordingFlags();
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while restoring session recording flags", ex);
            }
        }

        /// <summary>
        /// Returns false when there is no chooser or when the check throws. A caller cannot tell
        /// those cases apart from a real false answer.
        /// </summary>
        public bool IsSessionLowSpeedConnection(int index)
        {
            bool lowSpeedConnection = false;
            try
            {
                if (sessionChooser != null)
                {
                    lowSpeedConnection = sessionChooser.IsLowSpeedConnection(index);
                    logger.Info("Session " + index + " LowSpeedConnection.");
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while check if session with low speed connection. index = " + index, e);
            }

            return lowSpeedConnection;
        }

        /// <summary>
        /// Uses the same fallback as IsSessionLowSpeedConnection: false when there is no chooser or
        /// when the chooser call fails.
        /// </summary>
        public bool IsSessionLoggedInConnection(int index)
        {
            bool loggedInConnection = false;
            try
            {
                if (sessionChooser != null)
                {
                    loggedInConnection = sessionChooser.IsLoggedInConnection(index);
                    logger.Info("Session " + index + " LoggedInConnection.");
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while check if session is with logged in user. index = " + index, e);
            }

            return loggedInConnection;
        }

        /// <summary>
        /// Same flow as ChooseSession, except that the new session is marked as created by this
        /// service. That mark makes CloseCreatedSession close it later.
        /// </summary>
        public bool CreateSessionByAnotherSession(int index)
        {
            bool chooseSessionResult = false;
            try
            {
                if (sessionChooser != null)
                {
                    sessionChooser.CreateSessionByAnotherSession(index);
                    chooseSessionResult = true;
                    usingCreatedSession = true;
                    sapLogonUsername = comConnector.GetUser();
                    logger.Info("SAP username is = " + sapLogonUsername);

                    SessionStatus = GuiSessionStatus.VALID;
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while creating new session by another session. existing session number " + index, e);
            }
            return chooseSessionResult;
        }

        /// <summary>
        /// Returns true both when the created session was closed and when there was nothing to
        /// close. It returns false only if closing throws, and the created-session flag is not
        /// cleared here.
        /// </summary>
        public bool CloseCreatedSession()
        {
            bool closeSessionResult = false;
            try
            {
                if (usingCreatedSession)
                {
                    comConnector.CloseSession();
                }
                closeSessionResult = true;
            }
            catch (Exception e)
            {
                logger.ErrorException("error closing current session", e);
            }

            return closeSessionResult;
        }

        /// <summary>
        /// Returns false when the connector throws, including when it has not been initialized.
        /// </summary>
        public bool HasSession()
        {
            bool hasSession = false;

            try
            {
                hasSession = comConnector.HasSession();

            }
            catch (Exception e)
            {
                logger.ErrorException("error while check if has session", e);
            }

            return hasSession;
        }

        /// <summary>
        /// Only a VALID status triggers a liveness probe. Once the status becomes KILLED it stays
        /// KILLED until a session is chosen or created again, or Disconnect resets it.
        /// </summary>
        public GuiSessionStatus GetSessionStatus()
        {
            if (SessionStatus == GuiSessionStatus.VALID)
            {
                if (!IsSapGuiSessionAlive())
                {
                    SessionStatus = GuiSessionStatus.KILLED;
                }
            }

            return SessionStatus;
        }

        /// <summary>
        /// Reading the current transaction serves as the probe. Any exception, whatever its cause,
        /// is taken to mean the SAP session was killed.
        /// </summary>
        private bool IsSapGuiSessionAlive()
        {
            bool isAlive = false;

            try
            {
                logger.Info("checking if SAP-session is alive");
                string currentTransaction = comConnector.GetTransaction();
                isAlive = true;
                logger.Info("SAP-session is alive. current transaction is " + currentTransaction);

            }
            catch (Exception e)
            {
                logger.WarnException("check if SAP-session alive failed. assuming that SAP-Session was killed", e);
            }

            return isAlive;
        }

        /// <summary>
        /// Returns an empty string if the connector call fails.
        /// </summary>
        public string GetSessionSystemName()
        {
            string systemName = "";

            try
            {
                systemName = comConnector.GetSystemName();

            }
            catch (Exception e)
            {
                logger.ErrorException("error while getting session system name", e);
            }

            return systemName;
        }

        /// <summary>
        /// Returns -1 if the connector call fails, so callers can tell a failure apart from a
        /// measured time.
        /// </summary>
        public long GetSessionResponseTimeMs()
        {
            long responseTime = -1;

            try
            {
                responseTime = comConnector.GetSessionResponseTime();

            }
            catch (Exception e)
            {
                logger.ErrorException("error while getting session response time", e);
            }

            return responseTime;
        }

        /// <summary>
        /// Builds text such as "System ABC (2) 100" from system name, session number and client. A
        /// failure partway keeps what was already appended, so a failing session-number read
        /// returns just "System ABC".
        /// </summary>
        public string GetSessionDescription()
        {

            StringBuilder sessionDescription = new StringBuilder();

            try
            {
                // getting system name
                string systemName = comConnector.GetSystemName();
                sessionDescription.Append("System ").Append(systemName);

                // getting session number
                int sessionNumber = comConnector.GetSessionNumber();
                sessionDescription.Append(" (").Append(sessionNumber).Append(")");

                // getting client
                string client = comConnector.GetClient();
                sessionDescription.Append(" ").Append(client);

            }
            catch (Exception e)
            {
                logger.ErrorException("error while getting session description", e);
            }

            return sessionDescription.ToString();
        }

        /// <summary>
        /// From here on, most methods forward a single call to the connector with no try/catch and
        /// no null check. Connector exceptions reach the caller unchanged.
        /// </summary>
        public void ActivateSap()
        {
            comConnector.ActivateSap();
        }

        public bool IsSapMinimized()
        {
            return comConnector.IsSapMinimized();
        }

        public bool ExpandOrCollapseTreeNode(string inputTreeId, TreeNodeParams nodeParams, bool toExpand)
        {
            return comConnector.ExpandOrCollapseTreeNode(inputTreeId, nodeParams, toExpand);
        }

        public bool SetTreeTopNode(string inputTreeId, TreeNodeParams topNodeParams)
        {
            return comConnector.SetTreeTopNode(inputTreeId, topNodeParams);

        }

        public bool UnSelectTreeNodes(string inputTreeId, List<TreeNodeParams> unselectedNodesParams)
        {
            return comConnector.UnSelectTreeNodes(inputTreeId, unselectedNodesParams);
        }

        public bool SelectTreeNodes(string inputTreeId, List<TreeNodeParams> selectedNodesParams)
        {
            return comConnector.SelectTreeNodes(inputTreeId, selectedNodesParams);
        }

        public bool SetTreeSelectedNodeItem(string inputTreeId, TreeNodeParams nodeParams, string inputTreeSelectedItemKey)
        {

            return comConnector.SetTreeSelectedNodeItem(inputTreeId, nodeParams, inputTreeSelectedItemKey);
        }

        public bool SelectColumnInTree(string inputTreeId, string column, bool toSelect)
        {

            return comConnector.SelectColumnInTree(inputTreeId, column, toSelect);
        }

        public bool SendCommand(string zpRecordCommand)
        {
            return comConnector.SendCommand(zpRecordCommand);
        }

        public string GetMessageType()
        {
            return comConnector.GetMessageType();
        }

        public string GetMessageText()
        {
            return comConnector.GetMessageText();
        }

        /// <summary>
        /// Always calls the connector's recorder, even when EnableGuiRecorder is false. The second
        /// argument is fixed, and the shared recorder statistics object is passed along.
        /// </summary>
        public void InitRecorderFile(string recorderFilePath, string screenshotGroupId, string playerUid)
        {
            comConnector.GetRecorder().InitRecorderFile(recorderFilePath, "1", 
                screenshotGroupId, playerUid, StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics);
        }

        /// <summary>
        /// Closes the file only when the recorder is enabled and a path was given. The path is used
        /// only as that guard and is not passed on; close errors are logged, not thrown.
        /// </summary>
        public void CloseRecorderFile(string recorderFilePath)
        {
            try
            {
                if (EnableGuiRecorder && recorderFilePath != null)
                {
                    comConnector.GetRecorder().CloseRecorderFile();
                    logger.Info("gui-recorder file was closed");
                }

            }
            catch (Exception e)
            {
                logger.ErrorException("error in close recording file", e);
            }
        }

        public string GetProgramName()
        {
            return comConnector.GetProgramName();
        }

        public int GetScreenNumber()
        {
            return comConnector.GetScreenNumber();
        }

        public string GetTransaction()
        {
            return comConnector.GetTransaction();
        }

        public bool SendFkey(int enterFkey)
        {
            return comConnector.SendFkey(enterFkey);
        }

        public bool IsInModalWindow()
        {
            return comConnector.IsInModalWindow();
        }

        /// <summary>
        /// Same partial-result behaviour as GetSessionDescription, in the form "System ABC client
        /// 100". The session number is left out.
        /// </summary>
        public string GetEnvironmentDetails()
        {

            StringBuilder environmentDetails = new StringBuilder();

            try
            {
                string systemName = comConnector.GetSystemName();
                environmentDetails.Append("System ").Append(systemName);

                // getting client
                string client = comConnector.GetClient();
                environmentDetails.Append(" client ").Append(client);

            }
            catch (Exception e)
            {
                logger.ErrorException("error while getting environment details", e);
            }

            return environmentDetails.ToString();
        }

        public string GetCurrentScreenTitle()
        {
            return comConnector.GetCurrentScreenTitle();
        }

        public string GetMessageId()
        {
            return comConnector.GetMessageId();
        }

        public string GetMessageNumber()
        {
            return comConnector.GetMessageNumber();
        }

        public string GetMessageParam(int i)
        {
            return comConnector.GetMessageParam(i);
        }

        public string GetFieldValue(FieldParams fieldParams)
        {
            return comConnector.GetFieldValue(fieldParams);
        }

        /// <summary>
        /// True only when the status bar text is non-null and equals the message-window text,
        /// ignoring case under the current culture. Outside a message window the window text is
        /// null, so the result is false there.
        /// </summary>
        public bool IsStatusBarMsgDisplayedAsMsgWindow()
        {
            bool isStatusBarMsgDisplayedAsMsgWindow = false;

            try
            {
                string statusBarMsgText = comConnector.GetMessageText();
                string messageWindowText = GetMessageWindowText();
                if (statusBarMsgText != null && String.Equals(messageWindowText, 
                    statusBarMsgText, StringComparison.CurrentCultureIgnoreCase))
                {
                    isStatusBarMsgDisplayedAsMsgWindow = true;
                }
            }
            catch (Exception ex)
            {
                logger.WarnException("error while checking if status bar message is displayed as message window", ex);
            }

            return isStatusBarMsgDisplayedAsMsgWindow;
        }

        /// <summary>
        /// Reads the text field only while IsSapMessageWindowDisplayed is true. It returns null
        /// otherwise or on error.
        /// </summary>
        private string GetMessageWindowText()
        {
            string messageText = null;
            try
            {
                if (IsSapMessageWindowDisplayed())
                {
                    List<int> path = new List<int> { 31, 32 };
                    // The field name, path and remaining constructor arguments are fixed values
                    // that locate the text field inside that message window.
                    FieldParams messageWindowTextFieldParams = new FieldParams("MESSTXT1", path, null, null, 0, null);
                    messageText = comConnector.GetFieldValue(messageWindowTextFieldParams);
                }
            }
            catch (Exception e)
            {
                logger.WarnException("error while reading message text from message window", e);
            }

            return messageText;
        }

        /// <summary>
        /// The program name must match exactly, case-sensitively, and the screen number must equal
        /// SapConsts.MESSAGE_SCREEN_NUMBER. If either read fails, the result is false.
        /// </summary>
        public bool IsSapMessageWindowDisplayed()
        {
            bool isMsgWindow = false;
            try
            {
                string prog = comConnector.GetProgramName();
                int screenNumber = comConnector.GetScreenNumber();

                if (String.Equals("SAPMSDYP", prog) && screenNumber == SapConsts.MESSAGE_SCREEN_NUMBER)
                {
                    isMsgWindow = true;
                }

            }
            catch (Exception e)
            {
                logger.WarnException("error while checking if SAP message window is displayed", e);
            }

            return isMsgWindow;
        }

        public void SetVerticalScrollPosition(int verticalScrollPosition)
        {
            comConnector.SetVerticalScrollPosition(verticalScrollPosition);
        }

        public void SetHorizontalScrollPosition(int horizontalScrollPosition)
        {
            comConnector.SetHorizontalScrollPosition(horizontalScrollPosition);
        }

        public bool IsCheckBox(String id)
        {
            return comConnector.IsCheckBox(id);
        }

        public void FillField(string id, string value)
        {
            comConnector.FillField(id, value);
        }

        public bool FillField(FieldParams fieldParams, string value, bool isOutLinePlayer)
        {
            return comConnector.FillField(fieldParams, value, isOutLinePlayer);
        }

        public string GetLabelValue(string fieldId)
        {
            return comConnector.GetLabelValue(fieldId);
        }

        public bool FillGridViewCell(TableCellParams cellParams, string value, bool isOutLinePlayer)
        {
            return comConnector.FillGridViewCell(cellParams, value, isOutLinePlayer);
        }

        public bool FillTextEdit(string textEditId, string value, bool isOutLinePlayer)
        {
            return comConnector.FillTextEdit(textEditId, value, isOutLinePlayer);
        }

        public void HandleToggleButtons(List<ToggleButton> recordedToggleButtons)
        {
            comConnector.HandleToggleButtons(recordedToggleButtons);
        }

        public bool ActivateTab(string activeTab)
        {
            return comConnector.ActivateTab(activeTab);
        }

        public bool SelectRowsInTable(TableParams tableParams, SortedDictionary<long, TableRowParams> selectedRowsData, Dictionary<int, bool> selection)
        {
            return comConnector.SelectRowsInTable(tableParams, selectedRowsData, selection);
        }

        public bool UnSelectGridViewAllRows(String gridViewId)
        {
            return comConnector.UnSelectGridViewAllRows(gridViewId);
        }

        public bool SelectGridViewAllRows(String gridViewId, List<String> gridViewSelectedColumns)
        {
            return comConnector.SelectGridViewAllRows(gridViewId, gridViewSelectedColumns);
        }

        public bool SelectColumnInGrid(String gridViewId, List<String> gridViewSelectedColumns)
        {
            return comConnector.SelectColumnInGrid(gridViewId, gridViewSelectedColumns);
        }

        public bool UnselectColumnInGrid(String gridViewId, List<String> gridViewSelectedColumns)
        {
            return comConnector.UnselectColumnInGrid(gridViewId, gridViewSelectedColumns);
        }

        public bool FindGridViewSelection(String gridViewId, List<TableRowParams> allSelectedRowsParams, List<String> gridViewSelectedColumns, string rowsSelectionCorrelatedColumn)
        {
            return comConnector.FindGridViewSelection(gridViewId, allSelectedRowsParams, gridViewSelectedColumns, rowsSelectionCorrelatedColumn);
        }

        public void SetGridViewSelection(String gridViewId, String gridViewSelectedRowsIndex, List<String> gridViewSelectedColumns)
        {
            comConnector.SetGridViewSelection(gridViewId, gridViewSelectedRowsIndex, gridViewSelectedColumns);
        }

        /// <summary>
        /// The connector updates a visibility flag passed by reference. This wrapper starts it at
        /// true and then discards the updated value, returning only the string result.
        /// </summary>
        public String FindGridViewRows(String gridViewId, List<TableRowParams> tableRowParams, string focusCellName)
        {
            bool oneOfRowsIsVisible = true;
            return comConnector.findGridViewRows(gridViewId, tableRowParams, focusCellName, ref oneOfRowsIsVisible);
        }

        public bool FindGridViewFocusRow(string gridViewId, List<TableRowParams> tableRowParams, string focusCellName, string rowsSelectionCorrelatedColumn)
        {
            return comConnector.FindGridViewFocusRow(gridViewId, tableRowParams, focusCellName, rowsSelectionCorrelatedColumn);
        }
        public bool RunCommandByTechnicalName(string technicalName, string technicalComponentType)
        {
            return comConnector.RunCommandByTechnicalName(technicalName, technicalComponentType);
        }

        public bool ClickMenuItem(string menuItemId, List<int> menuOperationItemPositions, List<string> menuOperationItemDescriptions)
        {
            return comConnector.ClickMenuItem(menuItemId, menuOperationItemPositions, menuOperationItemDescriptions);
        }

        public bool PressButtonOnCell(FieldParams fieldParams, string okCode)
        {
            return comConnector.PressButtonOnCell(fieldParams, okCode);
        }

        public bool RunGridViewOperation(List<CommandParams> commandsParams, string gridOperationComponentId, long gridOperationRowIndex, string gridOperationColName, bool rowFocused)
        {
            return comConnector.RunGridViewOperation(commandsParams, gridOperationComponentId, gridOperationRowIndex, gridOperationColName, rowFocused);

        }
        public bool RunTreeOperation(List<CommandParams> commandsParams, string treeOperationComponentId, TreeNodeParams nodeParams, TreeNodeParams topNodeParams)
        {
            return comConnector.RunTreeOperation(commandsParams, treeOperationComponentId, nodeParams, topNodeParams);
        }

        public bool RunToolbarOperation(List<CommandParams> commandsParams, string toolbarOperationComponentId, string toolbarOperationMenuItemPath)
        {
            return comConnector.RunToolbarOperation(commandsParams, toolbarOperationComponentId, toolbarOperationMenuItemPath);
        }

        public bool RunGuiOperation(List<CommandParams> commandsParams, string guiOperationComponentId)
        {
            return comConnector.RunGuiOperation(commandsParams, guiOperationComponentId);
        }

        public bool IsChangeable(FieldParams fieldParams)
        {
            return comConnector.isChangeable(fieldParams);
        }

        public void SetFocusToField(FieldParams fieldParams)
        {
            comConnector.SetFocusToField(fieldParams);
        }

        /// <summary>
        /// Null or empty values never match. Comparison ignores case under the current culture, and
        /// before any session has been chosen or created the stored user name is null, so the
        /// result is false.
        /// </summary>
        public bool IsCurrentUserField(string currentValue)
        {
            bool isCurrentUserId = !String.IsNullOrEmpty(currentValue) && String.Equals(currentValue, sapLogonUsername, StringComparison.CurrentCultureIgnoreCase);

            if (isCurrentUserId)
            {
                logger.Debug("field value was identified as currently SAP logged-in user: " + sapLogonUsername);
            }

            return isCurrentUserId;
        }

        public string GetGridViewCellValue(TableCellParams cellParams)
        {
            return comConnector.GetGridViewCellValue(cellParams);
        }

        public string GetTextEditValue(string textEditId)
        {
            return comConnector.GetTextEditValue(textEditId);
        }

        public ControlCoordinates GetFieldCoordinates(FieldParams fieldParams)
        {
            return comConnector.GetFieldCoordinates(fieldParams);
        }

        public ControlCoordinates GetGridViewCellCoordinates(TableCellParams cellParams)
        {
            return comConnector.GetGridViewCellCoordinates(cellParams);
        }

        public ControlCoordinates GetControlCoordinates(string textEditId)
        {

            return comConnector.GetControlCoordinates(textEditId);
        }

        public int GetVerticalScrollPosition()
        {
            return comConnector.GetVerticalScrollPosition();
        }

        public void SetFocusToGridViewCell(TableCellParams cellParams)
        {
            comConnector.SetFocusToGridViewCell(cellParams);
        }

        public void SetFocusToControl(string compId)
        {
            comConnector.SetFocusToControl(compId);
        }

        public void DumpScreenToLog()
        {
            comConnector.DumpScreenToLog();
        }

        public int GetCurrentRequestId()
        {
            return comConnector.GetRecorder().GetCurrentRequestId();
        }

        /// <summary>
        /// Returns the same value as GetActiveWindowHandle.
        /// </summary>
        public int GetCurrentSessionWindowHandle()
        {
            return comConnector.GetActiveWindowHandle();
        }

        public int GetSapGUIVersion()
        {
            return comConnector.GetSapGUIVersion();
        }

        public void ActiveWindowHardCopy(string bmpFilename)
        {
            comConnector.ActiveWindowHardCopy(bmpFilename);
        }

        /// <summary>
        /// The connector result is cast to a byte array. Any other runtime type throws
        /// InvalidCastException to the caller.
        /// </summary>
        public byte[] ActiveWindowHardCopyToMemory()
        {
            return (byte[])comConnector.ActiveWindowHardCopyToMemory();
        }

        public ControlCoordinates GetActiveWindowCoordinates()
        {
            return comConnector.GetActiveWindowCoordinates();
        }

        public int GetActiveWindowHandle()
        {
            return comConnector.GetActiveWindowHandle();
        }

        public ApplicationListener GetApplicationListener()
        {
            return comConnector.GetApplicationListener();
        }

        public SessionListener GetSessionListener()
        {
            return comConnector.GetSessionListener();
        }
    }
}
