/*
 * Drives a running SAP GUI session through its COM scripting interface. The constructor attaches
 * to the SAPGUI object, either directly or through the SapROTWr wrapper as a fallback, and obtains
 * the scripting engine. After that, InitSession must store a session before the session-bound
 * methods can work. Most public methods turn a recorded component identity into a live control in
 * the session's active window, then read, set or invoke it: recorded ids go through
 * FindComponentByOriginalId, and named fields go through FindField and FindComponents, which try
 * the per-screen currentScreenMap before a name-and-type search. Grid views, trees and table
 * controls get search helpers that still find rows or nodes that moved since recording, by
 * scanning bounded ranges in both directions and comparing cell or node texts. Status-bar readers,
 * menu navigation, command sending and session-flag setters complete the playback surface, and
 * Disconnect detaches the listeners before releasing the COM references.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using NLog;
using SAPFEWSELib;
using System;

namespace SapGuiConnector
{
    public partial class SapGuiCOMConnector
    {
        /// <summary>
        /// Scripting engine obtained by the constructor and released and nulled by Disconnect; the
        /// version getters and the connection counters dereference it without a check, so they
        /// throw NullReferenceException after Disconnect.
        /// </summary>
        internal GuiApplication app;
        /// <summary>
        /// Session chosen through InitSession; it stays null until then, and many methods below
        /// either check for that or throw when it is missing.
        /// </summary>
        GuiSession session;
        /// <summary>
        /// Created only after the scripting engine was obtained; Disconnect removes its event
        /// handlers and drops it.
        /// </summary>
        ApplicationListener applicationListener;
        /// <summary>
        /// Receives the session from InitSession and is detached by Disconnect through
        /// SetSession(null); after Disconnect it is null, so InitSession would throw.
        /// </summary>
        SessionListener sessionListener;
        /// <summary>
        /// Only created when the constructor is asked to record; when it is null,
        /// InitSessionRecordingFlags and ClearSessionRecordingFlags skip the recorder step.
        /// </summary>
        SapGuiRecorder recorder;
        bool isWriteXmlToLog;

        // replaced with ScreenMap data, for controls with deactivated screen-reader.
        internal ScreenMap currentScreenMap;
        /// <summary>
        /// May be null; every use in the constructor is guarded by a null check.
        /// </summary>
        RecorderPerformanceStatistics recorderStatistics;

        /// <summary>
        /// TestToolMode saved by InitSessionRecordingFlags and written back by
        /// ClearSessionRecordingFlags; if the save never ran with a session, the restore writes the
        /// int default 0.
        /// </summary>
        private int originalTestToolMode;

        /// <summary>
        /// Number of rows FindSelectedRowInGridView scans forward, and then backward, from its
        /// starting row.
        /// </summary>
        private const int GRID_VIEW_SEARCH_LIMIT = 100;
        /// <summary>
        /// Upper bound on steps per direction in FindTreeNodeInSiblings and on rounds in
        /// FindTreeNodeCorrelated.
        /// </summary>
        private const int TREE_SEARCH_LIMIT = 100;
        /// <summary>
        /// Length above which validateCommandLength logs an error; the command is still sent.
        /// </summary>
        private const int COMMAND_MAX_LENGTH = 500;
        /// <summary>
        /// Length above which a single parameter value inside a command is logged as too long.
        /// </summary>
        private const int PARAM_MAX_LENGTH = 128;
        private const string EMPTY_STRING = "";

        /// <summary>
        /// Type number that ActivateTab passes as the only type when it searches a tab by name; the
        /// searches compare it with component type numbers.
        /// </summary>
        private const int GUI_TAB = 91;
        /// <summary>
        /// Compared with GuiTree.GetSelectionMode to tell single-node selection from the
        /// multi-selection modes.
        /// </summary>
        private const int SINGLE_NODE_SELECTION = 0;
        /// <summary>
        /// LIST_TREE and COLUMN_TREE are compared with GetTreeType in GetTreeNodeFirstItemText to
        /// choose where a node's text is read from.
        /// </summary>
        private const int LIST_TREE = 1;
        private const int COLUMN_TREE = 2;

        //logger
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Read only by isEnableTabImprovements; it may be null, which that method treats as no
        /// options.
        /// </summary>
        public List<SapRecorderOption> SapRecorderOptions;

        /// <summary>
        /// Convenience chain: no statistics, an empty option list and no injected engine, so the
        /// Running Object Table lookup always runs.
        /// </summary>
        public SapGuiCOMConnector(bool enableRecorder, bool isWriteXmlToLogVal) : this(enableRecorder, isWriteXmlToLogVal, null, new List<SapRecorderOption>() ) {}
        /// <summary>
        /// Attaches to the running SAP GUI through the Running Object Table and obtains its
        /// scripting engine. Throws if neither lookup yields the SAPGUI object, or if the engine is
        /// null. The listeners are only created once the engine exists. A host that already holds
        /// the scripting engine passes it as app, and the Running Object Table is not asked.
        /// </summary>
        public SapGuiCOMConnector(bool enableRecorder, bool isWriteXmlToLogVal, RecorderPerformanceStatistics recorderStatistics, List<SapRecorderOption> sapRecorderOptions, GuiApplication app = null)
        {
            // Overrides currentScreenMap per screen. inits by script/control_id
            currentScreenMap =null;
            isWriteXmlToLog = isWriteXmlToLogVal;
            this.recorderStatistics = recorderStatistics;
            SapRecorderOptions = sapRecorderOptions;

            // guiObj only tells the lookup stages whether the SAPGUI object was obtained; once
            // set, it is the object GetScriptingEngine is called on.
            object guiObj = null;
            try
            {
                logger.Debug("Obtain SAPGUI object from system ...");
                // Timing end calls appear both before the failure throw and after the engine
                // fetch, so a started measurement is closed on both of those paths.
                if (recorderStatistics != null)
                {
                    recorderStatistics.updateObtainSapGuiStart();
                }
                else
                {
                    logger.Debug("Not updating obtain Sap Gui time because recorder is null.");
                }
                // With an injected engine, GetObject is not called and guiObj holds the engine
                // itself; the assignment to this.app below keeps that engine and does not ask it
                // for GetScriptingEngine.
                guiObj = RuntimeHelpers.GetObjectValue(app ?? Interaction.GetObject("SAPGUI"));
            }
            catch (Exception exception)
            {
                // The VB runtime error calls wrap the logging; the exception is swallowed so that
                // a null guiObj leads into the wrapper fallback below.
                ProjectData.SetProjectError(exception);
                logger.ErrorException("error in GetObject(SAPGUI)", exception);
                ProjectData.ClearProjectError();
            }

            // The fallback only runs when the first lookup returned null or threw.
            if (guiObj == null)
            {
                try
                {
                    logger.Debug("Obtain SAPGUI object from SapROTWr.SapROTWrapper ...");
                    // Creates the wrapper COM object by its ProgID and calls GetROTEntry("SAPGUI")
                    // on it late-bound. The result can still be null; that is only logged here and
                    // is turned into an exception by the check below.
                    guiObj = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(
                                                Interaction.CreateObject("SapROTWr.SapROTWrapper", "")), null,
                                                "GetROTEntry", new object[] {"SAPGUI"}, null, null, null));
                    if (guiObj == null)
                    {
                        logger.Debug("Cannot Obtain SAPGUI object from SapROTWr.SapROTWrapper");
                    }
                    else
                    {
                        logger.Info("***** Fallback succeeded: SAPGUI object was obtained from SapROTWr.SapROTWrapper *****");
                    }
                }
                catch (Exception exception)
                {
                    ProjectData.SetProjectError(exception);
                    logger.ErrorException("error in GetObject SAPGUI from SapROTWr.SapROTWrapper", exception);
                    ProjectData.ClearProjectError();
                }
            }
            // Neither lookup produced the SAPGUI object, so construction fails after closing the
            // timing measurement.
            if (guiObj == null)
            {
                if (recorderStatistics != null)
                {
                    recorderStatistics.updateObtainSapGuiEnd();
                }
                throw new Exception("SapGuiComConnector: Cannot obtain SAP-GUI object from Running Objects Table");
            }
            else
            {
                logger.Debug("Obtain SAPGUI Scripting-Engine ...");
                // GetScriptingEngine is invoked late-bound on the SAPGUI object and cast to
                // GuiApplication; an injected engine bypasses this call entirely.
                this.app = app ?? (GuiApplication)
                    NewLateBinding.LateGet(guiObj, null, "GetScriptingEngine", new object[0], null, null, null);
                if (recorderStatistics != null)
                {
                    recorderStatistics.updateObtainSapGuiEnd();
                }
                if (this.app != null)
                {
                    logger.Info("SAP-GUI Scripting-Engine was obtained successfully. SAP-Gui version=" +
                                this.app.MajorVersion +
                                " patchLevel=" + this.app.Patchlevel +
                                " (minor)scriptingVersion=" + this.app.MinorVersion
                        );

                    // The recorder has to exist before the session listener is built, because the
                    // listener receives the recorder reference here, or null when recording is
                    // off.
                    if (enableRecorder)
                    {
                        this.recorder = new SapGuiRecorder(this);
                    }
                    this.applicationListener = new ApplicationListener(this);
                    this.sessionListener = new SessionListener(this, this.recorder);
                    // Hands the same statistics object, possibly null, on to the session listener.
                    this.sessionListener.SetRecorderPerformanceStatistics(ref recorderStatistics);
                    logger.Info("SapGuiComConnector was initialized. SAP-Gui version=" + this.app.MajorVersion +
                                " patchLevel=" + this.app.Patchlevel +
                                " (minor)scriptingVersion=" + this.app.MinorVersion
                        );
                }
                else
                {
                    logger.Fatal("Cannot obtain SAP-GUI Scripting-Engine");
                    // A SAPGUI object without an engine is fatal, and the listeners are never
                    // created in that case.
                    throw new Exception("SapGuiComConnector: Cannot obtain SAP-GUI Scripting-Engine");
                }
            }
          
        }

       
        /// <summary>
        /// Detaches before releasing: the session listener gets SetSession(null) and the
        /// application listener removes its handlers before the session and application COM
        /// references are passed to MemoryUtil.ReleaseComponent. Only then are the fields nulled
        /// and a collection run. Afterwards app, session and both listeners are null, so
        /// InitSession, the version getters and the connection counters throw
        /// NullReferenceException on this instance.
        /// </summary>
        public void Disconnect()
        {
            logger.Info("start Disconnect SAP-GUI com connector...");

            logger.Info("remove event listeners from sap gui session");
            if (this.sessionListener != null)
            {
                this.sessionListener.SetSession(null);
                this.sessionListener = null;
            }

            logger.Info("remove event listeners from sap gui application");
            if (this.applicationListener != null)
            {
                this.applicationListener.RemoveEventListeners();
                this.applicationListener = null;
            }
            
            MemoryUtil memUtil = new MemoryUtil();
            // ReleaseComponent takes a ref object, so each field is copied into a local of type
            // object first, and the field itself is nulled on the following line.
            object releasedSession = this.session;
            memUtil.ReleaseComponent(ref releasedSession);
            this.session = null;

            object releasedApp = this.app;
            memUtil.ReleaseComponent(ref releasedApp);
            this.app = null;
            
            this.recorder = null;

            logger.Info("run GC");
            memUtil.RunGC();
        
            logger.Info("finished Disconnect SAP-GUI com connector...");
        }

        /**
         * this method will return a SessionChooser instance -
         */
        public SessionChooser CreateSessionChooser()
        {
            // The chooser receives this connector instance, which it is constructed with.
            return new SessionChooser(this);
        }

          

        /// <summary>
        /// Stores the chosen session and passes it to the session listener. Test-tool mode and the
        /// recorder are not touched here, so InitSessionRecordingFlags has to be called separately
        /// afterwards.
        /// </summary>
        internal void InitSession(GuiSession ses)
        {
            this.session = ses;
            this.sessionListener.SetSession(this.session);
        }
        /**
         * this method will initialize/reset session recording flags.
         * Call this method after obtaining a session
         */

        public void InitSessionRecordingFlags()
        {
            // Without a session this does nothing, and originalTestToolMode keeps its previous
            // value (0 if never set), which ClearSessionRecordingFlags later writes back.
            if (this.session != null)
            {
                // The current mode is read before it is forced to 1. Calling this twice in a row
                // therefore saves 1 as the original, and the first value is lost.
                this.originalTestToolMode = this.session.TestToolMode;
                this.session.TestToolMode = 1;
                if (this.recorder != null)
                {
                    this.recorder.InitSession(this.session);
                }
            }
        }

        /**
 * this method will reset TestToolMode and all other(for the future) flags -
 * call this method for once, just before closing sessions
 */

        public void ClearSessionRecordingFlags()
        {
            // Writes back the mode saved by InitSessionRecordingFlags and then lets the recorder
            // detach; without a recorder only the mode is restored.
            if (this.session != null)
            {
                this.session.TestToolMode = this.originalTestToolMode;
                if (this.recorder != null)
                {
                    this.recorder.ClearSession(this.session);
                }
            }
        }

        /**
  * this method will close the chosen session
  */

        public void CloseSession()
        {
            // Closes the session through its parent GuiConnection by id. The session field stays
            // set, so HasSession still returns true and the getters keep pointing at the closed
            // session object.
            if (this.session != null)
            {
                logger.Info("closing session. session id: " + this.session.Id);
                ((GuiConnection) this.session.Parent).CloseSession(this.session.Id);
            }
        }

        /**
	     * this method will return true if any session has been selected from the list, false
	     * otherwise
	     */

        public bool HasSession()
        {
            // True exactly when InitSession stored a non-null session; only Disconnect resets the
            // field to null.
            bool ret = false;
            if (this.session != null)
            {
                ret = true;
            }
            return ret;
        }

        /**
	 * @return - the number of connections to hysterms
	 */

        public int GetConnectionsCount()
        {
            // Counts the engine's open connections and throws after Disconnect, because app is
            // then null.
            return this.app.Connections.Count;
        }

        /**
	 * @return - true if xml containing script information are sent to the log, false otherwise
	 */

        public bool GetIsWriteXmlToLog()
        {
            return this.isWriteXmlToLog;
        }

        /**
	 * @return - the number of sessions in all connections
	 */

        public int GetSessionsCount()
        {
            // Sums Sessions.Count over every connection and skips null entries. Example:
            // connections holding 2, 0 and 3 sessions give 5. The checked arithmetic raises
            // OverflowException rather than wrapping.
            GuiConnection con;
            int cnt = 0;
            if (this.app.Connections.Count > 0)
            {
                int loopTo = checked(this.app.Connections.Count - 1);
                for (int i = 0; i <= loopTo; i = checked(i + 1))
                {
                    con = (GuiConnection) this.app.Connections.Item(i);
                    if (con != null)
                    {
                        cnt = checked(cnt + con.Sessions.Count);
                    }
                }
            }
            return cnt;
        }


        /// <summary>
        ///Desc:   Gets the current chosen session
        ///</summary> 
        internal GuiSession GetSession()
        {
            // Returns null until InitSession has run. GetMainWindow and GetSystemName check for
            // that; GetTransaction, FindComponentByOriginalId and the hard-copy methods
            // dereference the result directly.
            return this.session;
        }

        /// <summary>
        ///Desc:   Activates the SAP window of the current session
        ///</summary> 
        public void ActivateSap()
        {
            ActivateSap(GetSession());
        }

        /// <summary>
        ///Desc:   Activates the SAP main window of the given session: a minimized window is restored
        ///        first, then it gets the focus
        ///</summary>
        internal void ActivateSap(GuiSession session)
        {
            // A null argument falls back to the current session inside GetMainWindow; with no
            // session at all nothing happens.
            GuiMainWindow window = GetMainWindow(session);
            if (window != null)
            {
                if (window.Iconic)
                {
                    window.Restore();
                }
                window.SetFocus();
            }
        }

        
        /// <summary>
        ///Desc:   Test wether the window is displayed on a taskbar
        ///</summary> 
        public bool IsSapMinimized()
        {
            // Reports the main window's Iconic flag; false when there is no session or no main
            // window.
            bool ret = false;
            GuiMainWindow window = null;
            window = GetMainWindow();
            if (window != null)
            {
                ret = window.Iconic;
            }

            return ret;
        }

        /// <summary>
        ///Desc:   Gets the main window
        ///</summary>
        internal GuiMainWindow GetMainWindow(GuiSession session = null)
        {
            // Looks up "wnd[0]" by id instead of using ActiveWindow, so an active popup window
            // does not change which window is returned. Missing.Value leaves FindById's optional
            // second argument at its default.
            GuiMainWindow window = null;
            if (session == null)
            {
                session = GetSession();
            }
            if (session != null)
            {
                window = (GuiMainWindow) ((ISapSessionTarget) session).FindById("wnd[0]",
                    RuntimeHelpers.GetObjectValue(Missing.Value));
            }

            return window;
        }

        /// <summary>
        ///Desc:   Saves a hard copy of the active window to a file
        ///</summary> 
        public void ActiveWindowHardCopy(string filename = null)
        {
            // The session always comes from GetSession; with no session, the ActiveWindow access
            // throws NullReferenceException. The file name goes straight to HardCopy, and the
            // remaining optional arguments stay at their defaults through Missing.Value.
            GuiSession ses = null;
            if (ses == null)
            {
                ses = GetSession();
            }
            ((ISapWindowTarget) ses.ActiveWindow).HardCopy(filename, RuntimeHelpers.GetObjectValue(Missing.Value),
                RuntimeHelpers.GetObjectValue(Missing.Value), RuntimeHelpers.GetObjectValue(Missing.Value),
                RuntimeHelpers.GetObjectValue(Missing.Value), RuntimeHelpers.GetObjectValue(Missing.Value));
        }

        /// <summary>
        /// Same session lookup as ActiveWindowHardCopy, but the image is returned as the object
        /// HardCopyToMemory yields instead of being written to a file.
        /// </summary>
        public object ActiveWindowHardCopyToMemory()
        {
            GuiSession ses = null;
            if (ses == null)
            {
                ses = GetSession();
            }
            return ((ISapWindowTarget) ses.ActiveWindow).HardCopyToMemory(RuntimeHelpers.GetObjectValue(Missing.Value));
        }

        /// <summary>
        /// ControlCoordinates is built as (width, height, left, top), the same argument order used
        /// for controls and grid cells elsewhere in this class, with left and top in screen
        /// coordinates.
        /// </summary>
        public ControlCoordinates GetActiveWindowCoordinates()
        {
            GuiSession ses = null;
            if (ses == null)
            {
                ses = GetSession();
            }

            return new ControlCoordinates(ses.ActiveWindow.Width, ses.ActiveWindow.Height,
                ses.ActiveWindow.ScreenLeft, ses.ActiveWindow.ScreenTop);
        }

        /**
*
*	@return		window  handle for active window
*/


        public int GetActiveWindowHandle()
        {
            // Native window handle of the active window; the session is not checked for null.
            GuiSession ses = null;
            if (ses == null)
            {
                ses = GetSession();
            }
            return ses.ActiveWindow.Handle;
        }
        /// <summary>
        ///Desc:   Gets the menu bar of the main window
        ///</summary> 
        private GuiMenubar GetMainMenuBar()
        {
            // Searches the main window, not the active one, for the menu bar named "mbar". It
            // returns null without a session, and ClickMenuItem then returns false.
            GuiMainWindow window = null;
            GuiMenubar menu = null;
            window = GetMainWindow();
            if (window != null)
            {
                menu = (GuiMenubar) window.FindByName("mbar", "GuiMenubar");
            }

            return menu;
        }
        /// <summary>
        ///Desc:   Gets the system name
        ///</summary> 
        public string GetSystemName()
        {
            // Null without a session; otherwise the value is read from the session's Info block.
            // GetClient below follows the same rule.
            GuiSession ses = GetSession();
            string systemName = null;
            if (ses != null)
            {
                systemName = ses.Info.SystemName;
            }

            return systemName;
        }

        /// <summary>
        ///Desc:   Gets the current client in use
        ///</summary> 
        public string GetClient()
        {
            GuiSession ses = GetSession();
            string client = null;
            if (ses != null)
            {
                client = ses.Info.Client;
            }

            return client;
        }

        /// <summary>
        ///Desc:   Gets the session number
        ///</summary> 
        public int GetSessionNumber()
        {
            // 0 stands in for no session, because the number is only read when GetSession returns
            // one.
            GuiSession ses;
            int sessionNumber = 0;
            ses = GetSession();
            if (ses != null)
            {
                sessionNumber = ses.Info.SessionNumber;
            }

            return sessionNumber;
        }

        /// <summary>
        ///Desc:   Gets the session description
        ///</summary> 
        public string GetSessionDescription()
        {
            // Formatting is delegated to SessionChooser.BuildSessionString with this connector,
            // the session and its number; without a session the result is an empty string.
            GuiSession ses;
            string ret = EMPTY_STRING;
            ses = GetSession();
            if (ses != null)
            {
                ret = SessionChooser.BuildSessionString(this, ses, ses.Info.SessionNumber);
            }

            return ret;
        }

        /// <summary>
        ///Desc:   Gets the response time of the current session
        ///</summary> 
        public int GetSessionResponseTime()
        {
            // The response time goes from int to string and back to int through the VB conversion
            // helpers. Without a session the string stays null, which Conversions.ToInteger turns
            // into 0.
            GuiSession ses = GetSession();
            string respTime = null;
            if (ses != null)
            {
                respTime = Conversions.ToString(ses.Info.ResponseTime);
            }

            return Conversions.ToInteger(respTime);
        }

        /// <summary>
        ///Desc:   Gets the current screen title
        ///</summary> 
        public string GetCurrentScreenTitle()
        {
            // Empty string, not null, when there is no session or no active window.
            GuiSession ses;
            string title = EMPTY_STRING;
            ses = GetSession();
            if (ses != null)
            {
                GuiFrameWindow activeWind = ses.ActiveWindow;
                if (activeWind != null)
                {
                    title = activeWind.Text;
                }
            }

            return title;
        }

        /// <summary>
        ///Desc:   Gets the current transaction
        ///</summary> 
        public string GetTransaction()
        {
            // Reads the session's Info block directly. This getter and GetProgramName,
            // GetScreenNumber and GetUser below all throw NullReferenceException when no session
            // is set.
            return GetSession().Info.Transaction;
        }

        /// <summary>
        ///Desc:   Gets the current program name
        ///</summary> 
        public string GetProgramName()
        {
            return GetSession().Info.Program;
        }

        /// <summary>
        ///Desc:   Gets the screen number
        ///</summary> 
        public int GetScreenNumber()
        {
            return GetSession().Info.ScreenNumber;
        }

        /// <summary>
        ///Desc:   Gets the user
        ///</summary> 
        public string GetUser()
        {
            // CheckIfCurrentUserField calls this for each grid cell compared against a recorded
            // value, so every such comparison reads the user name from the session again.
            return GetSession().Info.User;
        }

        /// <summary>
        ///Desc:   Wether waiting for input in a modal window
        ///</summary> 
        public bool IsInModalWindow()
        {
            // A type test only: true when the active window is a GuiModalWindow, and false with no
            // session.
            GuiSession ses = null;
            bool isModal = false;
            ses = GetSession();
            if (ses != null)
            {
                if (ses.ActiveWindow is GuiModalWindow)
                {
                    isModal = true;
                }
            }

            return isModal;
        }

        /// <summary>
        /// Shortcut for the current session; the message getters below use it and fall back to an
        /// empty string, or false, when it returns null.
        /// </summary>
        private GuiStatusbar GetStatusBar()
        {
            return GetStatusBar(GetSession());
        }

        /// <summary>
        ///Desc:   Gets the status bar of the session's main window, which shows the messages of every
        ///        screen; null without a session or status bar
        ///</summary>
        internal static GuiStatusbar GetStatusBar(GuiSession session)
        {
            // Passing false as FindById's second argument asks for null rather than an exception
            // when the path does not exist.
            GuiStatusbar statusBar = null;
            if (session != null)
            {
                statusBar = (GuiStatusbar) ((ISapSessionTarget) session).FindById("wnd[0]/sbar", false);
            }

            return statusBar;
        }

        /// <summary>
        /// All three scroll helpers act on the "usr" area of the active window without any null
        /// check, so they throw when no session or active window is present.
        /// </summary>
        public void SetHorizontalScrollPosition(int scrollPosition)
        {
            GetUserArea().HorizontalScrollbar.Position = scrollPosition;
        }

        public void SetVerticalScrollPosition(int scrollPosition)
        {
            GetUserArea().VerticalScrollbar.Position = scrollPosition;
        }

        public int GetVerticalScrollPosition()
        {
            return GetUserArea().VerticalScrollbar.Position;
        }

        /// <summary>
        /// Restores the toggle-button state recorded for a screen. A toggle button in
        /// currentScreenMap is pressed once when the recorded button with the same last two id
        /// sections has a different open flag, or when no such recorded button exists. Nothing
        /// happens when the map is null or lists no toggle buttons, and a failure on one button is
        /// logged while the others are still tried.
        /// </summary>
        public void HandleToggleButtons(List<ToggleButton> recToggleButtons)
        {
            List<string> toOpenButtons = new List<string>();
            // search for differences in current screen's TB
            if (currentScreenMap != null && currentScreenMap.toggleButtons.Count > 0)
            {
                foreach (ToggleButton screenTB in currentScreenMap.toggleButtons)
                {
                    if (!SearchTBInRecTBs(recToggleButtons, screenTB))
                    {
                        toOpenButtons.Add(screenTB.Id);
                    }
                }

                bool isPressButtonSucceeded = false;
                foreach (var id in toOpenButtons)
                {
                    try
                    {
                        string buttonId = id;
                        // After a press has gone through, each remaining id is first matched by
                        // its last two sections against whatever currentScreenMap.toggleButtons
                        // holds at that moment; when nothing matches, the stored id is used
                        // unchanged.
                        if (isPressButtonSucceeded)
                        {
                            buttonId = SearchNewTBIdInScreenTBs(currentScreenMap.toggleButtons, id);
                        }

                        // The id is used as the screen map holds it, without ConvertId. A
                        // component that is not a GuiButton makes the cast throw, and the catch
                        // below logs that.
                        GuiButton guiButton = (GuiButton) FindComponentById(buttonId);
                        if (guiButton != null)
                        {
                            guiButton.Press();
                            isPressButtonSucceeded = true;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.WarnException("Cannot find toggle button by id:" + id, e);
                    }
                }
            }
        }

        /// <summary>
        /// The first recorded button with the same last two id sections decides: true when its Open
        /// flag equals the screen button's, false otherwise. Finding no such recorded button also
        /// gives false, so that button gets pressed.
        /// </summary>
        private bool SearchTBInRecTBs(List<ToggleButton> recTBs, ToggleButton screenTB)
        {
            var fieldIdLast2Sections = GetLast2SectionsOfId(screenTB.Id);
            foreach (var recTB in recTBs)
            {
                if (GetLast2SectionsOfId(recTB.Id).Equals(fieldIdLast2Sections))
                {
                    if (recTB.Open.Equals(screenTB.Open))
                    {
                        return true;
                    }

                    return false; // Found within all recTBs with same id but with different open flag
                }
            }

            return false;
        }

        private string SearchNewTBIdInScreenTBs(List<ToggleButton> screenNewTBs, string oldScreenTBId)
        {
            string oldIdLast2Sections = GetLast2SectionsOfId(oldScreenTBId);
            foreach (var newTB in screenNewTBs)
            {
                if (GetLast2SectionsOfId(newTB.Id).Equals(oldIdLast2Sections))
                {
                    return newTB.Id;
                }
            }

            return oldScreenTBId;
        }

        /// <summary>
        /// Example: "wnd[0]/usr/subA/btnB" yields "subA/btnB", while an id without any '/' is
        /// returned whole. Comparing only this tail lets ids match even when the window part or the
        /// outer containers of the full path differ.
        /// </summary>
        private string GetLast2SectionsOfId(string toggleButtonId)
        {
            string[] toggleButtonIdSections = toggleButtonId.Split('/');
            if (toggleButtonIdSections.Length >= 2)
            {
                return toggleButtonIdSections[toggleButtonIdSections.Length-2] + "/" + toggleButtonIdSections[toggleButtonIdSections.Length-1];
            }
            else
            {
                return toggleButtonId;
            }
        }

        private GuiUserArea GetUserArea()
        {
            GuiSession ses = GetSession();
            return GetUserArea(ses);
        }

        /// <summary>
        ///Desc:   Gets the user area (the scrollable screen content) of the session's active window
        ///</summary>
        private GuiUserArea GetUserArea(GuiSession ses)
        {
            // "usr" is looked up relative to the active window, so while a popup is active its
            // user area is used rather than the main window's.
            return (GuiUserArea) ses.ActiveWindow.FindById("usr", false);
        }

        /// <summary>
        ///Desc:   Gets the the SAP-GUI major version (GUI version)
        ///</summary> 
        public int GetSapGUIVersion()
        {
            // Read from the engine captured by the constructor; this and the other two version
            // getters throw after Disconnect.
            return this.app.MajorVersion;
        }

        /// <summary>
        ///Desc:   Gets the minor version
        ///</summary> 
        public int GetSapGUIMinorVersion()
        {
            return this.app.MinorVersion;
        }

        /// <summary>
        ///Desc:   Gets the patch level
        ///</summary> 
        public int GetSapGUIPatchLevel()
        {
            return this.app.Patchlevel;
        }

        /// <summary>
        ///Desc:   Gets the message type
        ///</summary> 
        public string GetMessageType()
        {
            // Each status-bar getter below returns an empty string when no session is set or the
            // main window has no status bar.
            string result;
            GuiStatusbar statusBar = this.GetStatusBar();
            if (statusBar != null)
            {
                result = statusBar.MessageType;
            }
            else
            {
                result = EMPTY_STRING;
            }

            return result;
        }

        /// <summary>
        ///Desc:   Gets the message id
        ///</summary> 
        public string GetMessageId()
        {
            string result;
            GuiStatusbar statusBar = this.GetStatusBar();
            if (statusBar != null)
            {
                result = statusBar.MessageId;
            }
            else
            {
                result = EMPTY_STRING;
            }

            return result;
        }

        /// <summary>
        ///Desc:   Gets the message number
        ///</summary> 
        public string GetMessageNumber()
        {
            string result;
            GuiStatusbar statusBar = this.GetStatusBar();
            if (statusBar != null)
            {
                result = statusBar.MessageNumber;
            }
            else
            {
                result = EMPTY_STRING;
            }

            return result;
        }

        /// <summary>
        ///Desc:   Gets a message parameter
        ///</summary> 
        public string GetMessageParam(int paramIndex)
        {
            // The index goes straight to the status bar's indexer, which holds the message
            // parameters; no range check is made here.
            string result;
            GuiStatusbar statusBar = this.GetStatusBar();
            if (statusBar != null)
            {
                result = statusBar[paramIndex];
            }
            else
            {
                result = EMPTY_STRING;
            }

            return result;
        }

        /// <summary>
        ///Desc:   Gets the message text
        ///</summary> 
        public string GetMessageText()
        {
            string result;
            GuiStatusbar statusBar = this.GetStatusBar();
            if (statusBar != null)
            {
                result = statusBar.Text;
            }
            else
            {
                result = EMPTY_STRING;
            }

            return result;
        }


        /// <summary>
        /// Reads Changeable from whatever FindField resolves through the owner-table rules; a null
        /// result from FindField makes the property access throw NullReferenceException.
        /// </summary>
        public bool isChangeable(FieldParams @params)
        {
            GuiVComponent editor = (GuiVComponent) FindField(@params);
            return editor.Changeable;
        }

        /// <summary>
        /// False without a status bar; otherwise the status bar's MessageAsPopup flag.
        /// </summary>
        public bool IsPopupMessage()
        {
            bool result;
            GuiStatusbar statusBar = this.GetStatusBar();
            if (statusBar != null)
            {
                result = statusBar.MessageAsPopup;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /**
	 * this method will fill the value of a field on session.
	 * 
	 * @param # isOutline
	 * 
	 *        	- Produce only recording without execution.
	 * 
	 * @return - true indicating the field was filled, false otherwise
	 */

        public bool FillField(FieldParams @params, string value, bool isOutline)
        {
            // Resolves the field, remembers its value, then writes. When SetFieldValue cannot
            // confirm the write, the field is looked up again and re-read: an unchanged value
            // raises ReadOnlyFieldException, while a changed but different value returns false.
            // Example: original "A", requested "B": a re-read of "A" throws, and a re-read of "b"
            // returns false. In outline mode SetFieldValue returns true without writing, so
            // nothing is re-checked.
            GuiVComponent editor = (GuiVComponent) FindField(@params);
            
            if (editor == null)
            {
                throw new InputNotFoundException();
            }

            string originalValue = GetFieldValue(editor);
            bool isSet = SetFieldValue(editor, value, isOutline);
            if (!isSet)
            {
                editor = (GuiVComponent) FindField(@params);
                string newValue = GetFieldValue(editor);
                if (Operators.CompareString(originalValue, newValue, false) == 0)
                {
                    throw new ReadOnlyFieldException();
                }
            }

            return isSet;
        }

        /// <summary>
        /// Recorded-id variant: the id is rebased onto the active window, and a null or non-visual
        /// component raises InputNotFoundException. Outline mode is off and the read-only check of
        /// the other overload is not made, so a write that cannot be confirmed simply returns
        /// false.
        /// </summary>
        public bool FillField(string id, string value)
        {
            GuiComponent comp = FindComponentByOriginalId(id);
            if (comp == null || !(comp is GuiVComponent))
            {
                throw new InputNotFoundException();
            }

            GuiVComponent editor = (GuiVComponent) comp;
            string originalValue = GetFieldValue(editor);
            return SetFieldValue(editor, value, false);
        }

        /**
 * this method will fill the value of a cell located in a grid view on session.
 * 
 * @param # isOutline
 * 
 *        - Produce only recording without execution.
 * 
 * @return - true indicating the cell data was set, false otherwise
 */
        public bool FillGridViewCell(TableCellParams @params, string value, bool isOutline)
        {
            // Writes one grid cell addressed by table name, row index and column name. Checkbox
            // cells, whose cell type is compared case-insensitively, are ticked for "True" or "X"
            // in any case and cleared for every other value: "x" ticks and "1" clears. In outline
            // mode nothing is changed but true is still returned; a missing grid is logged and
            // raised as InputNotFoundException.
            bool ret = false;
            GuiGridView gridView = FindGridView(@params.TableName);
            if (gridView != null)
            {
                if (!isOutline)
                {
                    // RowIndex is a long; the checked cast throws OverflowException for values
                    // beyond int range instead of wrapping.
                    if (string.Equals(gridView.GetCellType(checked((int) @params.RowIndex), @params.ColName),
                        "CheckBox", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (string.Equals(value, "True", StringComparison.CurrentCultureIgnoreCase) |
                            string.Equals(value, "X", StringComparison.CurrentCultureIgnoreCase)
                        )
                        {
                            gridView.ModifyCheckBox(checked((int) @params.RowIndex), @params.ColName, true);
                            ret = true;
                        }
                        else
                        {
                            gridView.ModifyCheckBox(checked((int) @params.RowIndex), @params.ColName, false);
                            ret = true;
                        }
                    }
                    else
                    {
                        gridView.ModifyCell(checked((int) @params.RowIndex), @params.ColName, value);
                        ret = true;
                    }
                }

                ret = true;
            }
            else
            {
                logger.Warn("gridView cannot be found. params are: " + @params.ToString());
                throw new InputNotFoundException();
            }

            return ret;
        }

        /**
* this method will set the value of a rows & columns located in a grid view
* 
* @param # selectedRows
* 
* 
* @return - true indicating the selection was done, false otherwise
*/
        public bool SetGridViewSelection(string gridViewId, string selectedRows, List<string> selectedColumns)
        {
            // Replaces the grid's selection: ClearSelection first, then the row string in the
            // comma/range form that findGridViewRows and SelectGridViewAllRows build ("2,5" or
            // "0-9"), then each listed column is added. The method returns true or throws, never
            // false.
            bool ret = false;
            var gridView = FindGridView(gridViewId);
            if (gridView != null)
            {
                gridView.ClearSelection();
                // it will throw InvalidOperationException if selected rows are out of range
                gridView.SelectedRows = selectedRows;
                foreach (var colName in selectedColumns)
                {
                    gridView.SelectColumn(colName);
                }

                ret = true;
            }
            else
            {
                logger.Warn("gridView cannot be found. gridViewId=: " + gridViewId);
                throw new InputNotFoundException();
            }

            return ret;
        }

        /**
* this method will set the current focus of the table
* 
* 
* @return - true indicating all rows were found, false otherwise
*/
        public bool FindGridViewFocusRow(string gridViewId, List<TableRowParams> focusRow, string columnName,
            string correlatedColumn)
        {
            // Moves the current cell to a recorded row found by content; findGridViewRows reports
            // through success whether every row was found. The returned string is converted whole
            // to one integer, so this relies on focusRow resolving to a single row: "17" sets
            // CurrentCellRow to 17. When nothing is found the string is empty and the grid is left
            // as it was.
            bool success = true;
            string rows = findGridViewRows(gridViewId, focusRow, correlatedColumn, ref success);
            var gridView = FindGridView(gridViewId);
            // it will throw InvalidOperationException if selected rows are out of range
            if (rows.Length > 0)
            {
                gridView.CurrentCellRow = Conversions.ToInteger(rows);
                // A null column keeps whatever column is current; otherwise the named column
                // becomes current.
                if (columnName != null)
                {
                    gridView.CurrentCellColumn = columnName;
                }
            }

            return success;
        }

        /**
 * this method will set selected all rows in the table
 * 
 * 
 * @return - true indicating the selection was done, false otherwise
 */
        public bool SelectGridViewAllRows(string gridViewId, List<string> selectedColumns)
        {
            // Clears the selection and current cell (row -1, empty column), then selects either
            // the given columns or everything through SelectAll. Finally SelectedRows is set to
            // the full range, "0-24" for 25 rows. success is never set to false, so this returns
            // true or throws.
            bool success = true;
            GuiGridView gridView = FindGridView(gridViewId);
            // it will throw InvalidOperationException if not row is selected first
            gridView.ClearSelection();
            gridView.CurrentCellRow = -1;
            gridView.CurrentCellColumn = EMPTY_STRING;
            if (selectedColumns != null && selectedColumns.Count > 0)
            {
                foreach (var colName in selectedColumns)
                {
                    gridView.SelectColumn(colName);
                }
            }
            else
            {
                gridView.SelectAll();
            }

            gridView.SelectedRows = Conversions.ToString(0) + "-" + Conversions.ToString(checked(gridView.RowCount - 1));
            return success;
        }

        /**
* this method will set fill all rows for columns in the table
* 
* 
* @return - true indicating the selection was done, false otherwise
*/
        public bool SelectColumnInGrid(string gridViewId, List<string> selectedColumns)
        {
            // Adds column selections after resetting the current cell, without clearing the
            // existing row or column selections. An empty or null column list selects nothing and
            // returns false.
            bool success = true;
            GuiGridView gridView = FindGridView(gridViewId);
            // it will throw InvalidOperationException if no row is selected first
            gridView.CurrentCellRow = -1;
            gridView.CurrentCellColumn = EMPTY_STRING;
            if (selectedColumns != null && selectedColumns.Count > 0)
            {
                foreach (var colName in selectedColumns)
                {
                    gridView.SelectColumn(colName);
                }
            }
            else
            {
                success = false;
            }

            return success;
        }

        /**
 * this method will unselect rows fill for columns
 * 
 * 
 * @return - true indicating the unselect was done, false otherwise
 */
        public bool UnselectColumnInGrid(string gridViewId, List<string> selectedColumns)
        {
            // Mirror of SelectColumnInGrid using DeselectColumn: false when no columns are given,
            // true after deselecting each listed one.
            bool success = true;
            GuiGridView gridView = FindGridView(gridViewId);
            // it will throw InvalidOperationException if not row is selected first
            gridView.CurrentCellRow = -1;
            gridView.CurrentCellColumn = EMPTY_STRING;
            if (selectedColumns != null && selectedColumns.Count > 0)
            {
                foreach (var colName in selectedColumns)
                {
                    gridView.DeselectColumn(colName);
                }
            }
            else
            {
                success = false;
            }

            return success;
        }

        /**
 * this method will set unselect all rows in the table
 * 
 * 
 * @return - true indicating the unselect was done, false otherwise
 */
        public bool UnSelectGridViewAllRows(string gridViewId)
        {
            // Clears the selection and the current cell (row -1, empty column); returns true
            // unless a call throws.
            bool success = true;
            GuiGridView gridView = FindGridView(gridViewId);
            gridView.ClearSelection();
            gridView.CurrentCellRow = -1;
            gridView.CurrentCellColumn = EMPTY_STRING;
            return success;
        }

        /**
* this method will set the selected rows in the table, and set selection of columns if given
* 
* 
* @return - true indicating all rows were found, false otherwise
*/
        public bool FindGridViewSelection(string gridViewId, List<TableRowParams> selectedRows,
            List<string> selectedColumns, string correlatedColumn)
        {
            // Re-selects recorded rows by content. findGridViewRows turns them into a comma list
            // of current indices, the current cell is reset, that list becomes SelectedRows (an
            // empty string when none were found), and each given column is added. Rows that were
            // not found are left out and make the result false, while the found ones are still
            // selected. selectedColumns is iterated without a null check.
            bool success = true;
            string rows = findGridViewRows(gridViewId, selectedRows, correlatedColumn, ref success);
            var gridView = FindGridView(gridViewId);
            // it will throw InvalidOperationException if not row is selected first
            gridView.CurrentCellRow = -1;
            gridView.CurrentCellColumn = EMPTY_STRING;
            gridView.SelectedRows = rows;
            // selectedColumns
            foreach (var colName in selectedColumns)
            {
                gridView.SelectColumn(colName);
            }

            return success;
        }

        /// <summary>
        /// Builds the comma-separated index list used for SelectedRows. Rows marked IsCorrelatedRow
        /// are put aside and searched after all ordinary rows, with the top/bottom search instead
        /// of the search around the recorded index, so their indices come last. Example: ordinary
        /// rows found at 3 and 8 and a correlated row at 40 give "3,8,40". A row that yields -1 is
        /// left out and sets success to false.
        /// </summary>
        public string findGridViewRows(string gridViewId,
            List<TableRowParams> selectedRows, string correlatedColumn, ref bool success)
        {
            var sb = new System.Text.StringBuilder("");
            long rowIndex;
            List<TableRowParams> correlatedRows = new List<TableRowParams>();
            // Reset on entry, so the caller's flag reflects only this call whatever value it came
            // in with.
            success = true;
            foreach (TableRowParams currRow in selectedRows)
            {
                if (currRow.IsCorrelatedRow)
                {
                    correlatedRows.Add(currRow);
                    continue;
                }

                rowIndex = FindSelectedRowInGridView(gridViewId, currRow, correlatedColumn);
                if (rowIndex == -1)
                {
                    success = false;
                }
                else
                {
                    logger.Debug("Found row in " + Convert.ToString(rowIndex) + "; original index was " +
                                 Convert.ToString(currRow.RowIndex));

                    if (sb.Length != 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(rowIndex);
                }
            }

            foreach (TableRowParams currRow in correlatedRows)
            {
                rowIndex = FindCorrelatedSelectedRowInGridView(gridViewId, currRow, correlatedColumn);
                if (rowIndex == -1)
                {
                    success = false;
                }
                else
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(rowIndex);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Looks for a correlated row only near the two ends of the grid: forward through the first
        /// VisibleRowCount rows, then backward through the last VisibleRowCount rows. Example: 10
        /// visible rows in a 35-row grid scan 0..9, then 34 down to 25; in a 5-row grid both passes
        /// cover rows 0..4. Returns -1 when neither end holds a match.
        /// </summary>
        public long FindCorrelatedSelectedRowInGridView(string gridViewId, TableRowParams selectedRow,
            string correlatedColumn)
        {
            long rowIndex = -1;
            GuiGridView gridView = FindGridView(gridViewId);
            int visibleRowCount = gridView.VisibleRowCount;
            int firstSearchIndex = 0;
            int lastSearchIndex = firstSearchIndex + visibleRowCount - 1;
            if (lastSearchIndex > gridView.RowCount - 1)
            {
                lastSearchIndex = gridView.RowCount - 1;
            }

            rowIndex = SearchForwardSelectedRowInGridView(gridViewId, selectedRow, correlatedColumn, firstSearchIndex,
                lastSearchIndex);

            if (rowIndex == -1)
            {
                // The backward window ends VisibleRowCount-1 rows above the last row, clamped at 0
                // for grids shorter than the visible area.
                firstSearchIndex = gridView.RowCount - 1;
                lastSearchIndex = firstSearchIndex - visibleRowCount + 1;
                if (lastSearchIndex < 0)
                {
                    lastSearchIndex = 0;
                }
                rowIndex = SearchBackwardSelectedRowInGridView(gridViewId, selectedRow, correlatedColumn,
                    firstSearchIndex, lastSearchIndex);
            }

            return rowIndex;
        }

        /// <summary>
        /// Scans rows start..last upward and returns the first index that CheckIfRowMatched
        /// accepts, or -1. A start beyond the last row returns -1 at once, and a last index below
        /// start makes the loop run zero times.
        /// </summary>
        public long SearchForwardSelectedRowInGridView(string gridViewId, TableRowParams selectedRow,
            string correlatedColumn, int startSearchIndex,
            int lastSearchIndex)
        {
            long rowIndex = -1;
            var gridView = FindGridView(gridViewId);
            var ordCol = (GuiCollection) gridView.ColumnOrder;

            if (startSearchIndex > (checked(gridView.RowCount - 1)))
            {
                return -1;
            }

            for (int i = startSearchIndex, loopTo = lastSearchIndex; i <= loopTo; i = checked(i + 1))
            {
                // we might need to scroll
                if (i < gridView.FirstVisibleRow |
                    i > (gridView.FirstVisibleRow + gridView.VisibleRowCount - 1))
                {
                    // A row outside FirstVisibleRow..FirstVisibleRow+VisibleRowCount-1 is scrolled
                    // to the top, and the grid and its column order are looked up again so the
                    // match reads from the control after the scroll. Example: first visible row 0
                    // with 10 visible rows reads rows 0..9 in place, and row 10 scrolls the grid
                    // to 10.
                    gridView.FirstVisibleRow = i;
                    gridView = FindGridView(gridViewId);
                    ordCol = (GuiCollection) gridView.ColumnOrder;
                }

                if (CheckIfRowMatched(gridView, ordCol, i, selectedRow, correlatedColumn))
                {
                    rowIndex = i;
                    break;
                }
            }

            return rowIndex;
        }

        /// <summary>
        /// Same as the forward scan, but from start down to last inclusive. When a scroll is
        /// needed, the target row is placed at the bottom of the visible window, so the next rows
        /// of the downward walk are already visible. Example: row 34 with 10 visible rows sets
        /// FirstVisibleRow to 25, covering 25..34; near the top the first row is clamped to 0.
        /// </summary>
        public long SearchBackwardSelectedRowInGridView(string gridViewId, TableRowParams selectedRow,
            string correlatedColumn, int startSearchIndex, int lastSearchIndex)
        {
            long rowIndex = -1;
            var gridView = FindGridView(gridViewId);
            var ordCol = (GuiCollection) gridView.ColumnOrder;

            if (startSearchIndex > (checked(gridView.RowCount - 1)))
            {
                return -1;
            }

            for (int i = startSearchIndex, loopTo = lastSearchIndex; i >= loopTo; i = checked(i + -1))
            {
                // we might need to scroll
                if (i < gridView.FirstVisibleRow |
                    i > (gridView.FirstVisibleRow + gridView.VisibleRowCount - 1))
                {
                    int firstIndex = checked(i - gridView.VisibleRowCount + 1);
                    if (firstIndex < 0)
                    {
                        firstIndex = 0;
                    }

                    gridView.FirstVisibleRow = firstIndex;
                    gridView = FindGridView(gridViewId);
                    ordCol = (GuiCollection) gridView.ColumnOrder;
                }

                if (CheckIfRowMatched(gridView, ordCol, i, selectedRow, correlatedColumn))
                {
                    rowIndex = i;
                    break;
                }
            }

            return rowIndex;
        }

        /// <summary>
        /// Numbers: in a 500-row grid with recorded index 40, the forward pass covers 40..140 and,
        /// failing that, the backward pass covers 40 down to 0. A recorded index of 499 or more in
        /// that grid is not used, and both passes start at FirstVisibleRow instead. The forward end
        /// is clipped to the last row and the backward end to 0.
        /// </summary>
        public long FindSelectedRowInGridView(string gridViewId, TableRowParams selectedRow, string correlatedColumn)
        {
            long rowIndex = -1;
            var gridView = FindGridView(gridViewId);

            // it's possible that the selected row was manipulated and now resides in another place in the grid (after an update)
            // we will assume a behavior in which'll it either be unmodified or moved to the bottom (ALV 'sort' may move)
            // we will first try to locate it in the original location, then use the lastVisibleRow in an iterative searching fashion
            long lastVisibleRow = gridView.FirstVisibleRow + gridView.VisibleRowCount - 1;
            long firstSearchIndex; // first visible row
            if (selectedRow.RowIndex < (checked(gridView.RowCount - 1)))
            {
                firstSearchIndex = selectedRow.RowIndex;
            }
            else
            {
                firstSearchIndex = gridView.FirstVisibleRow;
            }

            long lastSearchIndex = checked(firstSearchIndex + GRID_VIEW_SEARCH_LIMIT);
            if (lastSearchIndex > (checked(gridView.RowCount - 1)))
            {
                lastSearchIndex = checked(gridView.RowCount - 1);
            }

            // The long bounds are narrowed to int under checked, so a bound outside int range
            // raises OverflowException.
            rowIndex = checked(SearchForwardSelectedRowInGridView(gridViewId, selectedRow, correlatedColumn,
                (int) firstSearchIndex,
                (int) lastSearchIndex));

            // if still not found, try searching backwards
            if (rowIndex == -1)
            {
                logger.Debug("Couldn't find row in original place and 100 forward - " + selectedRow.ToString());
                long firstSearchIndexBackward = firstSearchIndex;
                long lastSearchIndexBackward = checked(firstSearchIndex - GRID_VIEW_SEARCH_LIMIT);
                if (lastSearchIndexBackward < 0)
                {
                    lastSearchIndexBackward = 0;
                }

                rowIndex = checked(SearchBackwardSelectedRowInGridView(gridViewId, selectedRow, correlatedColumn,
                    (int) firstSearchIndexBackward,
                    (int) lastSearchIndexBackward));

                if (rowIndex == -1)
                {
                    logger.Debug("Couldn't find row in 100 backword - " + selectedRow.ToString());
                }
            }

            return rowIndex;
        }

        /// <summary>
        /// A row matches when the correlated column, if one is named, matches first and then every
        /// column of the grid passes CheckIfCellMatched; the first mismatch stops the scan. Columns
        /// absent from the recorded row pass, so only recorded values constrain the match. When it
        /// matches, the correlated column is compared a second time in the full loop.
        /// </summary>
        private bool CheckIfRowMatched(GuiGridView gridView, GuiCollection gridViewColumns,
            int currRowIndex, TableRowParams selectedRow, string correlatedColumn)
        {
            bool match = true;

            if (!string.IsNullOrEmpty(correlatedColumn))
            {
                match = CheckIfCellMatched(gridView, correlatedColumn, currRowIndex, selectedRow);
            }


            if (match)
            {
                string currCol;
                // Columns are taken by position from ColumnOrder and compared by name, so the
                // recorded values are looked up by column name whatever order the columns are in
                // now.
                foreach (int colIndex in Enumerable.Range(0, gridView.ColumnCount))
                {
                    currCol = Conversions.ToString(gridViewColumns.Item(colIndex));
                    if (!CheckIfCellMatched(gridView, currCol, currRowIndex, selectedRow))
                    {
                        match = false;
                        break;
                    }                
                }
            }
            return match;
        }

        /// <summary>
        /// True when the value equals the logged-in user's name, compared case-insensitively.
        /// CheckIfCellMatched accepts such a cell whatever was recorded. The non-short-circuit
        /// &amp; means GetUser is called even for an empty value.
        /// </summary>
        public bool CheckIfCurrentUserField(string value)
        {
            return !string.IsNullOrEmpty(value) &
                   string.Equals(value, GetUser(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Compares one cell. Date and time columns always match, values that start and end with
        /// '@' match, and a column missing from the recorded row matches. Otherwise null becomes
        /// "", integer strings are reparsed so leading zeros drop ("007" and "7" both become "7"),
        /// and checkbox cells turn "X" into "true" and anything else into "false". The strings are
        /// then compared ordinally, so a recorded "true" matches a ticked checkbox but "True" does
        /// not.
        /// </summary>
        public bool CheckIfCellMatched(GuiGridView gridView, string colName, long rowIndex,
            TableRowParams selectedRow)
        {
            bool match;
            // Record the date fildes as they are. we will set the field format according to
            // the locale playback time

            bool isDateOrTime = string.Equals(gridView.GetColumnDataType(colName), "date") |
                                string.Equals(gridView.GetColumnDataType(colName), "time");
            if (isDateOrTime)
            {
                match = true;
            }
            else
            {
                match = false;
                TableCellValueParams expectedCell;
                string expectedVal;
                string actualVal = gridView.GetCellValue(checked((int) rowIndex), colName);

                if (Conversions.ToBoolean(IsGifCell(actualVal)))
                {
                    match = true;
                }
                else
                {
                    if (selectedRow.Row.TryGetValue(colName, out expectedCell))
                    {
                        expectedVal = expectedCell.ColValue;
                        if (string.IsNullOrEmpty(expectedVal))
                        {
                            expectedVal = EMPTY_STRING;
                        }

                        if (string.IsNullOrEmpty(actualVal))
                        {
                            actualVal = EMPTY_STRING;
                        }

                        long parsedNumber;
                        // long.TryParse accepts a leading sign and surrounding whitespace, so "
                        // 42" becomes "42", while values such as "4.2" stay as they are.
                        if (long.TryParse(actualVal, out parsedNumber))
                        {
                            actualVal = Conversions.ToString(parsedNumber);
                        }

                        if (long.TryParse(expectedVal, out parsedNumber))
                        {
                            expectedVal = Conversions.ToString(parsedNumber);
                        }

                        // The checkbox test runs after the numeric normalisation, and only an
                        // exact uppercase "X" counts as ticked.
                        if (gridView.GetCellType(checked((int) rowIndex), colName)
                            .Equals("checkbox", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (actualVal.Equals("X"))
                            {
                                actualVal = "true";
                            }
                            else
                            {
                                actualVal = "false";
                            }
                        }

                        if (string.Equals(expectedVal, actualVal) | CheckIfCurrentUserField(actualVal))
                        {
                            match = true;
                        }
                        else
                        {
                            match = false;
                        }
                    }
                    else
                    {
                        match = true;
                    }
                }
            }

            return match;
        }


        public object IsGifCell(string cellValue)
        {
            return cellValue.StartsWith("@") & cellValue.EndsWith("@");
        }

        /**
 * this method will invoke GuiGridView.SetCurrentCell method
 * 
 * @return - none
 */
        public void SetFocusToGridViewCell(TableCellParams @params)
        {
            // Focuses the grid, then sets the current row and column; the checked cast throws
            // OverflowException for a row index outside int range, and a missing grid raises
            // InputNotFoundException.
            GuiGridView gridView = FindGridView(@params.TableName);
            if (gridView != null)
            {
                gridView.SetFocus();
                gridView.CurrentCellRow = checked((int) @params.RowIndex);
                gridView.CurrentCellColumn = @params.ColName;
            }
            else
            {
                throw new InputNotFoundException();
            }
        }

        /**
 * this method will retrieve the value of a cell located in a grid view on session.
 * 
 * 
 * @return - the cell value
 */
        public string GetGridViewCellValue(TableCellParams @params)
        {
            // Checkbox cells return their checked state as "True" or "False" through
            // Conversions.ToString, and other cells return their displayed value. A missing grid
            // raises InputNotFoundException rather than returning the empty default.
            GuiGridView gridView = FindGridView(@params.TableName);
            string val = EMPTY_STRING;
            if (gridView != null)
            {
                string colType = gridView.GetCellType(checked((int) @params.RowIndex), @params.ColName);
                if (string.Equals("Checkbox", colType, StringComparison.CurrentCultureIgnoreCase))
                {
                    val = Conversions.ToString(gridView.GetCellCheckBoxChecked(checked((int) @params.RowIndex),
                        @params.ColName)) ?? EMPTY_STRING;
                }
                else
                {
                    val = gridView.GetCellValue(checked((int) @params.RowIndex), @params.ColName);
                }
            }
            else
            {
                throw new InputNotFoundException();
            }

            return val;
        }

        /// <summary>
        /// Rebases a recorded id onto the current window by replacing everything from the first
        /// "wnd" up to the next '/' with windowId. Example: "/app/con[0]/ses[0]/wnd[1]/usr/txtA"
        /// with windowId "/app/con[0]/ses[2]/wnd[0]" gives "/app/con[0]/ses[2]/wnd[0]/usr/txtA". An
        /// id without "wnd", or without a '/' after it, makes Substring throw
        /// ArgumentOutOfRangeException; a null or empty id throws ArgumentException.
        /// </summary>
        private string ConvertId(string originalId, string windowId)
        {
            string retVal = EMPTY_STRING;
            if (!string.IsNullOrEmpty(originalId))
            {
                string cleanId = originalId.Substring(originalId.IndexOf("wnd"));
                cleanId = cleanId.Substring(cleanId.IndexOf("/"));

                retVal = windowId + cleanId;
            }
            else
            {
                throw new ArgumentException("given ID is empty");
            }


            return retVal;
        }

        /**
 * this method will retrieve the value of a label on session.
 * 
 * 
 * @return - the label text value
 */
        public string GetLabelValue(string labelId)
        {
            // null rather than the empty default signals that the id resolved to nothing or to
            // something other than a GuiLabel.
            string val = EMPTY_STRING;
            GuiComponent comp = FindComponentByOriginalId(labelId);
            if (comp is GuiLabel)
            {
                val = ((GuiLabel) comp).Text;
            }
            else // label wasn't found
            {
                val = null;
            }

            return val;
        }

        /// <summary>
        /// True only for a GuiCheckBox; an id that resolves to nothing also gives false instead of
        /// an exception.
        /// </summary>
        public bool IsCheckBox(string componentId)
        {
            bool isCheckbox;
            GuiComponent comp = FindComponentByOriginalId(componentId);
            if (comp is GuiCheckBox)
            {
                isCheckbox = true;
            }
            else
            {
                isCheckbox = false;
            }

            return isCheckbox;
        }

        /// <summary>
        /// Central lookup for recorded ids: the id is rebased onto the active window's id and
        /// resolved with FindById on that window. GetSession() is dereferenced without a check, so
        /// this throws NullReferenceException when no session is set, and ConvertId's exceptions
        /// pass through.
        /// </summary>
        private GuiComponent FindComponentByOriginalId(string originalId)
        {
            GuiComponent comp = null;
            GuiFrameWindow window = GetSession().ActiveWindow;
            if (window != null)
            {
                string newId = ConvertId(originalId, window.Id);
                comp = (GuiComponent) ((ISapWindowTarget) window).FindById(newId,
                    RuntimeHelpers.GetObjectValue(Missing.Value));
            }

            return comp;
        }

        /// <summary>
        /// A lookup under the active window that throws is logged at info level; the id is then
        /// rebased onto the main window and tried there, and exceptions from that second try
        /// propagate. This way a shell that lives in the main window is still reached while another
        /// window is active.
        /// </summary>
        private GuiComponent FindGuiDialogShellByOriginalId(string originalId)
        {
            GuiComponent comp = null;
            GuiFrameWindow window = GetSession().ActiveWindow;
            if (window != null)
            {
                string newId = ConvertId(originalId, window.Id);
                try
                {
                    comp = (GuiComponent) ((ISapWindowTarget) window).FindById(newId,
                        RuntimeHelpers.GetObjectValue(Missing.Value));
                }
                catch (Exception e)
                {
                    logger.InfoException("dialog shell wasn't found under active-window. dialog-shell id is: " + newId,
                        e);
                }
            }

            // fallback: search main-window instead of active-window
            if (comp == null)
            {
                logger.Info("Fallback: search dialog shell under main-window. dialog-shell original-id is: " +
                            originalId);
                window = (GuiFrameWindow) GetMainWindow();
                if (window != null)
                {
                    string newId = ConvertId(originalId, window.Id);
                    comp = (GuiComponent) ((ISapWindowTarget) window).FindById(newId,
                        RuntimeHelpers.GetObjectValue(Missing.Value));
                }
            }

            return comp;
        }

        /// <summary>
        /// Only the last path segment is tested: ".../cntlA/shellcont" and ".../shellcont1" count,
        /// ".../shellcont/shell" does not. A null or empty id gives false.
        /// </summary>
        private bool isShellContainerId(string id)
        {
            bool isSC = false;
            if (!string.IsNullOrEmpty(id))
            {
                int lastForwardSlash = id.LastIndexOf('/');
                if (lastForwardSlash >= 0 && id.Substring(checked(lastForwardSlash + 1)).StartsWith("shellcont"))
                {
                    isSC = true;
                }
            }

            return isSC;
        }

        /// <summary>
        /// Plain cast of the lookup result: null stays null, while a component of another type
        /// makes the cast throw InvalidCastException. The toolbar helper below works the same way.
        /// </summary>
        private GuiGridView FindGridView(string id)
        {
            return (GuiGridView) FindComponentByOriginalId(id);
        }

        private GuiToolbarControl FindGuiToolbarControl(string id)
        {
            return (GuiToolbarControl) FindComponentByOriginalId(id);
        }

        /**
 * this method will fill the value of a editBox on session.
 * 
 * 
 * @return - true indicating the text was filled, false otherwise
 */
        public bool FillTextEdit(string id, string text, bool isOutline)
        {
            // Sets the whole Text of a text edit control found by recorded id. Outline mode skips
            // the write but still returns true, and a missing control is logged and raised as
            // InputNotFoundException.
            bool isFilled = false;
            GuiTextedit edit = null;

            edit = (GuiTextedit) FindComponentByOriginalId(id);

            if (edit != null)
            {
                if (!isOutline)
                {
                    edit.Text = text;
                }

                isFilled = true;
            }
            else
            {
                logger.Warn("textEdit cannot be found. textEditId=: " + id);
                throw new InputNotFoundException();
            }

            return isFilled;
        }

        public string GetTextEditValue(string id)
        {
            GuiTextedit edit = null;
            string ret = EMPTY_STRING;
            edit = (GuiTextedit) FindComponentByOriginalId(id);
            if (edit != null)
            {
                ret = edit.Text;
            }
            else
            {
                logger.Warn("textEdit cannot be found. textEditId=: " + id);
                throw new InputNotFoundException();
            }

            return ret;
        }

        /// <summary>
        /// Ids whose last segment starts with "shellcont" go through the dialog-shell lookup with
        /// its main-window fallback; all others go through the plain lookup. Only the last
        /// command's result is returned, so an unsupported command earlier in the list is not
        /// reported, and an empty list returns false.
        /// </summary>
        public bool RunGuiOperation(List<CommandParams> commands, string componentId)
        {
            bool ret = false;
            GuiComponent comp = null;
            if (!isShellContainerId(componentId))
            {
                comp = this.FindComponentByOriginalId(componentId);
            }
            else
            {
                comp = this.FindGuiDialogShellByOriginalId(componentId);
            }

            if (comp == null)
            {
                throw new InputNotFoundException();
            }

            foreach (var command in commands)
            {
                ret = this.RunGeneralGuiCommand(command.methodName, command.@params, comp);
            }

            return ret;
        }

        /// <summary>
        /// Three combinations are handled: DoubleClick (case-insensitive) on a status bar or a text
        /// edit, and "close" (case-sensitive) on a dialog shell. Any other method or component type
        /// does nothing and returns false.
        /// </summary>
        private bool RunGeneralGuiCommand(string method, List<string> @params, GuiComponent comp)
        {
            bool ret = false;
            if (comp is GuiStatusbar && string.Equals("DoubleClick", method, StringComparison.CurrentCultureIgnoreCase))
            {
                ((GuiStatusbar) comp).DoubleClick();
                ret = true;
            }
            else if (method.Equals("close") & comp is GuiDialogShell)
            {
                ((GuiDialogShell) comp).Close();
                ret = true;
            }
            else if (comp is GuiTextedit && string.Equals("DoubleClick", method, StringComparison.CurrentCultureIgnoreCase))
            {
                ((GuiTextedit)comp).DoubleClick();
                ret = true;
            }
            return ret;
        }

        /**
* this method will call controlCommands on a toolbar (gui_toolbar_control)
* 
* @return - true indicating that the operation completed, false otherwise
*/
        public bool RunToolbarOperation(List<CommandParams> commands, string toolbarId, string menuItemPath)
        {
            // Focuses the toolbar before running the commands and returns the result of the last
            // command only; a missing toolbar raises InputNotFoundException.
            bool ret = false;
            GuiToolbarControl toolbar = FindGuiToolbarControl(toolbarId);
            if (toolbar == null)
            {
                throw new InputNotFoundException();
            }

            toolbar.SetFocus();
            foreach (var command in commands)
            {
                ret = this.RunToolbarControlCommand(command.methodName, command.@params, toolbar, menuItemPath);
            }

            return ret;
        }

        /// <summary>
        /// pressButton and pressContextButton take the button id from params[0].
        /// selectContextMenuItem tries params[0] first and, when that throws, selects by the
        /// menuItemPath text; it reports true either way, and an exception from the text-based call
        /// propagates. Unknown methods return false.
        /// </summary>
        private bool RunToolbarControlCommand(string method, List<string> @params, GuiToolbarControl toolbar,
            string menuItemPath)
        {
            bool ret = false;
            if (string.Equals("pressButton", method, StringComparison.CurrentCultureIgnoreCase))
            {
                toolbar.PressButton(@params[0]);
                ret = true;
            }

            else if (string.Equals("pressContextButton", method, StringComparison.CurrentCultureIgnoreCase))
            {
                toolbar.PressContextButton(@params[0]);
                ret = true;
            }

            else if (string.Equals("selectContextMenuItem", method, StringComparison.CurrentCultureIgnoreCase))
            {
                // if the selectContextMenuItem isn't a number, than it's name and so the selectContextMenuItem fails
                // if the selectContextMenuItem fails, than we will try to use selectContextMenuItemByText
                try
                {
                    toolbar.SelectContextMenuItem(@params[0]);
                }
                catch (Exception exception)
                {
                    ProjectData.SetProjectError(exception);
                    toolbar.SelectContextMenuItemByText(menuItemPath);
                    ProjectData.ClearProjectError();
                }

                ret = true;
            }

            return ret;
        }

        /**
* this method will run commands on a grid view, after setting its current cell.
* 
* 
* @return - true indicating the last command was run, false otherwise
*/
        public bool RunGridViewOperation(List<CommandParams> commands, string gridViewId, long rowIndex, string colName,
            bool rowFocused)
        {
            // Focuses the grid and repositions it only when it already has a current cell
            // (CurrentCellRow not -1). The row moves to rowIndex unless rowFocused says the
            // current row is already right, and the column is set when one is given. Example:
            // current row 3, rowIndex 7, rowFocused false → row 7; with rowFocused true the row
            // stays 3. A rowIndex of -1 passes the guard and sets the row to -1.
            bool ret = false;
            GuiGridView gridView = FindGridView(gridViewId);
            if (gridView == null)
            {
                throw new InputNotFoundException();
            }

            gridView.SetFocus();
            
            //set current cell
            if (gridView.CurrentCellRow != -1) 
            {
                if (!rowFocused && rowIndex >= -1)
                {
                    gridView.CurrentCellRow = checked((int) rowIndex);
                    // Looked up again after the row change, so the commands below run on a freshly
                    // fetched grid object.
                    gridView = FindGridView(gridViewId);
                }

                if (!string.IsNullOrEmpty(colName))
                {
                    gridView.CurrentCellColumn = colName;
                }
            }

            foreach (var command in commands)
            {
                ret = this.RunGridViewCommand(command.methodName, command.@params, gridView);
            }

            return ret;
        }

        /// <summary>
        /// Maps a recorded method name (case-insensitive) onto the grid call that acts on the
        /// current cell or the toolbar. The toolbar-button and context-menu commands read their id
        /// from params[0], and unknown names return false without an exception.
        /// </summary>
        private bool RunGridViewCommand(string method, List<string> @params, GuiGridView gridView)
        {
            bool ret = false;

            if (string.Equals("DoubleClickCurrentCell", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.DoubleClickCurrentCell();
                ret = true;
            }
            else if (string.Equals("ClickCurrentCell", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.ClickCurrentCell();
                ret = true;
            }
            else if (string.Equals("PressButtonCurrentCell", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressButtonCurrentCell();
                ret = true;
            }
            else if (string.Equals("PressF1", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressF1();
                ret = true;
            }
            else if (string.Equals("PressF4", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressF4();
                ret = true;
            }
            else if (string.Equals("PressEnter", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressEnter();
                ret = true;
            }
            else if (string.Equals("PressToolbarButton", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressToolbarButton(@params[0]);
                ret = true;
            }
            else if (string.Equals("PressToolbarContextButton", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressToolbarContextButton(@params[0]);
                ret = true;
            }
            else if (string.Equals("PressTotalRowCurrentCell", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.PressTotalRowCurrentCell();
                ret = true;
            }
            else if (string.Equals("SelectContextMenuItem", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.SelectContextMenuItem(@params[0]);
                ret = true;
            }

            else if (string.Equals("ContextMenu", method, StringComparison.CurrentCultureIgnoreCase))
            {
                gridView.ContextMenu();
                ret = true;
            }

            return ret;
        }

        /**
 * this method will set the top node in a given tree
 * 
 * 
 * @return - true indicating the top node was found, false otherwise
 */
        public bool SetTreeTopNode(string treeId, TreeNodeParams topNode)
        {
            // Scrolls the tree so the resolved node is on top; false when FindTreeNode cannot
            // resolve it, which includes a null topNode.
            bool ret = false;
            GuiTree tree = FindTree(treeId);

            string topNodeKey = FindTreeNode(tree, topNode);
            if (!string.IsNullOrEmpty(topNodeKey))
            {
                logger.Info("set top-node to " + topNodeKey);
                tree.TopNode = topNodeKey;
                ret = true;
            }
            return ret;
        }

        /**
 * this method will expand or collapse the tree node (it supports both single and one-column tables)
 * 
 * 
 * @return - true indicating the node was found, false otherwise
 */
        public bool ExpandOrCollapseTreeNode(string treeId, TreeNodeParams node, bool toExpand)
        {
            // Resolves the node through FindTreeNode, then expands or collapses it; false when no
            // node key comes back.
            bool ret = false;
            GuiTree tree = FindTree(treeId);

            string nodekey = FindTreeNode(tree, node);
            if (!string.IsNullOrEmpty(nodekey))
            {
                if (toExpand)
                {
                    logger.Info("expand node " + nodekey);
                    tree.ExpandNode(nodekey);
                }
                else
                {
                    logger.Info("collapse node " + nodekey);
                    tree.CollapseNode(nodekey);
                }

                ret = true;
            }
            return ret;
        }

        /**
* this method will select a tree node(s) (it supports both single and one-column tables)
* 
* @return - true indicating the node(s) was/were found and selected, false
* otherwise
*/
        public bool SelectTreeNodes(string treeId, List<TreeNodeParams> selectedNodes)
        {
            // In single-selection mode only the first node is used: an empty list makes the index
            // throw ArgumentOutOfRangeException, and false means the node was not found. In the
            // other modes, the node reported by SelectedItemNode is unselected first, then every
            // node that resolves is selected; the result turns false when any node is missing,
            // while the rest are still selected.
            var ret = false;
            var tree = FindTree(treeId);
            if (tree.GetSelectionMode() == SINGLE_NODE_SELECTION)
            {
                var nodeKey = FindTreeNode(tree, selectedNodes[0]);
                if (!string.IsNullOrEmpty(nodeKey))
                {
                    tree.SelectedNode = nodeKey;
                    ret = true;
                }
            }
            else
            {
                string selectedNodeKey = tree.SelectedItemNode();
                if (!string.IsNullOrEmpty(selectedNodeKey))
                {
                    tree.UnselectNode(selectedNodeKey);
                }

                ret = true;
                foreach (TreeNodeParams node in selectedNodes)
                {
                    string nodeKey = FindTreeNode(tree, node);
                    if (!string.IsNullOrEmpty(nodeKey))
                    {
                        tree.SelectNode(nodeKey);
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }

        /**
* this method will unselect a tree node(s) (it supports both single and one-column tables)
* 
* 
* @return - true indicating the node(s) was/were found and unselected, false
* otherwise
*/
        public bool UnSelectTreeNodes(string treeId, List<TreeNodeParams> unselectedNodes)
        {
            // Unselects each node that resolves; one unresolved node makes the result false while
            // the rest are still unselected, and an empty list returns true.
            var ret = false;
            var tree = FindTree(treeId);
            ret = true;
            foreach (TreeNodeParams node in unselectedNodes)
            {
                string nodeKey = FindTreeNode(tree, node);
                if (!string.IsNullOrEmpty(nodeKey))
                {
                    tree.UnselectNode(nodeKey);
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }

        /**
* this method will set the selected node(s) of a tree, unselecting the nodes that are not wanted (it supports both single and one-column tables)
* 
* 
* @return - true indicating the selection was made, false
* otherwise
*/
        public bool SetTreeSelectedNodes(string treeId, List<TreeNodeParams> selectedNodes)
        {
            // Single-selection mode behaves like SelectTreeNodes. In the other modes the wanted
            // keys are resolved and de-duplicated; if none resolve, nothing changes and false is
            // returned. Otherwise the current selection is compared with them: nodes both selected
            // and wanted are left alone, selected but unwanted ones are unselected first, and the
            // remaining wanted ones are then selected. Example: selected {A, B}, wanted {B, C} →
            // unselect A, select C.
            var ret = false;
            var tree = FindTree(treeId);
            if (tree.GetSelectionMode() == SINGLE_NODE_SELECTION)
            {
                string nodeKey = FindTreeNode(tree, selectedNodes[0]);
                if (!string.IsNullOrEmpty(nodeKey))
                {
                    tree.SelectedNode = nodeKey;
                    ret = true;
                }
            }
            else
            {
                Dictionary<string, string> wantedNodes = new Dictionary<string, string>();
                foreach (var node in selectedNodes)
                {
                    string nodeKey = FindTreeNode(tree, node);
                    if (!string.IsNullOrEmpty(nodeKey))
                    {
                        if (!wantedNodes.ContainsKey(nodeKey))
                        {
                            wantedNodes.Add(nodeKey, nodeKey);
                        }
                    }
                    else
                    {
                        logger.Warn("cannot find nodeKey for " + node.ToString());
                    }
                }

                if (wantedNodes.Count > 0)
                {
                    GuiCollection selectedNodesArr = (GuiCollection) tree.GetSelectedNodes();
                    Dictionary<string, string> unselectedNodes = new Dictionary<string, string>();
                    int selectedNodesCnt = checked(selectedNodesArr.Count);
                    foreach (var i in Enumerable.Range(0, selectedNodesCnt))
                    {
                        string nodeKey = Conversions.ToString(selectedNodesArr.Item(i));
                        if (wantedNodes.ContainsKey(nodeKey))
                        {
                            wantedNodes.Remove(nodeKey);
                        }
                        else
                        {
                            unselectedNodes.Add(nodeKey, nodeKey);
                        }
                    }

                    string selectedNodeKey = tree.SelectedItemNode();
                    // GetSelectedNodes reported nothing, so a node reported by SelectedItemNode is
                    // also unselected, unless it is among the nodes about to be selected.
                    if (selectedNodesCnt == 0)
                    {
                        if (!string.IsNullOrEmpty(selectedNodeKey) && !wantedNodes.ContainsKey(selectedNodeKey))
                        {
                            unselectedNodes.Add(selectedNodeKey, selectedNodeKey);
                        }
                    }

                    foreach (var node in unselectedNodes.Keys)
                    {
                        logger.Info("unselect node " + node);
                        tree.UnselectNode(node);
                    }

                    foreach (var node in wantedNodes.Keys)
                    {
                        logger.Info("select node " + node);
                        tree.SelectNode(node);
                    }

                    ret = true;
                }
            }
            return ret;
        }

        /**
* this method will select a tree node item (it supports both single and one-column tables)
* 
* @return - true indicating the node was found and the item selected, false otherwise
*/
        public bool SetTreeSelectedNodeItem(string treeId, TreeNodeParams selectedItemNode, string itemKey)
        {
            // Selects one item of a resolved node, passing itemKey to SelectItem unchanged; false
            // when the node cannot be resolved.
            var ret = false;
            var tree = FindTree(treeId);
            var nodeKey = FindTreeNode(tree, selectedItemNode);
            if (!string.IsNullOrEmpty(nodeKey))
            {
                tree.SelectItem(nodeKey, itemKey);
                ret = true;
            }

            return ret;
        }

        /**
* this method will select or unselect a column of a tree
* 
* @return - true
*/
        public bool SelectColumnInTree(string treeId, string colName, bool toSelect)
        {
            // Selects or unselects a column by name and always returns true; failures surface as
            // exceptions.
            var tree = FindTree(treeId);
            if (toSelect)
            {
                tree.SelectColumn(colName);
            }
            else
            {
                tree.UnselectColumn(colName);
            }

            return true;
        }

        /**
 * this method will invoke GuiTree commands
 * 
 * 
 * @return - true indicating the command finished, false otherwise
 */
        public bool RunTreeOperation(List<CommandParams> commands, string treeId, TreeNodeParams node,
            TreeNodeParams topNode)
        {
            // The tree is focused and scrolled to the top node, when one resolves, before the
            // target node is resolved. A null node is allowed and leaves nodeKey null for commands
            // that need no node, such as header or column commands; a given node that cannot be
            // resolved raises TreeNodeNotFoundException. The result is that of the last command.
            bool ret = false;
            GuiTree tree = FindTree(treeId);
            string topNodeKey = FindTreeNode(tree, topNode);
            tree.SetFocus();
            if (!string.IsNullOrEmpty(topNodeKey))
            {
                tree.TopNode = topNodeKey;
            }

            string nodeKey = FindTreeNode(tree, node);
            if ((nodeKey == null) & node != null)
            {
                throw new TreeNodeNotFoundException();
            }

            foreach (var comm in commands)
            {
                logger.Info("running tree command. commandParams " + comm.ToString() + ". node = " + nodeKey +
                            ". treeId = " + treeId + ". topNode = " + topNodeKey);
                ret = this.RunTreeCommand(comm.methodName, comm.@params, tree, nodeKey);
            }

            return ret;
        }

        /// <summary>
        /// Resolves a recorded node to a current key in stages, each tried only while the recorded
        /// text is not confirmed: the recorded key or path, then the screen map's text index, then
        /// a search starting at the node on the recorded path. That search looks near both ends of
        /// the level for correlated nodes and steps through GetNextNodeKey/GetPreviousNodeKey
        /// otherwise. Without recorded text the key-or-path result is accepted unchecked and may be
        /// null. An unconfirmed result is logged and null is returned.
        /// </summary>
        private string FindTreeNode(GuiTree tree, TreeNodeParams nodeParams)
        {
            string ret;
            if (nodeParams == null)
            {
                ret = null;
            }
            else
            {
                logger.Info("FindTreeNode: params: " + nodeParams.ToString());
                bool isMatched = false;
                string nodeKey = GetNodeKeyByKeyOrPath(nodeParams, tree);
                // The text check applies whenever a text was recorded.
                if (!string.IsNullOrEmpty(nodeParams.text))
                {
                    // A key found in the first stage is trusted only when the node's current text
                    // still equals the recorded text.
                    isMatched = !string.IsNullOrEmpty(nodeKey) && CheckIfNodeMatched(nodeParams, tree, nodeKey);
                    if (!isMatched)
                    {
                        string foundNodeKey = FindTreeNodeByTreeMap(nodeParams, tree);
                        if (foundNodeKey != null)
                        {
                            nodeKey = foundNodeKey;
                            isMatched = true;
                        }
                    }

                    if (!isMatched)
                    {
                        // The path lookup runs again here even if GetNodeKeyByKeyOrPath already
                        // used it; its node is only the starting point of the wider search.
                        string baseNodeKey = GetNodeKeyByPath(tree, nodeParams);
                        if (!string.IsNullOrEmpty(baseNodeKey))
                        {
                            object foundNodeKey;
                            if (nodeParams.isCorrelated)
                            {
                                foundNodeKey = FindTreeNodeCorrelated(nodeParams, tree, baseNodeKey);
                            }
                            else
                            {
                                foundNodeKey = FindTreeNodeInSiblings(nodeParams, tree, baseNodeKey);
                            }

                            if (foundNodeKey != null)
                            {
                                nodeKey = Conversions.ToString(foundNodeKey);
                                isMatched = true;
                            }
                        }
                    }
                }
                else
                {
                    isMatched = true;
                }

                if (isMatched)
                {
                    logger.Info("FindTreeNode result is: nodeKey = " + nodeKey + ", matched = " +
                                Conversions.ToString(isMatched) + ". params: " + nodeParams.ToString());
                }
                else
                {
                    logger.Warn("FindTreeNode result is: no matched node was found. params: " + nodeParams.ToString());
                    nodeKey = null;
                }

                ret = nodeKey;
            }

            return ret;
        }

        /// <summary>
        /// A recorded key is used only when the tree can still produce a non-empty path for it. An
        /// exception from that query is logged and handled like an unknown key, and the recorded
        /// path is tried instead.
        /// </summary>
        private string GetNodeKeyByKeyOrPath(TreeNodeParams nodeParams, GuiTree tree)
        {
            string nodeKey = null;
            try
            {
                // we may get empty return-value 
                if (!(string.IsNullOrEmpty(tree.GetNodePathByKey(nodeParams.key))))
                {
                    nodeKey = nodeParams.key;
                }
            }
            catch (Exception e)
            {
                logger.WarnException("Cannot find node by key. params:" + nodeParams.ToString(), e);
            }


            if (string.IsNullOrEmpty(nodeKey))
            {
                nodeKey = GetNodeKeyByPath(tree, nodeParams);
            }

            return nodeKey;
        }

        /// <summary>
        /// Joins the recorded path indices with backslashes, e.g. [2, 1, 3] → "2\1\3", the form
        /// GetNodeKeyByPath expects; an empty index list yields an empty string.
        /// </summary>
        private string GetNodeKeyByPath(GuiTree tree, TreeNodeParams nodeParams)
        {
            logger.Info("FindTreeNode: search by path. params: " + nodeParams.ToString());
            string path = "";
            string pathSeparator = "";
            foreach (var nodeIndex in nodeParams.path)
            {
                path = path + pathSeparator + Conversions.ToString(nodeIndex);
                pathSeparator = "\\";
            }

            return tree.GetNodeKeyByPath(path);
        }

        /// <summary>
        /// Looks the recorded text up in the tree map stored in currentScreenMap under this tree's
        /// id. When several nodes carry that text the first key is taken, so duplicates resolve to
        /// whichever the map lists first. A missing map or tree entry gives null, and any exception
        /// is logged and also gives null.
        /// </summary>
        private string FindTreeNodeByTreeMap(TreeNodeParams nodeParams, GuiTree tree)
        {
            string nodeKey = null;
            try
            {
                if (currentScreenMap != null && currentScreenMap.trees.ContainsKey(tree.Id))
                {
                    logger.Info("FindTreeNode: search by tree-map. params: " + nodeParams.ToString());
                    TreeMap currTreeMap = currentScreenMap.trees[tree.Id];
                    string text = nodeParams.text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        List<string> foundKeys = currTreeMap.GetNodeKeys(text);
                        if (foundKeys != null && foundKeys.Count > 0)
                        {
                            if (foundKeys.Count == 1)
                            {
                                nodeKey = foundKeys[0];
                                logger.Info("Found single nodeKey " + nodeKey + " with text '" + text +
                                            "' in tree map");
                            }
                            else
                            {
                                nodeKey = foundKeys[0];
                                logger.Info("Found " + Conversions.ToString(foundKeys.Count) +
                                            " nodeKeys in tree map. take nodekey " + nodeKey + " with text '" + text +
                                            "' in tree map");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException(
                    "Error in FindTreeNode: search by tree-map. params: " + nodeParams.ToString(), e);
            }

            return nodeKey;
        }

        /// <summary>
        /// Tests at most 100 nodes forward from baseNode with GetNextNodeKey and, if still
        /// unmatched, up to 100 backward with GetPreviousNodeKey, starting at baseNode again, so
        /// baseNode is tested in both passes. A navigation exception ends that direction by setting
        /// the current key to null, other exceptions are logged, and null is returned when nothing
        /// matched.
        /// </summary>
        private string FindTreeNodeInSiblings(TreeNodeParams nodeParams, GuiTree tree, string baseNode)
        {
            logger.Info("FindTreeNode: search in siblings. params: " + nodeParams.ToString() + ". baseNode = " +
                        baseNode);
            string nodeKey = null;
            bool matched = false;
            try
            {
                int searchCnt = 0;
                string currNode = baseNode;
                while (!matched & !string.IsNullOrEmpty(currNode) & searchCnt < TREE_SEARCH_LIMIT)
                {
                    matched = CheckIfNodeMatched(nodeParams, tree, currNode);
                    if (matched)
                    {
                        nodeKey = currNode;
                        break;
                    }
                    else
                    {
                        try
                        {
                            currNode = tree.GetNextNodeKey(currNode);
                        }
                        catch (Exception)
                        {
                            currNode = null;
                        }
                    }

                    searchCnt = checked(searchCnt + 1);
                }

                currNode = baseNode;
                searchCnt = 0;
                while (!matched & !string.IsNullOrEmpty(currNode) & searchCnt < TREE_SEARCH_LIMIT)
                {
                    matched = CheckIfNodeMatched(nodeParams, tree, currNode);
                    if (matched)
                    {
                        nodeKey = currNode;
                        break;
                    }
                    else
                    {
                        try
                        {
                            currNode = tree.GetPreviousNodeKey(currNode);
                        }
                        catch (Exception)
                        {
                            currNode = null;
                        }
                    }

                    searchCnt = checked(searchCnt + 1);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException(
                    "Error in FindTreeNode: search in siblings. params: " + nodeParams.ToString() + ". baseNode = " +
                    baseNode, e);
            }

            logger.Info("FindTreeNode: result is " + nodeKey + ". params: " + nodeParams.ToString() +
                        ". baseNode = " + baseNode);
            return nodeKey;
        }

        /// <summary>
        /// Searches inward from both ends of baseNode's level: the parent's first and last children
        /// are located by path (parentPath\1 and parentPath\count, or "1" and the root count when
        /// baseNode has no parent). Each round checks the last candidate, then the first, then
        /// steps last backward and first forward. Example: parent path "2" with 5 children starts
        /// at "2\5" and "2\1". At most 100 rounds run, and a candidate that became null is skipped
        /// in later rounds.
        /// </summary>
        private string FindTreeNodeCorrelated(TreeNodeParams nodeParams, GuiTree tree, string baseNode)
        {
            logger.Info("FindTreeNode: search in top and bottom of node hierarchy. params: " + nodeParams.ToString() +
                        ". baseNode = " + baseNode);
            string nodeKey = null;
            bool matched = false;
            try
            {
                int searchCnt = 0;
                string parentNode = tree.GetParent(baseNode);
                string lastPath = "";
                string firstPath = "";
                string childrenCnt = "";
                if (!string.IsNullOrEmpty(parentNode))
                {
                    string parentPath = tree.GetNodePathByKey(parentNode);
                    lastPath = parentPath + "\\";
                    firstPath = parentPath + "\\";
                    childrenCnt = Conversions.ToString(tree.GetNodeChildrenCount(parentNode));
                }
                else
                {
                    childrenCnt = Conversions.ToString(tree.GetNodeChildrenCountByPath(""));
                }

                lastPath = lastPath + childrenCnt;
                firstPath = firstPath + Conversions.ToString(1);
                string lastNode = tree.GetNodeKeyByPath(lastPath);
                string firstNode = tree.GetNodeKeyByPath(firstPath);
                while (!matched && searchCnt < TREE_SEARCH_LIMIT)
                {
                    if (!string.IsNullOrEmpty(lastNode))
                    {
                        matched = CheckIfNodeMatched(nodeParams, tree, lastNode);
                        if (matched)
                        {
                            nodeKey = lastNode;
                            break;
                        }
                    }

                    if (!matched)
                    {
                        if (!string.IsNullOrEmpty(firstNode))
                        {
                            matched = CheckIfNodeMatched(nodeParams, tree, firstNode);
                            if (matched)
                            {
                                nodeKey = firstNode;
                                break;
                            }
                        }

                        try
                        {
                            lastNode = tree.GetPreviousNodeKey(lastNode);
                        }
                        catch (Exception)
                        {
                            lastNode = null;
                        }

                        try
                        {
                            firstNode = tree.GetNextNodeKey(firstNode);
                        }
                        catch (Exception)
                        {
                            firstNode = null;
                        }
                    }

                    searchCnt = checked(searchCnt + 1);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException(
                    "Error in FindTreeNode: search in first & last. params: " + nodeParams.ToString() +
                    ". baseNode = " + baseNode, e);
            }

            logger.Info("FindTreeNode: result is " + nodeKey + ". params: " + nodeParams.ToString() +
                        ". baseNode = " + baseNode);
            return nodeKey;
        }

        /// <summary>
        /// The node's text comes from GetNodeTextByKey or, when that is empty, from its first item.
        /// When both texts are non-empty they must be equal, compared case-sensitively; when
        /// exactly one is empty there is no match; when both are empty the node matches.
        /// </summary>
        private bool CheckIfNodeMatched(TreeNodeParams nodeParams, GuiTree tree, string nodeKey)
        {
            bool isMatched = true;
            string currNodeText = tree.GetNodeTextByKey(nodeKey);
            if (string.IsNullOrEmpty(currNodeText))
            {
                currNodeText = GetTreeNodeFirstItemText(tree, nodeKey);
            }

            if (!string.IsNullOrEmpty(currNodeText) & !string.IsNullOrEmpty(nodeParams.text))
            {
                if (!string.Equals(currNodeText, nodeParams.text))
                {
                    isMatched = false;
                }
            }
            else if (string.IsNullOrEmpty(currNodeText) ^ string.IsNullOrEmpty(nodeParams.text))
            {
                isMatched = false;
            }

            logger.Info("match result is " + Conversions.ToString(isMatched) + " for: " + nodeKey + " vs " +
                        nodeParams.ToString());
            return isMatched;
        }

        /// <summary>
        /// Column trees use the first name from GetColumnNames, and list trees the item named "1"
        /// when the node has any items; other tree types, or missing columns or items, give null.
        /// </summary>
        private string GetTreeNodeFirstItemText(GuiTree tree, string nodeKey)
        {
            string nodeText = null;
            if (tree.GetTreeType() == COLUMN_TREE)
            {
                var colNames = (GuiCollection) tree.GetColumnNames();
                if (colNames.Count > 0)
                {
                    string colName = Conversions.ToString(colNames.Item(0));
                    if (!string.IsNullOrEmpty(colName))
                    {
                        nodeText = tree.GetItemText(nodeKey, colName);
                    }
                }
            }
            else if (tree.GetTreeType() == LIST_TREE)
            {
                if (tree.GetListTreeNodeItemCount(nodeKey) > 0)
                {
                    string colName = "1";
                    nodeText = tree.GetItemText(nodeKey, colName);
                }
            }

            return nodeText;
        }

        /// <summary>
        /// Maps a recorded method name (case-insensitive) onto the matching GuiTree call for
        /// nodeKey. Item commands take the item name from params[1], and ChangeCheckbox takes its
        /// state from params[2] through bool.Parse, which accepts "true" or "false" in any case and
        /// throws FormatException otherwise. Column, header, key and context-menu commands read
        /// params[0] and ignore nodeKey. Unknown names return false.
        /// </summary>
        private bool RunTreeCommand(string method, List<string> @params, GuiTree tree, string nodeKey)
        {
            bool ret = false;
            if (string.Equals("ExpandNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.ExpandNode(nodeKey);
                ret = true;
            }
            else if (string.Equals("DoubleClickNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.DoubleClickNode(nodeKey);
                ret = true;
            }
            else if (string.Equals("NodeContextMenu", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.NodeContextMenu(nodeKey);
                ret = true;
            }
            else if (string.Equals("SelectNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.SelectNode(nodeKey);
                ret = true;
            }
            else if (string.Equals("SelectedNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.SelectedNode = nodeKey;
                ret = true;
            }
            else if (string.Equals("TopNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.TopNode = nodeKey;
                ret = true;
            }
            else if (string.Equals("UnselectNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.UnselectNode(nodeKey);
                ret = true;
            }
            else if (string.Equals("CollapseNode", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.CollapseNode(nodeKey);
                ret = true;
            }
            else if (string.Equals("PressButton", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.PressButton(nodeKey, @params[1]);
                ret = true;
            }
            else if (string.Equals("ChangeCheckbox", method, StringComparison.CurrentCultureIgnoreCase))
            {
                bool check = bool.Parse(@params[2]);
                tree.ChangeCheckbox(nodeKey, @params[1], check);
                ret = true;
            }
            else if (string.Equals("ItemContextMenu", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.ItemContextMenu(nodeKey, @params[1]);
                ret = true;
            }
            else if (string.Equals("DoubleClickItem", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.DoubleClickItem(nodeKey, @params[1]);
                ret = true;
            }
            else if (string.Equals("ClickLink", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.ClickLink(nodeKey, @params[1]);
                ret = true;
            }
            else if (string.Equals("EnsureVisibleHorizontalItem", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.EnsureVisibleHorizontalItem(nodeKey, @params[1]);
                ret = true;
            }
            else if (string.Equals("UnselectColumn", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.UnselectColumn(@params[0]);
                ret = true;
            }
            else if (string.Equals("SelectItem", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.SelectItem(nodeKey, @params[1]);
                ret = true;
            }
            else if (string.Equals("PressHeader", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.PressHeader(@params[0]);
                ret = true;
            }
            else if (string.Equals("PressKey", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.PressKey(@params[0]);
                ret = true;
            }
            else if (string.Equals("HeaderContextMenu", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.HeaderContextMenu(@params[0]);
                ret = true;
            }
            else if (string.Equals("UnselectAll", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.UnselectAll();
                ret = true;
            }
            else if (string.Equals("DefaultContextMenu", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.DefaultContextMenu();
                ret = true;
            }
            else if (string.Equals("SelectContextMenuItem", method, StringComparison.CurrentCultureIgnoreCase))
            {
                tree.SelectContextMenuItem(@params[0]);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Raises InputNotFoundException instead of returning null, so the tree methods above rely
        /// on this for the not-found case.
        /// </summary>
        private GuiTree FindTree(string treeId)
        {
            var tree = (GuiTree) FindComponentByOriginalId(treeId);
            if (tree == null)
            {
                throw new InputNotFoundException();
            }

            return tree;
        }

        /**
 * this method will set the tab specified by tabName as a default tab if such
 * exists
 * 
 * 
 * @return - true indicating the tab was activated, false otherwise
 */
        public bool ActivateTab(string tabName)
        {
            // Searches a tab by name with type GUI_TAB through FindComponent (screen map first,
            // then name search) and selects it unless it is already its strip's selected tab.
            // Returns false for a null name, an unfound tab, or any exception, which is swallowed;
            // the ProjectData calls reset the VB error state around it.
            ProjectData.ClearProjectError();

            try
            {

                if (tabName == null)
                {
                    return false;
                }

                List<int> tabTypes = new List<int>();
                GuiTab tabComp = null;
                tabTypes.Add(GUI_TAB);
                ComponentParams tabParams = new ComponentParams(tabName, tabTypes, null, null);
                tabComp = (GuiTab) FindComponent(tabParams);
                if (tabComp == null)
                {
                    return false;
                }

                SelectTab(tabComp);
                return true;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
                return false;
            }
        }

        /**
* this method will retrieve the value of a @field on session.
* 
* 
* @return - the field value; InputNotFoundException is thrown if the field cannot be found
*/
        public string GetFieldValue(FieldParams @params)
        {
            // Resolves the field through FindField's owner-table rules and formats its value by
            // control type; a null result becomes InputNotFoundException.
            GuiVComponent editor = (GuiVComponent) FindField(@params);
            if (editor == null)
            {
                throw new InputNotFoundException();
            }

            return GetFieldValue(editor);
        }

        /**
 * this method will set field background to 'highlighted color'
 * 
 * @param params
 *            - the parameters of the field
 */
        public void HighlightField(FieldParams @params)
        {
            // Switches the scripting visualization of the field on with Visualize(true);
            // UnHighlightField switches it off with false.
            ISapControlTarget editor = (ISapControlTarget) (GuiVComponent) FindField(@params);
            if (editor == null)
            {
                throw new InputNotFoundException();
            }

            editor.Visualize(true, RuntimeHelpers.GetObjectValue(Missing.Value));
        }


        /**
 * this method will set the focus on the field.
 * 
 * @param params
 *            - the parameters of the field
 */

        public void SetFocusToField(FieldParams @params)
        {
            GuiVComponent editor = (GuiVComponent) FindField(@params);
            if (editor == null)
            {
                throw new InputNotFoundException();
            }

            editor.SetFocus();
        }

        /**
 * this method will search for the technical name and press it.
 * 
 * 
 * @return - true if succeeded, false otherwise
 */
        public bool RunCommandByTechnicalName(string technicalName, string componentType)
        {
            // Looks the component up by name and type string in the active window of the session
            // field. Only buttons are pressed; any other result, including null, is logged as an
            // unknown type and returns false.
            bool ret = false;
            GuiComponent component = FindComponentByNameAndType(technicalName, componentType);
            if (component is GuiButton)
            {
                ((GuiButton) component).Press();
                ret = true;
            }
            else
            {
                logger.Error("Unknown technical component type: " + componentType);
            }

            return ret;
        }

        
        /**
 * this method will press a button of a cell.
 * 
 * 
 * @return - true if succeeded, false otherwise
 */
        public bool PressButtonOnCell(FieldParams @params, string okCode)
        {
            // Presses the resolved field only when it is a GuiButton; any other control type
            // returns false, and a missing field raises InputNotFoundException.
            bool ret = false;
            GuiVComponent field = (GuiVComponent) FindField(@params);
            if (field == null)
            {
                throw new InputNotFoundException();
            }

            if (field is GuiButton)
            {
                ((GuiButton) field).Press();
                ret = true;
            }

            return ret;
        }

        /**
 * this method will set the focus on the component.
 * 
 * @param # id
 *          - the id of the component
 */

        public void SetFocusToControl(string id)
        {
            GuiVComponent editor = null;
            editor = (GuiVComponent) FindComponentByOriginalId(id);
            if (editor == null)
            {
                throw new InputNotFoundException();
            }

            editor.SetFocus();
        }

        /**
 * this method will fill rows to select/unselect in a given table
 * 
 * @param # selection
 *          - a mapping between the rows indexes to select/unselect: (key = row
 *          index, value = true for selection, false for un-select)
 * 
 * @return - true if succeeded, false otherwise
 */
        public bool SelectRowsInTable(ComponentParams tableParams, SortedDictionary<long, TableRowParams> selectedRowsData,
            Dictionary<int, bool> selection)
        {
            // selection keys are 1-based row numbers, so key 3 addresses row index 2, and
            // selectRow maps back with index + 1. Rows already found while another row was being
            // searched are skipped, and lastIndexSearched carries over so later searches continue
            // where earlier ones stopped. Returns true when at least as many rows were found as
            // requested, false when fewer were.
            bool ret = false;
            var foundRows = new List<int>();
            int lastIndexSearched = 0;
            foreach (int rowIndex in selection.Keys)
            {
                var row = checked(rowIndex - 1);
                if (foundRows.Contains(row))
                {
                    continue;
                }

                findRowInTable((TableParams) tableParams, selectedRowsData, row, foundRows, selection,
                    ref lastIndexSearched);
            }

            if (foundRows.Count == selection.Count)
            {
                ret = true;
            }
            else if (foundRows.Count > selection.Count)
            {
                ret = true;
                logger.Warn(
                    "somehow we selected/unselect more table rows than expected. probably due to a mixture select by index/value");
            }

            return ret;
        }

        /// <summary>
        /// Handles one row index. Within the row count, the table is scrolled to it and the row is
        /// either checked against its recorded data (and searched for when it no longer matches)
        /// or, when no data was recorded, selected as it stands. Beyond the row count, only the
        /// backward window is searched by data, and without recorded data nothing happens.
        /// </summary>
        private void findRowInTable(TableParams tableParams,
            SortedDictionary<long, TableRowParams> selectedRowsData, int rowIndex, List<int> foundRows,
            Dictionary<int, bool> selection, ref int lastIndexSearched)
        {
            GuiTableControl table = null;

            table = (GuiTableControl) FindComponent(tableParams);
            if (table == null)
            {
                throw new InputNotFoundException();
            }

            GuiTableRow tableRow = null;
            TableRowParams row = null;
            selectedRowsData.TryGetValue(rowIndex, out row);
            if (rowIndex < table.RowCount)
            {
                table = setTableScrollPosition(table, tableParams, rowIndex);
                tableRow = table.GetAbsoluteRow(rowIndex);
                // 1 - find & select the original known row
                // then select the row according to the table selection mode
                // first we'll try to search for the location in the original row
                if (row != null)
                {
                    findTableRowByData(tableParams, tableRow, row, rowIndex, selectedRowsData, foundRows, selection,
                        ref lastIndexSearched);
                }
                else
                {
                    // row was NOT changed - just select it as is
                    selectRow(tableRow, rowIndex, selection);
                    foundRows.Add(rowIndex);
                }
            }
            // if the row index was deleted (not an index shift), than we'll try to locate the row by data (search backwards)
            else
            {
                if (row != null)
                {
                    searchBackwardRowInTable(tableParams, row, rowIndex, selectedRowsData, foundRows, selection,
                        ref lastIndexSearched);
                }
            }
        }

        /**
* if we'll find the data match we'll select it (then we'll not keep searching
*/
        private void findTableRowByData(TableParams tableParams, SAPFEWSELib.GuiTableRow tableRow,
            TableRowParams rowParams, int rowIndex, SortedDictionary<long, TableRowParams> selectedRowsData,
            List<int> foundRows, Dictionary<int, bool> selection, ref int lastIndexSearched)
        {
            // The row at its recorded position is selected when its cells still match; otherwise
            // the backward and then the forward window around it are searched.
            SAPFEWSELib.GuiTableRow foundRow = null;
            if (checkTableRowDataMatch(tableRow, rowParams))
            {
                foundRow = tableRow;
                selectRow(foundRow, rowIndex, selection);
                foundRows.Add(rowIndex);
            }
            else
            {
                searchRowInTable(tableParams, rowParams, rowIndex, selectedRowsData, foundRows, selection,
                    ref lastIndexSearched);
            }
        }

        /// <summary>
        /// The forward pass runs whenever the backward pass does not report success, and that pass
        /// reports success only once every recorded row has been found, so both passes usually run
        /// while rows are still missing.
        /// </summary>
        private void searchRowInTable(TableParams tableParams, TableRowParams rowParams,
            int rowIndex, SortedDictionary<long, TableRowParams> selectedRowsData,
            List<int> foundRows, Dictionary<int, bool> selection, ref int lastIndexSearched)
        {
            // 2 - try to search for it upwards, on finding a match select the row
            if (!(searchBackwardRowInTable(tableParams, rowParams, rowIndex, selectedRowsData, foundRows,
                selection, ref lastIndexSearched)))
            {
                // 3 check downwards, on finding a match select the row
                searchForwardRowInTable(tableParams, rowParams, rowIndex, selectedRowsData, foundRows, selection,
                    ref lastIndexSearched);
            }
        }

        /// <summary>
        /// Scans the window rowIndex - TableSearchLimit .. rowIndex in ascending order. Matching
        /// rows are selected, and each other scanned row is tested against the remaining recorded
        /// rows. If lastIndexSearched lies beyond the window's start, the window shifts up by the
        /// difference. Example: rowIndex 50, limit 20, lastIndexSearched 40 → 30..50 shifted by 10
        /// → 40..60. Indices below 0 or at or beyond RowCount are skipped. True only once the
        /// number found reaches the number of recorded rows.
        /// </summary>
        private bool searchBackwardRowInTable(TableParams tableParams,
            TableRowParams rowParams, int rowIndex, SortedDictionary<long, TableRowParams> selectedRowsData,
            List<int> foundRows, Dictionary<int, bool> selection, ref int lastIndexSearched)
        {
            GuiTableControl table = null;
            table = (GuiTableControl) FindComponent(tableParams);
            if (table == null)
            {
                throw new InputNotFoundException();
            }

            GuiTableRow foundRow = null;
            int firstSearchIndex = rowIndex;
            int lastSearchIndex = checked(firstSearchIndex - tableParams.TableSearchLimit);
            int adjustIndex = checked(lastIndexSearched - lastSearchIndex);
            
            if (adjustIndex > 0) // just for continuing the search from the right place
            {
                firstSearchIndex = checked(firstSearchIndex + adjustIndex);
                lastSearchIndex = checked(lastSearchIndex + adjustIndex);
            }

            bool isFound = false;
            foreach (var i in Enumerable.Range(lastSearchIndex, checked(firstSearchIndex - lastSearchIndex + 1)))
            {
                if (i > -1 & i < table.RowCount)
                {
                    // Progress is stored for each scanned row, matching or not, so the next row's
                    // search starts from here.
                    lastIndexSearched = i;
                    table = setTableScrollPosition(table, tableParams, i);
                    foundRow = table.GetAbsoluteRow(i);
                    if (checkTableRowDataMatch(foundRow, rowParams))
                    {
                        selectRow(foundRow, i, selection);
                        foundRows.Add(i);
                        if (foundRows.Count == selectedRowsData.Count)
                        {
                            isFound = true;
                            break;
                        }
                    }
                    else
                    {
                        checkTableRowDataMatchToOtherRows(foundRow, i, selectedRowsData, foundRows, selection);
                    }
                }
            }
            return isFound;
        }

        /// <summary>
        /// Scans rowIndex .. rowIndex + TableSearchLimit, shifted up by lastIndexSearched -
        /// rowIndex when an earlier search went further. Example: rowIndex 10, limit 20,
        /// lastIndexSearched 25 → 25..45. Rows at or beyond RowCount are skipped, and the scan
        /// stops once every recorded row has been found.
        /// </summary>
        private void searchForwardRowInTable(TableParams tableParams, TableRowParams rowParams,
            int rowIndex, SortedDictionary<long, TableRowParams> selectedRowsData,
            List<int> foundRows, Dictionary<int, bool> selection, ref int lastIndexSearched)
        {
            SAPFEWSELib.GuiTableControl table = null;
            table = (GuiTableControl) FindComponent(tableParams);
            if (table == null)
            {
                throw new InputNotFoundException();
            }

            SAPFEWSELib.GuiTableRow foundRow = null;
            int firstSearchIndex = rowIndex;
            int lastSearchIndex = checked(firstSearchIndex + tableParams.TableSearchLimit);
            int adjustIndex = checked(lastIndexSearched - firstSearchIndex);
            if (adjustIndex > 0) // just for continuing the search from the right place
            {
                firstSearchIndex = checked(firstSearchIndex + adjustIndex);
                lastSearchIndex = checked(lastSearchIndex + adjustIndex);
            }

            foreach (var i in Enumerable.Range(firstSearchIndex, checked(lastSearchIndex - firstSearchIndex + 1)))
            {
                if (i < table.RowCount)
                {
                    lastIndexSearched = i;
                    table = setTableScrollPosition(table, tableParams, i);
                    foundRow = table.GetAbsoluteRow(i);
                    if (checkTableRowDataMatch(foundRow, rowParams))
                    {
                        selectRow(foundRow, i, selection);
                        foundRows.Add(i);
                        if (foundRows.Count == selectedRowsData.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        checkTableRowDataMatchToOtherRows(foundRow, i, selectedRowsData, foundRows, selection);
                    }
                }
            }
        }

        /// <summary>
        /// A scanned row that did not match the row being searched may match another recorded row
        /// not yet found. The first such row is selected under its own key and the loop stops, so
        /// one table row satisfies at most one recorded row.
        /// </summary>
        private void checkTableRowDataMatchToOtherRows(SAPFEWSELib.GuiTableRow tableRow, int rowIndex,
            SortedDictionary<long, TableRowParams> selectedRowsData, List<int> foundRows,
            Dictionary<int, bool> selection)
        {
            foreach (var key in selectedRowsData.Keys)
            {
                if (key != rowIndex && !(foundRows.Contains(checked((int) key))))
                {
                    TableRowParams row = null;
                    selectedRowsData.TryGetValue(key, out row);
                    if (checkTableRowDataMatch(tableRow, row))
                    {
                        selectRow(tableRow, key, selection);
                        foundRows.Add(checked((int) key));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The wanted state is looked up under index + 1 because selection is keyed by 1-based row
        /// number. An index without an entry reads as false, so that row ends up unselected; the
        /// property is written only when it differs.
        /// </summary>
        private void selectRow(SAPFEWSELib.GuiTableRow tableRow, long index, Dictionary<int, bool> selection)
        {
            bool selected;
            selection.TryGetValue(checked((int) (index + 1)), out selected);
            if (tableRow.Selected != selected)
            {
                tableRow.Selected = selected;
            }
        }

        /// <summary>
        /// Returns the absolute row, scrolling first when it lies outside the visible window, and
        /// null when the index is at or beyond RowCount. The window test treats the last visible
        /// row as outside: with scroll position 10 and 8 visible rows, rows 10..16 are read in
        /// place, while 17 scrolls to Minimum + 17. After scrolling the table is looked up again.
        /// </summary>
        private SAPFEWSELib.GuiTableRow GetTableRow(TableParams tableParams, int rowIndex)
        {
            SAPFEWSELib.GuiTableControl table = null;

            table = (GuiTableControl) FindComponent(tableParams);
            if (table == null)
            {
                throw new InputNotFoundException();
            }

            SAPFEWSELib.GuiTableRow tableRow = null;
            if (rowIndex < table.RowCount)
            {
                if (table.VerticalScrollbar != null)
                {
                    int minRowIndex = table.VerticalScrollbar.Position;
                    int maxRowIndex = checked(minRowIndex + table.VisibleRowCount - 1);
                    if (rowIndex < minRowIndex | rowIndex >= maxRowIndex)
                    {
                        table.VerticalScrollbar.Position = checked(table.VerticalScrollbar.Minimum + rowIndex);
                        table = (GuiTableControl) FindComponent(tableParams);
                    }
                }

                tableRow = table.GetAbsoluteRow(rowIndex);
            }

            return tableRow;
        }

        /// <summary>
        /// Same scroll rule as GetTableRow, but the possibly re-fetched table is returned so the
        /// caller continues with it.
        /// </summary>
        private SAPFEWSELib.GuiTableControl setTableScrollPosition(SAPFEWSELib.GuiTableControl table,
            TableParams tableParams, int rowIndex)
        {
            if (table.VerticalScrollbar != null)
            {
                int minRowIndex = table.VerticalScrollbar.Position;
                int maxRowIndex = checked(minRowIndex + table.VisibleRowCount - 1);
                if (rowIndex < minRowIndex | rowIndex >= maxRowIndex)
                {
                    table.VerticalScrollbar.Position = checked(table.VerticalScrollbar.Minimum + rowIndex);
                    table = (GuiTableControl) FindComponent(tableParams);
                }
            }

            return table;
        }

        /// <summary>
        /// A row matches only when every cell has a recorded value under the cell's Name; one cell
        /// without a recorded value fails the whole row, while date and time cells are skipped.
        /// Both sides pass through convertToComparisonFormat and are compared ordinally. Example:
        /// recorded "100 " matches a field showing "100". Because "True"/"False" become "" on both
        /// sides, a checkbox cell matches whatever its state.
        /// </summary>
        private bool checkTableRowDataMatch(SAPFEWSELib.GuiTableRow tableRow, TableRowParams rowParams)
        {
            bool ret;
            if (tableRow == null)
            {
                ret = false;
            }
            else
            {
                bool IsMatched = true;
                int loopTo = checked(tableRow.Count - 1);
                for (int i = 0; i <= loopTo; i = checked(i + 1))
                {
                    var editor = (GuiVComponent) tableRow.Item(i);
                    TableCellValueParams cellValue = null;
                    rowParams.Row.TryGetValue(editor.Name, out cellValue);
                    if (cellValue != null)
                    {
                        if (cellValue.IsDate | cellValue.IsTime)
                        {
                            continue;
                        }

                        string expectedValue = convertToComparisonFormat(cellValue.ColValue);
                        if (Operators.CompareString(convertToComparisonFormat(GetFieldValue(editor)), expectedValue, false) ==
                            0)
                        {
                            continue;
                        }

                        IsMatched = false;
                        break;
                    }

                    // Reached only when the cell had no recorded value.
                    IsMatched = false;
                    break;
                }

                ret = IsMatched;
            }

            return ret;
        }

        /**
* this method will trim the cell value string and convert boolean values to empty
* @param cellValue
* @return the value used for comparison
*/
        private string convertToComparisonFormat(string cellValue)
        {
            // Example: " 42 " → "42", "TRUE" or "false" → "", null → "".
            string ret;
            if (Information.IsNothing(cellValue))
            {
                ret = EMPTY_STRING;
            }
            else
            {
                cellValue = cellValue.Trim();
                if (cellValue.Equals("false", StringComparison.OrdinalIgnoreCase) |
                    cellValue.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    ret = EMPTY_STRING;
                }
                else
                {
                    ret = cellValue;
                }
            }

            return ret;
        }

        /**
 * this method will retrieve the field coordinates.
 * 
 * @param # params
 *          - the parameters of the field
 * 
 * @return - the field coordinates; InputNotFoundException is thrown if the field cannot be found
 */
        public ControlCoordinates GetFieldCoordinates(FieldParams @params)
        {
            // Screen rectangle of the field found through FindField, with IsHidden decided by
            // IsDisplayed; a null field raises InputNotFoundException.
            GuiVComponent component = null;
            component = (GuiVComponent)FindField(@params);

            if (component == null)
            {
                throw new InputNotFoundException();
            }

            return GetControlCoordinates(component);
        }

        private ControlCoordinates GetControlCoordinates(GuiVComponent control)
        {
            // The rectangle is taken straight from the control's size and screen position, and
            // IsDisplayed then sets IsHidden.
            ControlCoordinates pd = null;
            pd = new ControlCoordinates(control.Width, control.Height, control.ScreenLeft,
                control.ScreenTop);
            GetMainWindow();
            if (!IsDisplayed(control))
            {
                pd.IsHidden = true;
            }

            return pd;
        }

        /**
 * this method will return coordinates for a cell
 * 
 * @param # params
 *          - the table name, row index and column name of the cell
 * 
 * @return - the cell coordinates; InputNotFoundException is thrown if the grid view cannot be found
 */
        public ControlCoordinates GetGridViewCellCoordinates(TableCellParams @params)
        {
            // The rectangle from GetCellLeft/Top/Width/Height is relative to the grid. The cell
            // counts as visible when it starts at or after the first visible cell's left and top
            // and ends within the grid's width and height. Left and top are shifted by the grid's
            // screen position only after that test, e.g. a grid at screen left 200 and cell left
            // 30 give 230.
            GuiGridView gridView = FindGridView(@params.TableName);
            if (gridView == null)
            {
                throw new InputNotFoundException();
            }

            int left = gridView.GetCellLeft(checked((int)@params.RowIndex), @params.ColName);
            int top = gridView.GetCellTop(checked((int)@params.RowIndex), @params.ColName);
            int width = gridView.GetCellWidth(checked((int) @params.RowIndex), @params.ColName);
            int height = gridView.GetCellHeight(checked((int) @params.RowIndex), @params.ColName);
            string persColumn = gridView.FirstVisibleColumn;
            int persRow = gridView.FirstVisibleRow;
            int persLeft = gridView.GetCellLeft(persRow, persColumn);
            int persTop = gridView.GetCellTop(persRow, persColumn);
            int persWidth = gridView.Width;
            int persHeight = gridView.Height;
            bool isHiddenCell = true;
            if (checked(((left >= persLeft) & (left + width <= persWidth)) & (top >= persTop)) &
                (top + height <= persHeight))
            {
                isHiddenCell = false;
            }

            left = checked(gridView.ScreenLeft + left);
            top = checked(gridView.ScreenTop + top);
            return new ControlCoordinates(width, height, left, top) { IsHidden = isHiddenCell };
        }

        /**
 * this method will retrieve the components' coordinates.
 * 
 * @param # id
 *          - the id of the component
 * 
 * @return - the component coordinates; InputNotFoundException is thrown if the component cannot be found
 */
        public ControlCoordinates GetControlCoordinates(string id)
        {
            // Same as the field variant, but the control is found by recorded id and rebased onto
            // the active window.
            GuiVComponent component = null;
            component = (GuiVComponent) FindComponentByOriginalId(id);

            if (component == null)
            {
                throw new InputNotFoundException();
            }

            return GetControlCoordinates(component);
        }

        /// <summary>
        /// Uses two tests. A hit test 3 pixels inside the control's top-left corner must return
        /// this control as its first entry, and the control's rectangle must lie inside the active
        /// window's. Example: a control at screen (100, 50) is hit-tested at (103, 53). A null
        /// control counts as displayed, and an exception returns whatever value had been reached,
        /// starting from true.
        /// </summary>
        private bool IsDisplayed(GuiVComponent control)
        {
            ProjectData.ClearProjectError();
            bool isDisplayed = false;
            try
            {
                isDisplayed = true;
                if (control != null)
                {
                    GuiSession ses = GetSession();
                    GuiCollection comps =
                        checked(((ISapSessionTarget) ses).FindByPosition(control.ScreenLeft + 3,
                            control.ScreenTop + 3,
                            false));
                    if (comps != null)
                    {
                        // we may have more than 1 control (if one top of the other):
                        // therefore we can't assume that iteam(0) is the control we're looking for!
                        string controlId = Conversions.ToString(comps.Item(0));
                        if (Operators.CompareString(control.Id, controlId, false) != 0)
                        {
                            isDisplayed = false;
                        }
                    }

                    // check that the active window is in 'active' width area
                    GuiFrameWindow activeWindow = ses.ActiveWindow;
                    if (isDisplayed &
                        !(activeWindow == null))
                    {
                        if (control.ScreenLeft >= activeWindow.ScreenLeft &
                            checked(control.ScreenLeft + control.Width <= activeWindow.ScreenLeft + activeWindow.Width))
                        {
                        }
                        else
                        {
                            isDisplayed = false;
                        }

                        // check that the active window is in 'active' height area
                        if (control.ScreenTop >= activeWindow.ScreenTop &
                            checked(control.ScreenTop + control.Height <= activeWindow.ScreenTop + activeWindow.Height))
                        {
                        }
                        else
                        {
                            isDisplayed = false;
                        }
                    }
                }

                return isDisplayed;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
                return isDisplayed;
            }
        }

        /// <summary>
        /// Container bounds are read late-bound (ScreenLeft, ScreenTop, Width, Height). A top-left
        /// corner outside the container marks the coordinates hidden; otherwise a control reaching
        /// past the right edge has its width clipped, or, only if the width fits, one reaching past
        /// the bottom has its height clipped. Example: container right 500, control left 450 and
        /// width 100 → width 50.
        /// </summary>
        private void CheckIfOutOfContainer(GuiVComponent control, GuiContainer container,
            ControlCoordinates coordinates)
        {
            object containerLeft = NewLateBinding.LateGet(container, null, "ScreenLeft", new object[0], null, null, null);
            object containerTop = NewLateBinding.LateGet(container, null, "ScreenTop", new object[0], null, null, null);
            object containerRight = Operators.AddObject(containerLeft,
                NewLateBinding.LateGet(container, null, "Width", new object[0], null, null, null));
            object containerBottom = Operators.AddObject(containerTop,
                NewLateBinding.LateGet(container, null, "Height", new object[0], null, null, null));

            if (Operators.ConditionalCompareObjectGreater(control.ScreenLeft, containerRight, false))
            {
                coordinates.IsHidden = true;
            }
            else if (Operators.ConditionalCompareObjectLess(control.ScreenLeft, containerLeft, false))
            {
                coordinates.IsHidden = true;
            }
            else if (Operators.ConditionalCompareObjectGreater(control.ScreenTop, containerBottom, false))
            {
                coordinates.IsHidden = true;
            }
            else if (Operators.ConditionalCompareObjectLess(control.ScreenTop, containerTop, false))
            {
                coordinates.IsHidden = true;
            }

            if (!coordinates.IsHidden)
            {
                if (Operators.ConditionalCompareObjectGreater(checked(control.ScreenLeft + control.Width),
                    containerRight, false))
                {
                    coordinates.Width =
                        Conversions.ToInteger(Operators.SubtractObject(containerRight, control.ScreenLeft));
                }
                else if (Operators.ConditionalCompareObjectGreater(checked(control.ScreenTop + control.Height),
                    containerBottom, false))
                {
                    coordinates.Height =
                        Conversions.ToInteger(Operators.SubtractObject(containerBottom, control.ScreenTop));
                }
            }
        }

        /**
* this method will set back original field background
* 
* @param params
*            - the parameters of the field
*/
        public void UnHighlightField(FieldParams @params)
        {
            ISapControlTarget editor = (ISapControlTarget) (GuiVComponent) FindField(@params);
            if (editor == null)
            {
                throw new InputNotFoundException();
            }

            editor.Visualize(false, RuntimeHelpers.GetObjectValue(Missing.Value));
        }

        // try to locate a field by id, if failed, then try to find it using
        // name, sap type and sequence

        private GuiComponent FindField(FieldParams @params)
        {
            // Dispatches on the owning table. No owner table uses the general name/type search, an
            // ordinary table control takes the cell in row tableRowIndex, and a loop table takes
            // the field whose id carries that row. A null result is only logged here; callers
            // decide whether it is an error.
            TableParams tableParams = (TableParams) @params.ownerTable;
            GuiComponent field = null;
            logger.Debug("FindField: " + @params.ToString());
            if (tableParams == null)
            {
                field = FindComponent(@params);
            }
            else if (!tableParams.IsLoopTable)
            {
                field = FindFieldInTableControl(@params, tableParams);
            }
            // its a loop table
            else
            {
                field = FindFieldInLoopTable(@params, tableParams);
            }

            if (field != null)
            {
                logger.Debug("Field was found. params are: " + @params.ToString() + ", found field id=" + field.Id);
            }
            else
            {
                logger.Warn("cannot find field. params are: " + @params.ToString());
            }

            return field;
        }

        /// <summary>
        /// Reads the absolute row, scrolling as needed, and returns the first cell whose Name
        /// equals params.name exactly and whose type number is in sapTypes; null when the row is
        /// past the end or no cell fits.
        /// </summary>
        private GuiComponent FindFieldInTableControl(FieldParams @params, TableParams tableParams)
        {
            GuiComponent ret = null;
            SAPFEWSELib.GuiTableRow tableRow = GetTableRow(tableParams, @params.tableRowIndex);

            if (tableRow != null)
            {
                int loopTo = checked(tableRow.Count - 1);
                for (int i = 0; i <= loopTo; i = checked(i + 1))
                {
                    GuiComponent comp = tableRow.Item(i);
                    if ((Operators.CompareString(comp.Name, @params.name, false) == 0) &
                        @params.sapTypes.Contains(comp.TypeAsNumber))
                    {
                        ret = comp;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Each container found for the loop table is searched by name for every type, and a
        /// candidate is kept when the row number in the last "[row,column]" part of its id equals
        /// tableRowIndex. Example: an id ending "txtF[3,7]" gives row 3. The search stops at the
        /// first hit, and an id with no comma in that part makes Substring throw.
        /// </summary>
        private GuiComponent FindFieldInLoopTable(FieldParams @params, TableParams tableParams)
        {
            GuiComponent field = null;
            var foundComps = FindComponents(tableParams, false);
            foreach (GuiVContainer container in foundComps)
            {
                if (container != null)
                {
                    foreach (var sapType in @params.sapTypes)
                    {
                        GuiComponentCollection foundFields = container.FindAllByNameEx(@params.name, sapType);
                        if (foundFields != null && foundFields.Count > 0)
                        {
                            foreach (GuiComponent currField in foundFields)
                            {
                                var posPart = currField.Id.Substring(currField.Id.LastIndexOf("["));
                                var rowPartStr = posPart.Substring(1, checked(posPart.IndexOf(",") - 1));
                                var rowIndex = int.Parse(rowPartStr);
                                if (@params.tableRowIndex == rowIndex)
                                {
                                    field = currField;
                                    break;
                                }
                            }
                        }

                        if (field != null)
                        {
                            break;
                        }
                    }
                }

                if (field != null)
                {
                    break;
                }
            }

            return field;
        }

        /// <summary>
        /// A single candidate, or no recorded id to choose by, returns the first candidate. With
        /// several candidates and a recorded id, the id is rebased onto the active window and only
        /// an exact id match is returned; if none matches, null comes back even though candidates
        /// exist.
        /// </summary>
        private GuiComponent FindComponent(ComponentParams @params)
        {
            GuiComponent ret = null;
            ArrayList compsFound = new ArrayList();
            compsFound = FindComponents(@params, false);
            if (compsFound != null && compsFound.Count > 0)
            {
                if (compsFound.Count == 1 || @params.id == null)
                {
                    ret = (GuiComponent) compsFound[0];
                }
                else if (compsFound.Count > 1 && @params.id != null)
                {
                    var window = GetSession().ActiveWindow;
                    string convertedId = ConvertId(@params.id, window.Id);
                    foreach (GuiComponent currComp in compsFound)
                    {
                        if (currComp.Id.Equals(convertedId))
                        {
                            ret = currComp;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /**
* Find component by provided parameters
* @param params
* @param isSingleResult
* @return
*/
        private ArrayList FindComponents(ComponentParams @params, bool isSingleResult)
        {
            // 1 - search by screen map in active window
            var window = GetSession().ActiveWindow;
            // Collects candidates in two stages: the screen map first, then, only if that yields
            // nothing, a name-and-type search. The name search walks params.containers down from
            // the active window, each name needing exactly one match, and stops at the first
            // missing or ambiguous name, keeping the last container reached. It searches that
            // container and, failing that, the whole window, adding at most one component.
            var compsFound = new ArrayList();
            GuiComponent compFound;
            if (isSingleResult)
            {
                compFound = FindComponentByScreenMap(window, @params);
                if (compFound != null)
                {
                    compsFound.Add(compFound);
                }
            }
            else
            {
                compsFound.AddRange(FindComponentsByScreenMap(window, @params, false));
            }

            // 2 - search by procedure - only when needed (searching by screen map has failed)
            // this method will search for an component in the main window, and inside
            // loop containers.
            // if no component was found, the component will be considered to be
            // within a table control.

            GuiComponent foundComp;
            if (compsFound == null || compsFound.Count == 0)
            {
                logger.Debug("FindComponent - fallback, find component by name and type");
                GuiVContainer currContainer = (GuiVContainer) window;
                if (@params.containers != null)
                {
                    foreach (var container in @params.containers)
                    {
                        var foundContainer
                            = currContainer.FindAllByName(container, "GuiComponent");
                        if (foundContainer == null || foundContainer.Count != 1)
                        {
                            break;
                        }

                        currContainer = (GuiVContainer) foundContainer.Item(0);
                    }
                }

                logger.Debug("searching for component with name=" + @params.name + " in container with id=" +
                             currContainer.Id);
                foundComp = FindComponentInContainer(currContainer, @params.name, @params.sapTypes);
                // The whole window is searched again only when the container walk ended somewhere
                // other than the window itself, so the same container is not searched twice.
                if (foundComp == null & (Operators.CompareString(currContainer.Id, window.Id, false) != 0))
                {
                    logger.Info("searching for component with name=" + @params.name + " in window with id=" + window.Id);
                    foundComp =
                        FindComponentInContainer((GuiVContainer) window, @params.name, @params.sapTypes);
                }

                if (foundComp != null)
                {
                    compsFound.Add(foundComp);
                }
            }

            return compsFound;
        }

        /// <summary>
        /// Tries each type in sapTypes in order and looks only at the first component
        /// FindAllByNameEx returns for it; extra hits are logged and ignored. That first hit is
        /// accepted when its type number equals the searched type or the searched type is 2 or
        /// below; otherwise the mismatch is logged and the next type is tried.
        /// </summary>
        private GuiComponent FindComponentInContainer(GuiVContainer container, string name,
            List<int> sapTypes)
        {
            GuiComponent foundComp = null;
            foreach (var currType in sapTypes)
            {
                GuiComponentCollection foundComps = container.FindAllByNameEx(name, currType);
                if (foundComps != null && foundComps.Count > 0)
                {
                    if (foundComps.Count > 1)
                    {
                        logger.Warn("FindComponent: " + Conversions.ToString(foundComps.Count) +
                                    " components were found (the first will be used) with name=" + name +
                                    ", sapType=" + Conversions.ToString(currType));
                    }

                    GuiComponent currComp = foundComps.Item(0);
                    if (currComp.TypeAsNumber == currType | currType <= 2)
                    {
                        // type=GuiComponent means the user didn't select type
                        logger.Debug("Find component result: id=" + currComp.Id);
                        foundComp = currComp;
                        break;
                    }
                    else
                    {
                        logger.Warn("ignoring found component: finding a component with another type. foundType=" +
                                    Conversions.ToString(currComp.TypeAsNumber) + ", searchedType=" +
                                    Conversions.ToString(currType));
                    }
                }
                else
                {
                    logger.Debug("no component found with name=" + name + ", sapType=" + Conversions.ToString(currType));
                }
            }

            return foundComp;
        }

        /// <summary>
        /// Single-result wrapper: the screen-map search in single mode returns at most one
        /// component.
        /// </summary>
        private GuiComponent FindComponentByScreenMap(GuiFrameWindow window, ComponentParams @params)
        {
            GuiComponent ret = null;
            ArrayList compsFound = new ArrayList();
            compsFound.AddRange(FindComponentsByScreenMap(window, @params, true));
            if (compsFound.Count != 0)
            {
                ret = (GuiComponent) compsFound[0];
            }

            return ret;
        }

        /// <summary>
        /// Names become ids through currentScreenMap, then components through FindById on the
        /// window; types up to 2 look up by name only. In single-result mode exactly one id is
        /// needed: when its component is found the search ends, when it is missing the next type is
        /// tried, and several ids cancel the search with no result. Otherwise every resolved id of
        /// every type is collected, so duplicates across types are possible. An exception yields an
        /// empty list in single mode and the partial list otherwise.
        /// </summary>
        private ArrayList FindComponentsByScreenMap(GuiFrameWindow window, ComponentParams @params,
            bool isSingleResult)
        {
            GuiComponent ret = null;
            ArrayList compsFound = new ArrayList();
            try
            {
                if (currentScreenMap != null)
                {
                    foreach (var sapType in @params.sapTypes)
                    {
                        List<string> foundIds = null;
                        if (sapType <= 2)
                        {
                            foundIds = currentScreenMap.GetIdsByName(@params.name);
                        }
                        else
                        {
                            foundIds = currentScreenMap.GetIdsByNameAndType(@params.name, sapType);
                        }

                        if (foundIds != null & isSingleResult)
                        {
                            if (foundIds.Count == 1)
                            {
                                string componentId = foundIds[0];
                                ret = (GuiComponent) ((ISapWindowTarget) window).FindById(componentId,
                                    RuntimeHelpers.GetObjectValue(Missing.Value));
                                if (ret != null)
                                {
                                    logger.Debug("Component was found by id. result: id=" + ret.Id);
                                    break;
                                }

                                continue;
                            }

                            logger.Debug("Multiple (" + Conversions.ToString(foundIds.Count) +
                                         ") ids were found in screenMap. search in screen map is canceled");
                            break;
                        }

                        if (foundIds != null)
                        {
                            foreach (var foundId in foundIds)
                            {
                                GuiComponent currComp
                                    = (GuiComponent) ((ISapWindowTarget) window).FindById(foundId,
                                        RuntimeHelpers.GetObjectValue(Missing.Value));
                                if (currComp != null)
                                {
                                    compsFound.Add(currComp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error while searching component by screen-map", e);
                ret = null;
            }

            if (isSingleResult)
            {
                compsFound.Clear();
                if (ret != null)
                {
                    compsFound.Add(ret);
                }
            }

            return compsFound;
        }

        /// <summary>
        /// Uses the id exactly as given, without ConvertId, so it must already be a full id valid
        /// for the active window; null when there is no active window.
        /// </summary>
        private GuiComponent FindComponentById(string id)
        {
            GuiFrameWindow window = GetSession().ActiveWindow;
            GuiComponent comp = null;
            if (window != null)
            {
                comp = (GuiComponent) ((ISapWindowTarget) window).FindById(id,
                    RuntimeHelpers.GetObjectValue(Missing.Value));
            }

            return comp;
        }

        /// <summary>
        /// The id is read before the release so the error log can name the component, and the
        /// caller's reference is nulled in finally whether or not the release succeeded.
        /// </summary>
        private void Release(ref GuiComponent comp)
        {
            if (comp != null)
            {
                string id = comp.Id;
                try
                {
                    Marshal.ReleaseComObject(comp);
                }
                catch (Exception exception)
                {
                    ProjectData.SetProjectError(exception);
                    logger.ErrorException("Error while releasing COM object. id=" + id, exception);
                    ProjectData.ClearProjectError();
                }
                finally
                {
                    comp = null;
                }
            }
        }

        /// <summary>
        /// Walks up Parent to the nearest enclosing GuiTab and selects it through SelectTab; with
        /// no tab above, SelectTab receives null and does nothing. Exceptions are swallowed.
        /// </summary>
        private void SelectComponentTab(GuiComponent component)
        {
            ProjectData.ClearProjectError();
            try
            {
                if (component != null)
                {
                    GuiComponent parent = null;
                    GuiTab containerTab = null;
                    parent = (GuiComponent) component.Parent;
                    while (parent != null)
                    {
                        if (parent is GuiTab)
                        {
                            containerTab = (GuiTab) parent;
                            break;
                        }

                        parent = (GuiComponent) parent.Parent;
                    }

                    this.SelectTab(containerTab);
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Selects the tab only when its strip reports a different tab as selected, so an already
        /// selected tab is not selected again; a tab with no strip found above it is selected
        /// unconditionally. Exceptions are swallowed.
        /// </summary>
        private void SelectTab(GuiTab tab)
        {
            ProjectData.ClearProjectError();
            try
            {
                if (tab != null)
                {
                    GuiTabStrip tabStrip = null;
                    tabStrip = GetParentTabStrip((GuiVComponent) tab);
                    if (tabStrip != null)
                    {
                        if (Operators.CompareString(tab.Id, tabStrip.SelectedTab.Id, false) != 0)
                        {
                            tab.Select();
                        }
                    }
                    else
                    {
                        tab.Select();
                    }
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// The first step uses Parent and later steps use ParentFrame; the walk ends at the first
        /// GuiTabStrip or when the chain yields null.
        /// </summary>
        private GuiTabStrip GetParentTabStrip(GuiVComponent control)
        {
            GuiTabStrip tabStrip = null;
            GuiVComponent parent = null;
            parent = (GuiVComponent) control.Parent;
            while (parent != null)
            {
                if (parent is GuiTabStrip)
                {
                    tabStrip = (GuiTabStrip) parent;
                    break;
                }
                else
                {
                    parent = (GuiVComponent) parent.ParentFrame;
                }
            }

            return tabStrip;
        }

        /// <summary>
        /// Walks ParentFrame upward from the control to the first enclosing GuiTab; null when none
        /// is found.
        /// </summary>
        private GuiTab GetParentTab(GuiVComponent control)
        {
            GuiTab tab = null;
            GuiVComponent parent = null;
            parent = (GuiVComponent) control.ParentFrame;
            while (parent != null)
            {
                if (parent is GuiTab)
                {
                    tab = (GuiTab) parent;
                    break;
                }
                else
                {
                    parent = (GuiVComponent) parent.ParentFrame;
                }
            }

            return tab;
        }

        /// <summary>
        /// True when the control sits in a tab that is not its strip's selected tab. The check
        /// recurses through strips nested in tabs, so a selected inner tab inside an unselected
        /// outer tab still gives true. Returns a boxed bool; a null control gives false, and an
        /// exception returns the value reached so far.
        /// </summary>
        private object IsInNonSelectedTab(GuiComponent control)
        {
            bool ret = default;
            ProjectData.ClearProjectError();
            try
            {
                if (control == null)
                {
                    return false;
                }

                ret = false;
                GuiTab tab = null;
                tab = GetParentTab((GuiVComponent) control);
                if (tab != null)
                {
                    GuiTabStrip tabStrip = null;
                    tabStrip = GetParentTabStrip((GuiVComponent) tab);
                    if (tabStrip != null)
                    {
                        string tabStripId = tabStrip.Id;
                        if (!string.Equals(tabStrip.SelectedTab.Id, tab.Id))
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = Conversions.ToBoolean(IsInNonSelectedTab((GuiComponent) tabStrip));
                        }
                    }
                }

                return ret;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
                return ret;
            }
        }

        /**
* this method sends a request by send an OkCode on the current session.
* 
* 
* @return - true indicating the send command was called, false if the session is
* null.
*/
        public bool SendCommand(string okCode)
        {
            // Sends the OK code after a length check that only logs problems, so the command is
            // sent whatever the check returns; false means no session was set.
            bool ret = false;
            GuiSession ses = null;
            ses = GetSession();
            if (ses != null)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("Before sending command " + okCode);

                validateCommandLength(okCode);

                ses.SendCommand(okCode);
                ret = true;
                if (logger.IsDebugEnabled)
                    logger.Debug("After sending command");
            }

            return ret;
        }


        /*
             * validate max size of commands and params see (TCodes section):
             * http://help.sap.com/saphelp_nw04/helpdata/en/e2/25bbbd040011d6b3a50050
             * 4f8f4942/frameset.htm
             */

        private bool validateCommandLength(string command)
        {
            // Checks the whole command against 500 characters and each parameter value against
            // 128. Parameters are the text after the first space, but only when that space comes
            // after position 1; that text is split on ';', and a value is whatever follows the
            // first '=' when that '=' comes after position 1. Example: "CMD A1=xyz;B2=q" yields
            // "A1=xyz" and "B2=q". An exception, for instance from a null command, is logged and
            // leaves the result true.
            bool ret = true;

            try
            {
                if (command.Length > COMMAND_MAX_LENGTH)
                {
                    logger.Error("sap command max size is " + Conversions.ToString(COMMAND_MAX_LENGTH) +
                                 ", command is to long therefore might fail :" + command);
                    ret = false;
                }
                else
                {
                    int pos = command.IndexOf(" ");
                    if (pos > 1)
                    {
                        // Since '=' is a reserved character of the command-parser
                        // if '/=' is in the command that it'll be a part of the parameter value
                        string[] paramGroups = command.Substring(pos + 1).Split(';');
                        foreach (int comPartIndex in Enumerable.Range(0, paramGroups.Length))
                        {
                            string comPart = paramGroups[comPartIndex];
                            pos = comPart.IndexOf("=");
                            if (pos > 1 && comPart.Substring(pos + 1).Length > PARAM_MAX_LENGTH)
                            {
                                logger.Error("sap parameter max size is " + Conversions.ToString(PARAM_MAX_LENGTH) +
                                             ", parameter :" + comPart + " is to long therefore command might fail ");
                                ret = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("failed to validate command" + command, e);
            }

            return ret;
        }


        /**
* this method sends a request by pressing fkeys on the active window.
* 
* @return - true indicating the fkey was fired, false if there is no active window.
*/
        public bool SendFkey(int fkey)
        {
            // Sends the virtual key number to the active window. GetSession() is not checked, so a
            // missing session throws, while a missing active window returns false.
            bool ret = false;
            GuiFrameWindow window = GetSession().ActiveWindow;
            if (window != null)
            {
                window.SendVKey(fkey);
                ret = true;
            }

            return ret;
        }


        /**
* this method starts a new transaction
* 
* 
* @return - true indicating the start transaction was called, false if the session
* is null.
*/
        public bool StartTransaction(string txn)
        {
            // False only when no session is set; the transaction code is passed to the session
            // unchanged.
            bool ret = false;
            GuiSession ses = null;
            ses = GetSession();
            if (ses != null)
            {
                ses.StartTransaction(txn);
                ret = true;
            }

            return ret;
        }

        /**
* this method ends a transaction
* 
* 
* @return - true indicating the end transaction was called, false if the session
* is null.
*/
        public bool EndTransaction()
        {
            bool ret = false;
            GuiSession ses = null;
            ses = GetSession();
            if (ses != null)
            {
                ses.EndTransaction();
                ret = true;
            }

            return ret;
        }

        /**
 * this method set the session-flags value for recording
 * 
 * @return - true indicating the flags were set, false if the session is null
 */
        public bool SetSessionFlags(bool testToolMode, bool recordMode)
        {
            // Sets TestToolMode to 1 or 0 and sets the Record flag directly. Unlike
            // InitSessionRecordingFlags it does not save the previous mode, so
            // ClearSessionRecordingFlags still restores the value saved there.
            bool ret = false;
            GuiSession ses = null;
            ses = GetSession();
            if (ses != null)
            {
                if (testToolMode)
                {
                    ses.TestToolMode = 1;
                }
                else
                {
                    ses.TestToolMode = 0;
                }

                ses.Record = recordMode;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Finds a menu entry in two ways: by recorded id, accepted only when it is a GuiMenu whose
        /// text equals the last itemDescriptions entry (case-insensitive); otherwise by walking
        /// down from the main menu bar, one position/description pair per level, through
        /// FindMenuItem. Only a GuiMenu found this way is selected. False without a menu bar or
        /// when nothing is found; an exception outside the id lookup becomes
        /// InputNotFoundException.
        /// </summary>
        public bool ClickMenuItem(string menuItemId, List<int> itemPositions, List<string> itemDescriptions)
        {
            bool ret;
            bool retVal = false;
            GuiMenubar menuBar = null;
            try
            {
                menuBar = GetMainMenuBar();
                if (menuBar != null)
                {
                    GuiVContainer item = null;
                    if (!string.IsNullOrEmpty(menuItemId))
                    {
                        try
                        {
                            logger.Debug("Find menu item by menuItemId = " + menuItemId);
                            GuiComponent comp = FindComponentByOriginalId(menuItemId);
                            if (comp != null && comp is GuiMenu)
                            {
                                string expDesc = itemDescriptions[checked(itemDescriptions.Count - 1)];
                                GuiMenu menu = (GuiMenu) comp;
                                string menuText = menu.Text;
                                if (string.Equals(expDesc, menuText, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    item = (GuiVContainer) menu;
                                    logger.Debug("Found menu-item by id = " + menuItemId + ", menu description = " +
                                                 menuText);
                                }
                                else
                                {
                                    logger.Warn(
                                        "menu item not matched with description. expected description = " + expDesc +
                                        ", actual description = " + menuText);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.ErrorException("error while finding menu-item by id", e);
                        }
                    }

                    if (item == null)
                    {
                        logger.Debug("Fallback: search menu item by positions and descriptions");
                        item = (GuiVContainer) menuBar;
                        // itemDescriptions is indexed in step with itemPositions, so it must have
                        // at least as many entries; a level that yields null ends the walk.
                        foreach (var index in Enumerable.Range(0, itemPositions.Count))
                        {
                            if (item == null)
                            {
                                break;
                            }

                            item = FindMenuItem(item, itemPositions[index], itemDescriptions[index]);
                        }
                    }

                    if (item != null && item is GuiMenu)
                    {
                        logger.Debug("menu item found, run menuItem.select()");
                        ((GuiMenu) item).Select();
                        retVal = true;
                    }
                    else
                    {
                        logger.Warn("menu item wasn't found");
                    }
                }

                ret = retVal;
            }
            catch (Exception e)
            {
                logger.ErrorException("error in click-menu-item", e);
                throw new InputNotFoundException();
            }

            return ret;
        }

        /// <summary>
        /// With a description, the child at the recorded position is used only if its text matches
        /// case-insensitively; otherwise all children are scanned for that text. With no
        /// description, the child at the position is taken unchecked. Example: if the entry at
        /// position 2 now shows other text, the child carrying the recorded text is chosen wherever
        /// it sits.
        /// </summary>
        private GuiVContainer FindMenuItem(GuiVContainer menu, int itemPosition, string itemDescription)
        {
            GuiVContainer ret = null;
            if (!string.IsNullOrEmpty(itemDescription))
            {
                // 1. try to get menu item by position.
                //   The position is valid when the description matched.
                if (itemPosition >= 0 & itemPosition < menu.Children.Count)
                {
                    GuiVContainer item = (GuiVContainer) menu.Children.Item(itemPosition);
                    if (item != null && string.Equals(item.Text, itemDescription, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = item;
                        logger.Debug("FindMenuItem: item position " + Conversions.ToString(itemPosition) +
                                     " is matched with item description " + itemDescription);
                    }
                }

                // 2. Fallback: try to get menu item by description
                if (ret == null)
                {
                    GuiComponentCollection items = menu.Children;
                    foreach (var currChild in Enumerable.Range(0, items.Count))
                    {
                        GuiVContainer item = (GuiVContainer) items.Item(currChild);
                        if (!string.IsNullOrEmpty(itemDescription))
                        {
                            // It looks like when the system language is different than
                            //     the language in which the application is using the
                            //     menu item text will be empty. So when the menu item
                            //     text is empty I will keep the position
                            if (string.Equals(itemDescription, item.Text, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ret = item;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                logger.Warn("FindMenuItem: null description for item position " + Conversions.ToString(itemPosition));
                if (itemPosition < menu.Children.Count)
                {
                    ret = (GuiVContainer) menu.Children.Item(itemPosition);
                }
            }

            return ret;
        }

        /// <summary>
        /// Finds the command field named "okcd" in the active window; the session is not checked.
        /// </summary>
        private GuiOkCodeField GetOKCodeField()
        {
            GuiOkCodeField ret = null;
            GuiSession ses = null;
            ses = GetSession();
            ret = (GuiOkCodeField) ses.ActiveWindow.FindByName("okcd", "GuiOkCodeField");
            return ret;
        }

        /// <summary>
        /// Uses the session field directly and calls FindByName on its active window with the given
        /// type-name string.
        /// </summary>
        private GuiComponent FindComponentByNameAndType(string technicalName, string componentType)
        {
            return session.ActiveWindow.FindByName(technicalName, componentType);
        }

        /// <summary>
        /// Writes by control type and reports whether a fresh FindComponentById lookup reads the
        /// value back. A text-field write that throws becomes ReadOnlyFieldException when the field
        /// is not Changeable and is rethrown otherwise. Combo boxes turn null into "" before
        /// setting Key and count a failed re-lookup as success. Checkboxes parse the value with
        /// bool.Parse, so "X" throws FormatException. Radio buttons are selected whatever the
        /// value. Outline mode returns true untouched, and other types return false.
        /// </summary>
        private bool SetFieldValue(GuiVComponent editor, string value, bool isOutline)
        {
            bool ret;
            string editorId = editor.Id;
            ret = false;
            if (isOutline)
            {
                ret = true;
            }
            else if (editor is GuiCTextField)
            {
                ((GuiCTextField) editor).Text = value;
                if (Operators.CompareString(((GuiCTextField) FindComponentById(editorId)).Text, value,
                    false) == 0)
                {
                    ret = true;
                }
            }
            else if (editor is GuiTextField)
            {
                GuiTextField txFld = (GuiTextField) editor;
                try
                {
                    logger.Debug("is changeable? = " + Conversions.ToString(txFld.Changeable));
                    txFld.Text = value;
                }
                catch (Exception e)
                {
                    logger.WarnException("failed to set value of field - maybe it's read only", e);
                    if (!txFld.Changeable)
                    {
                        throw new ReadOnlyFieldException();
                    }

                    throw e;
                }

                // we may also need to check for dates here, but no such case is known
                //

                // txFld.findById method will throw ERROR_COM if id is incorrect
                txFld = (GuiTextField) FindComponentById(editorId);
                if (Operators.CompareString(txFld.Text, value, false) == 0)
                {
                    ret = true;
                }
            }
            else if (editor is GuiComboBox)
            {
                // if value is empty then set an empty value
                GuiComboBox combo = (GuiComboBox) editor;
                if (string.IsNullOrEmpty(value))
                {
                    value = EMPTY_STRING;
                    logger.Debug("Setting empty value to combo-box editor - set ' ' value");
                }

                combo.Key = value;
                try
                {
                    if (Operators.CompareString(((GuiComboBox) FindComponentById(editorId)).Key, value,
                        false) == 0)
                    {
                        ret = true;
                    }
                }
                catch (Exception e)
                {
                    ret = true;
                    logger.Warn(
                        "Combo box id has been changed after end request event - can't retrieve the combo box component for rechecking the key");
                }
            }
            else if (editor is GuiCheckBox)
            {
                GuiCheckBox cb = (GuiCheckBox) editor;
                bool isChecked = bool.Parse(value);
                cb.Selected = isChecked;
                if (((GuiCheckBox) FindComponentById(editorId)).Selected == isChecked)
                {
                    ret = true;
                }
            }
            else if (editor is GuiRadioButton)
            {
                ((GuiRadioButton) editor).Selected = true;
                if (((GuiRadioButton) FindComponentById(editorId)).Selected)
                {
                    ret = true;
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Text fields and labels give their text, combo boxes their selected Key, and checkboxes
        /// and radio buttons "True" or "False"; any other visual component falls back to Text with
        /// a warning.
        /// </summary>
        private string GetFieldValue(GuiVComponent editor)
        {
            string retVal = null;
            if (editor is GuiCTextField)
            {
                retVal = ((GuiCTextField) editor).Text;
            }
            else if (editor is GuiTextField)
            {
                retVal = ((GuiTextField) editor).Text;
            }
            else if (editor is GuiComboBox)
            {
                retVal = ((GuiComboBox) editor).Key;
            }
            else if (editor is GuiCheckBox)
            {
                retVal = Conversions.ToString(((GuiCheckBox) editor).Selected) ?? EMPTY_STRING;
            }
            else if (editor is GuiRadioButton)
            {
                retVal = Conversions.ToString(((GuiRadioButton) editor).Selected) ?? EMPTY_STRING;
            }
            else if (editor is GuiLabel)
            {
                GuiLabel label = (GuiLabel) editor;
                logger.Info("GetFieldValue: label field was found with text=" + label.Text);
                retVal = label.Text;
            }
            else
            {
                retVal = editor.Text;
                logger.Warn("GetFieldValue: unknown type " + editor.Type + "(type number " +
                            Conversions.ToString(editor.TypeAsNumber) + ") of editor. use text property of component");
            }

            return retVal;
        }

        public ApplicationListener GetApplicationListener()
        {
            return this.applicationListener;
        }

        public SessionListener GetSessionListener()
        {
            return this.sessionListener;
        }

        /// <summary>
        /// Null when the connector was built with recording disabled.
        /// </summary>
        public SapGuiRecorder GetRecorder()
        {
            return this.recorder;
        }

        /// <summary>
        /// Only with debug logging on: writes the active window's component tree through
        /// RecordingXmlWriter into a string and logs it. List-processing screens are not dumped,
        /// only noted, and nothing is logged without a session.
        /// </summary>
        public void DumpScreenToLog()
        {
            if (logger.IsDebugEnabled)
            {
                StringWriter sw = new StringWriter();
                sw.WriteLine();
                RecordingXmlWriter dumper = new RecordingXmlWriter(sw, this.isWriteXmlToLog, this.session);
                if (session != null)
                {
                    logger.Debug("session details: transaction=" + session.Info.Transaction + ", program=" +
                                 session.Info.Program +
                                 ", screenNumber=" + Conversions.ToString(session.Info.ScreenNumber));
                    if (!RecordingXmlWriter.IsListProcessingScreen(session))
                    {
                        if (session.ActiveWindow != null)
                        {
                            dumper.WriteComponent((GuiComponent) session.ActiveWindow, true, "component",
                                true);
                            dumper.Close();
                            logger.Debug(
                                "########################################### Screen Dump ###########################################");
                            logger.Debug(sw.GetStringBuilder().ToString());
                            sw.Close();
                        }
                    }
                    else
                    {
                        logger.Debug(
                            "########################################### Screen Dump ###########################################");
                        logger.Debug("cannot dump a screen of LIST PROCESSING. program name is " +
                                     session.Info.Program);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a fixed command, then resolves a grid by a fixed full id in the active window. It
        /// makes row 0 and column NAME1 current, writes two cells of row 0 and double-clicks the
        /// current cell. The lookup needs that screen to be showing.
        /// </summary>
        public void TestGridViewInME51N()
        {
            SendCommand("/nME51n");
            GuiGridView gridView = (GuiGridView) ((ISapWindowTarget) GetSession().ActiveWindow).FindById(
                "/app/con[0]/ses[0]/wnd[0]/usr/subSUB0:SAPLMEGUI:0013/subSUB2:SAPLMEVIEWS:1100/subSUB2:SAPLMEVIEWS:1200/subSUB1:SAPLMEGUI:3212/cntlGRIDCONTROL/shellcont/shell",
                RuntimeHelpers.GetObjectValue(Missing.Value));
            gridView.CurrentCellRow = 0;
            gridView.CurrentCellColumn = "NAME1";
            gridView.ModifyCell(0, "MENGE", "50");
            gridView.ModifyCell(0, "NAME1", "1000");
            gridView.DoubleClickCurrentCell();
        }

        /// <summary>
        /// Keeps the enabled flag of the last option named exactly "tabs_improvements"
        /// (case-sensitive); false when the list is null or has no such entry.
        /// </summary>
        public bool isEnableTabImprovements()
        {
            bool result = false;

            if (SapRecorderOptions != null)
            {
                foreach (SapRecorderOption option in SapRecorderOptions)
                {
                    if (Operators.CompareString(option.name, "tabs_improvements", false) == 0)
                        result = option.enabled;
                }
                logger.Debug("Running with tabs_improvements=" + Convert.ToString(result));
            }
            return result;
        }
    }
}
