/*
 * Writes a recording of an SAP GUI scripting session as an XML document: a recording root element
 * with session details, then one event element per end-of-request, change or context-menu
 * notification. Each event holds the commands sent, the status-bar message or a snapshot of the
 * relevant screen components. The constructors open the root and Close ends it, so events can only
 * be written between them; StartEvent and EndEvent bracket every event and flush once it is
 * closed. WriteComponent is the recursive hub that dispatches by component kind to the window,
 * shell, grid, tree, toolbar, table and menubar writers and descends into containers. Several
 * fields carry per-event context that these helpers read: screenMap during end-request events,
 * changedTreeNodes and selectedGuiMenuId during change events, and the F4 tracker, which picks the
 * extra F4 field or table row to write.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using WeltaRa.Statistics;
using WeltaRa.Utils;
using WeltaRa.Utils.xml;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace SapGuiConnector
{
    partial class RecordingXmlWriter
    {
        /// <summary>
        /// Every method writes through this writer; the constructor sets it once and Close sets it
        /// to null, so no write may follow Close.
        /// </summary>
        private XmlWriter writer;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private string xmlFilePath;
        private string screenshotDataVersion;
        private string screenshotGroupId;
        private string playerUid;
        /// <summary>
        /// Kind of event being written; each public event writer sets it and EndEvent resets it to
        /// NONE.
        /// </summary>
        private CurrentEvent currEvent = CurrentEvent.NONE;
        /// <summary>
        /// Start times of the events being written. StartEvent pushes one and EndEvent pops it, so
        /// the pairs stay matched even if starts nest.
        /// </summary>
        private Stack<DateTime> startDurations = new Stack<DateTime>();
        private ScreenMap screenMap = null; //set to non-null only while writing the screen-map. Otherwise null.
        private TreeMap treemap = null; //set on-the-fly when writing a map of trees to identify new nodes expanded (comparing to before last event).
        /// <summary>
        /// Cleared both before collecting and in the finally of WriteChangeEvent, so the nodes of
        /// one change never appear in a later event's tree data.
        /// </summary>
        private List<string> changedTreeNodes = new List<string>(); // changed trees as collected by the change events

        /// <summary>
        /// When false, WriteComponent drops every GuiDialogShell together with its whole subtree;
        /// only SetGuiDialogShellRecorded changes it.
        /// </summary>
        private bool isGuiDialogShellRecorded = false;
        /// <summary>
        /// Backing field for FocusedComponentId. WriteChangeEvent hands it to the F4 tracker, and
        /// WriteFocusedComponent looks it up in the session.
        /// </summary>
        private String pFocusedComponentId = null;

        /// <summary>
        /// Tracks whether the recording is inside an F4 section and which field that section
        /// concerns. WriteChangeEvent feeds it commands, WriteWindow and getF4RowIndex ask it for
        /// the field id, and the statistics read its state.
        /// </summary>
        private F4Tracker f4Tracker = new F4Tracker();

        private string selectedGuiMenuId = null; //used for menu events - in order to write the actuall selected menu while writing the menubar

        //Statistics
        private RecorderPerformanceStatistics recorderPerformanceStatistics;

        /// <summary>
        /// Opens the output file and writes the root start element at once, so the header reflects
        /// the session as it is at construction time. Screenshot and player ids become attributes
        /// only when they are non-null. The statistics object may be null, and then every timing
        /// update is skipped.
        /// </summary>
        public RecordingXmlWriter(string xmlFilePath, string screenshotDataVersion, string screenshotGroupId, string playerUid, bool isWriteXmlToLog, RecorderPerformanceStatistics recorderPerformanceStatistics, SAPFEWSELib.GuiSession session)
        {
            this.xmlFilePath = xmlFilePath;
            this.screenshotDataVersion = screenshotDataVersion;
            this.screenshotGroupId = screenshotGroupId;
            this.playerUid = playerUid;
            this.recorderPerformanceStatistics = recorderPerformanceStatistics;

            XmlWriterSettings settings = InitXmlSettings();
            // XmlWriter.Create with a path creates the file, replacing any existing file with the
            // same name.
            XmlWriter xmlWriter = XmlWriter.Create(xmlFilePath, settings);
            this.writer = new PXmlWriter(xmlWriter, isWriteXmlToLog);
            StartRoot(session);
        }

        /// <summary>
        /// Writes to a caller's TextWriter instead of a file. The filename attribute becomes empty,
        /// and because the screenshot ids, player id and statistics stay null, their attributes and
        /// all timing updates are skipped.
        /// </summary>
        public RecordingXmlWriter(TextWriter txtWriter, bool isWriteXmlToLog, SAPFEWSELib.GuiSession session)
        {
            this.xmlFilePath = "";
            // With a TextWriter as target, XmlWriter takes its encoding from that writer, so the
            // UTF-8 setting here only governs the file constructor.
            XmlWriterSettings settings = InitXmlSettings();
            XmlWriter xmlWriter = XmlWriter.Create(txtWriter, settings);
            this.writer = new PXmlWriter(xmlWriter, isWriteXmlToLog);
            StartRoot(session);
        }

        public String FocusedComponentId
        {
            get { return pFocusedComponentId; }
            set { pFocusedComponentId = value; }
        }

        private XmlWriterSettings InitXmlSettings()
        {
            // Indents nested elements and keeps all attributes on their element's line.
            return new XmlWriterSettings { Indent = true, NewLineOnAttributes = false, Encoding = Encoding.UTF8 };
        }

        /// <summary>
        /// Ends the root element and the document, then closes the underlying writer even if ending
        /// fails. Call it once, after the last event, because writer is null afterwards.
        /// </summary>
        public void Close()
        {
            try
            {
                EndRoot();
            }
            finally
            {
                writer.Close();
                writer = null;
            }
        }

        /// <summary>
        /// Opens the root element and writes its header attributes. These must precede the first
        /// event element, which is why both constructors call this immediately.
        /// </summary>
        private void StartRoot(SAPFEWSELib.GuiSession session)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("recording");
            // DateTime.ToString() uses the current culture's format, so the date text depends on
            // the machine's settings.
            writer.WriteAttributeString("date", DateTime.Now.ToString());
            writer.WriteAttributeString("filename", xmlFilePath);

            if (screenshotDataVersion != null)
                writer.WriteAttributeString("screenshotDataVersion", screenshotDataVersion);

            if (screenshotGroupId != null)
                writer.WriteAttributeString("uid", screenshotGroupId);

            if (playerUid != null)
                writer.WriteAttributeString("playerUid", playerUid);

            if (session != null)
            {
                writer.WriteAttributeString("systemName", session.Info.SystemName);
                // SystemNumber is numeric and is converted to text; the other session fields are
                // written as the session returns them.
                writer.WriteAttributeString("systemNumber", session.Info.SystemNumber.ToString());
                writer.WriteAttributeString("applicationServer", session.Info.ApplicationServer);
                writer.WriteAttributeString("client", session.Info.Client);
                writer.WriteAttributeString("user", session.Info.User);
                writer.WriteAttributeString("language", session.Info.Language);
            }
        }

        /// <summary>
        /// Closes the recording element; once every event element has been closed, this leaves a
        /// complete document.
        /// </summary>
        private void EndRoot()
        {
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
        
        /// <summary>
        /// Writes an EndRequest event and returns the screen map collected while writing it. The
        /// fresh map sits in the screenMap field only while WriteSession runs, so every component
        /// WriteComponent emits and every tree CreateTreeMap meets is recorded in it. The finally
        /// clears the field so later events add nothing to it. writeChildren becomes both the
        /// window's full-write flag and the permission to descend into containers.
        /// </summary>
        public ScreenMap WriteEndRequestEvent(int requestsCounter, SAPFEWSELib.GuiSession session, bool writeChildren)
        {
            DateTime startedWritingEvent = DateTime.Now;
            if (logger.IsDebugEnabled)
                logger.Debug("Before writing end request");
            ScreenMap newScreenMap = new ScreenMap();
            try
            {
                currEvent = CurrentEvent.END_REQUEST;
                StartEvent(requestsCounter, "EndRequest");
                screenMap = newScreenMap;
                // True asks for the status-bar message and the active window on top of the session
                // attributes.
                WriteSession(session, true, writeChildren);
            }
            finally
            {
                screenMap = null;
                // Because this runs in the finally, the F4 state is reported even when writing the
                // screen fails.
                if (recorderPerformanceStatistics != null)
                    recorderPerformanceStatistics.updateIsInF4State(Conversions.ToBoolean(this.f4Tracker.GetIsWithinF4Section()));
                // Closes the event element in every case, keeping the XML balanced when
                // WriteSession throws; the exception still propagates afterwards.
                EndEvent();
            }
            if (logger.IsDebugEnabled)
                logger.Debug("After writing end request");

            //Statistics
            if (recorderPerformanceStatistics != null)
            {
                DateTime endTime = DateTime.Now;
                // The measured time covers the whole method, including the flush done by EndEvent.
                recorderPerformanceStatistics.updateEndRequestWritingTime(DateTime.Now.Subtract(startedWritingEvent));
            }
            // The caller gets the map the writers filled. When writeChildren was false, it holds
            // only the components actually written.
            return newScreenMap;
        }
        
        /// <summary>
        /// Writes a Change event: the component id, the raw command list, then a partial snapshot
        /// of the affected component. A tree change first collects the node keys it touched, so
        /// WriteTreeData can emit them as changedNode elements. A menu change is redirected to its
        /// menubar, and the chosen menu id is remembered so WriteMenubar writes only the path down
        /// to it. A grid scroll change gets its commands but no component.
        /// </summary>
        public void WriteChangeEvent(int requestsCounter, SAPFEWSELib.GuiSession session, SAPFEWSELib.GuiComponent component, Object commandArray)
        {
            DateTime startedWritingEvent = DateTime.Now;
            try
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("Before writing change event");
                currEvent = CurrentEvent.CHANGE;
                StartEvent(requestsCounter, "Change");
                String compId = "";
                // With a null component the componentId attribute is empty and no component
                // element is written later.
                if (component != null)
                    compId = component.Id;
                // Attributes must go onto the event element before WriteCommandsArray opens child
                // elements.
                writer.WriteAttributeString("componentId", compId);

                WriteCommandsArray(commandArray, session);

                //Collect changed tree nodes in the case of change in tree
                changedTreeNodes.Clear();
                selectedGuiMenuId = null;
                if (component is SAPFEWSELib.GuiTree)
                {
                    // Must run before WriteComponent, which reads changedTreeNodes once it reaches
                    // WriteTreeData.
                    CollectChangeTreeNodes((SAPFEWSELib.GuiTree)component, commandArray);
                }
                else if (component is SAPFEWSELib.GuiMenu)
                {
                    selectedGuiMenuId = component.Id;
                    // If no menubar is found among the menu's parents, the menu itself stays the
                    // component and WriteMenubar is never reached.
                    SAPFEWSELib.GuiMenubar menuBar = GetParentMenuBar((SAPFEWSELib.GuiMenu)component);
                    if (menuBar != null)
                        component = (SAPFEWSELib.GuiComponent)menuBar;
                }

                if (!IsScrollChange(component, commandArray))  //we don't want to include "Change" of type scroll done by user; that kind of "Change" events have "SP" & "firstVisibleRow" as last command
                {
                    // On list-processing screens the changed field and its row neighbours are
                    // written. Otherwise the component is written partially, with its own
                    // attributes and current state but no children.
                    if (IsListProcessingScreen(session))
                    {
                        WriteComponentForListProcessing(component, session);
                    }
                    else
                    {
                        WriteComponent(component, false, "component", true);
                        // Only non-scroll changes on ordinary screens reach the tracker, which
                        // gets the focused id and the raw command array.
                        f4Tracker.CheckForF4StartPoint(this.FocusedComponentId, (Array)commandArray, session);
                    }
                }
            }
            finally
            {
                // Cleared again even on failure, so a following EndRequest or ContextMenu event
                // does not see this change's tree nodes or menu.
                changedTreeNodes.Clear();
                selectedGuiMenuId = null;
                EndEvent();
                if (logger.IsDebugEnabled)
                    logger.Debug("After writing change event");
            }

            //Statistics
            if (recorderPerformanceStatistics != null)
            {
                // Recorded only after the event element has been closed and flushed.
                recorderPerformanceStatistics.updateAverageChangeEventWritingTime(DateTime.Now.Subtract(startedWritingEvent));
                recorderPerformanceStatistics.updateIsInF4State(Conversions.ToBoolean(this.f4Tracker.GetIsWithinF4Section()));
            }
        }

        /// <summary>
        /// Fills changedTreeNodes with the node keys named by tree commands. Each command is an
        /// array [type, name, key, ...]. Commands with fewer than three entries are ignored, and so
        /// are those whose names appear in the excluded list, compared ignoring case. A key is kept
        /// only when the tree returns a non-empty path for it. Any exception while reading or
        /// resolving a key skips that command silently.
        /// </summary>
        private void CollectChangeTreeNodes(SAPFEWSELib.GuiTree tree, Object commandArray)
        {
            // The non-short-circuit & evaluates both sides; both must be non-null for anything to
            // be collected.
            if ((commandArray != null) & (tree != null))
            {
                Array commands = (Array)commandArray;
                for (int i = 0, loopTo = commands.Length - 1; i <= loopTo; i++)
                {
                    // Indexing is late-bound because the command list arrives as an untyped COM
                    // array of arrays.
                    Array sCommand = (Array)NewLateBinding.LateIndexGet(commands, new object[] { i }, null);
                    if (sCommand.Length >= 3)
                    {
                        string type = Conversions.ToString(NewLateBinding.LateIndexGet(sCommand, new object[] { 0 }, null));
                        string command = Conversions.ToString(NewLateBinding.LateIndexGet(sCommand, new object[] { 1 }, null));
                        if (!(string.Equals(command, "pressKey", StringComparison.CurrentCultureIgnoreCase) | string.Equals(command, "pressHeader", StringComparison.CurrentCultureIgnoreCase) | string.Equals(command, "headerContextMenu", StringComparison.CurrentCultureIgnoreCase) | string.Equals(command, "unselectAll", StringComparison.CurrentCultureIgnoreCase) | string.Equals(command, "headerContextMenu", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            try
                            {
                                string nodeKey = Conversions.ToString(NewLateBinding.LateIndexGet(sCommand, new object[] { 2 }, null));
                                if (!string.IsNullOrEmpty(tree.GetNodePathByKey(nodeKey)))
                                {
                                    changedTreeNodes.Add( nodeKey); ;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The VB error-state pair wraps an exception that is swallowed;
                                // nothing is logged.
                                ProjectData.SetProjectError(ex);
                                ProjectData.ClearProjectError();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a ContextMenu event: the component id, the session attributes only (no message
        /// and no screen), then the context menu currently open on a grid view, tree or toolbar
        /// control, written fully with its children. Other component kinds get no component
        /// element. Unlike the other events, this one updates no statistics.
        /// </summary>
        public void WriteContextMenuEvent(int requestsCounter, SAPFEWSELib.GuiSession session, SAPFEWSELib.GuiVComponent component)
        {
            try
            {
                currEvent = CurrentEvent.CONTEXT_MENU;
                StartEvent(requestsCounter, "ContextMenu");
                String compId = "";
                if (component != null)
                    compId = component.Id;
                writer.WriteAttributeString("componentId", compId);
                // False skips the message and the window; the call still has to come after
                // componentId and before any child element.
                WriteSession(session, false, true);

                if (component is SAPFEWSELib.GuiGridView)
                {
                    SAPFEWSELib.GuiGridView grid = (SAPFEWSELib.GuiGridView)component;
                    SAPFEWSELib.GuiContextMenu contextMenu = grid.CurrentContextMenu;
                    if (contextMenu != null)
                    {
                        WriteComponent((SAPFEWSELib.GuiComponent)contextMenu, true, "component", true);
                    }
                }
                else if (component is SAPFEWSELib.GuiTree)
                {
                    SAPFEWSELib.GuiTree tree = (SAPFEWSELib.GuiTree)component;
                    SAPFEWSELib.GuiContextMenu contextMenu = tree.CurrentContextMenu;
                    if (contextMenu != null)
                    {
                        WriteComponent((SAPFEWSELib.GuiComponent)contextMenu, true, "component", true);
                    }
                }
                else if (component is SAPFEWSELib.GuiToolbarControl)
                {
                    SAPFEWSELib.GuiToolbarControl toolbarCtrl = (SAPFEWSELib.GuiToolbarControl)component;
                    SAPFEWSELib.GuiContextMenu contextMenu = toolbarCtrl.CurrentContextMenu;
                    if (contextMenu != null)
                    {
                        WriteComponent((SAPFEWSELib.GuiComponent)contextMenu, true, "component", true);
                    }
                }
            }
            finally
            {
                EndEvent();
            }
        }

        public void SetGuiDialogShellRecorded(bool val)
        {
            // Takes effect for every component written after the call.
            isGuiDialogShellRecorded = val;
        }

        /// <summary>
        /// Opens the event element and starts its timer. Callers must write any further event
        /// attributes before child elements and must pair every call with EndEvent.
        /// </summary>
        private void StartEvent(int requestsCounter, String eventName)
        {
            StartDurationCounter();
            writer.WriteStartElement("event");
            writer.WriteAttributeString("name", eventName);
            writer.WriteAttributeString("requestsCounter", requestsCounter.ToString());
        }

        /// <summary>
        /// Resets currEvent, closes the element StartEvent opened, logs the duration and flushes,
        /// so each finished event reaches the output before the next one starts.
        /// </summary>
        private void EndEvent()
        {
            currEvent = CurrentEvent.NONE;
            writer.WriteEndElement();
            EndDurationCounter();
            writer.Flush();
        }

        /// <summary>
        /// Formats an elapsed time as hours:minutes:seconds. Each part counts the whole interval in
        /// its own unit rather than a remainder, so the seconds part is the total number of seconds
        /// and can exceed 59.
        /// </summary>
        private String GetDateDiff(DateTime s, DateTime e)
        {
            long hours = DateAndTime.DateDiff(DateInterval.Hour, s, e, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1);
            long minutes = DateAndTime.DateDiff(DateInterval.Minute, s, e, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1);
            long seconds = DateAndTime.DateDiff(DateInterval.Second, s, e, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1);
            return hours + ":" + minutes + ":" + seconds;
        }

        /// <summary>
        /// Writes one command element per entry of the untyped array, in order, with a 0-based
        /// index. Each entry is [type, name, param0, param1, ...]: type and name become attributes,
        /// and every further item becomes a param element. For sendVKey the first parameter is
        /// taken as a virtual-key number and the session's description of it is added. An entry
        /// with fewer than two items gives a command element holding only its index; a null array
        /// writes nothing.
        /// </summary>
        private void WriteCommandsArray(Object commandArray, SAPFEWSELib.GuiSession session)
        {
            if (commandArray != null)
            {
                Array commands = (Array)commandArray;
                for (int i = 0, loopTo = commands.Length - 1; i <= loopTo; i++)
                {
                    writer.WriteStartElement("command");
                    writer.WriteAttributeString("index", i.ToString());
                    Array sCommand = (Array)NewLateBinding.LateIndexGet(commands, new object[] { i }, null);
                    if (sCommand.Length >= 2)
                    {
                        string type = Conversions.ToString(NewLateBinding.LateIndexGet(sCommand, new object[] { 0 }, null));
                        string command = Conversions.ToString(NewLateBinding.LateIndexGet(sCommand, new object[] { 1 }, null));
                        String vkeyDescr = null;
                        // CompareString with TextCompare false is a binary, case-sensitive
                        // comparison, so only the exact name sendVKey gets a description.
                        if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(command, "sendVKey", false) == 0)
                        {
                            // This needs a third item, converted to a key number by
                            // Conversions.ToInteger.
                            vkeyDescr = session.GetVKeyDescription(Conversions.ToInteger(NewLateBinding.LateIndexGet(sCommand, new object[] { 2 }, null)));
                        }
                        writer.WriteAttributeString("type", type);
                        writer.WriteAttributeString("name", command);
                        if (vkeyDescr != null)
                        {
                            writer.WriteAttributeString("description", vkeyDescr);
                        }
                        for (int j = 2, loopTo1 = sCommand.Length - 1; j <= loopTo1; j++)
                        {
                            string param = Conversions.ToString(NewLateBinding.LateIndexGet(sCommand, new object[] { j }, null));
                            writer.WriteStartElement("param");
                            // Parameter numbering restarts at 0: the item at j = 3 becomes param
                            // index 1.
                            String pindex = Conversions.ToString(j - 2);
                            writer.WriteAttributeString("index", pindex);
                            writer.WriteString(param);
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes session attributes onto the element currently open, so it must run before that
        /// element gets any child. Transaction, program and screen number identify the screen;
        /// timestamp and debug_date record when it was written. With toWriteScreenContent the
        /// status-bar message follows, then the active window, unless the screen is a
        /// list-processing screen. A null session writes nothing.
        /// </summary>
        private void WriteSession(SAPFEWSELib.GuiSession session, bool toWriteScreenContent, bool writeChildren)
        {
            if (session != null)
            {
                writer.WriteAttributeString("transaction", session.Info.Transaction);
                writer.WriteAttributeString("program", session.Info.Program);
                writer.WriteAttributeString("screenNumber", session.Info.ScreenNumber.ToString());

                //Timestamp for testing purpose
                writer.WriteAttributeString("timestamp", DateUtils.CurrentTimeMillis().ToString());
                writer.WriteAttributeString("debug_date", DateUtils.CurrentDateDebug4Java());

                if (toWriteScreenContent)
                {
                    //Write message:
                    WriteMessage(session);

                    //Write details of screen
                    if (!IsListProcessingScreen(session))
                    {
                        // writeChildren is passed as fullWrite here. False therefore gives a
                        // partial window with no children, no tooltips and no F4 field, because
                        // WriteComponent descends only on a full write.
                        WriteComponent((SAPFEWSELib.GuiComponent)session.ActiveWindow, writeChildren, "component", true);
                    }
                }
            }
        }

        /// <summary>
        /// Always writes exactly one message element, which stays empty when the session has no
        /// status bar. Otherwise it carries the type, id, number, popup flag, trimmed text and
        /// status-bar id, plus one trimmed message_param child for each non-empty slot among
        /// indexes 0 to 7. The finally closes the element even if reading the status bar fails.
        /// </summary>
        private void WriteMessage(SAPFEWSELib.GuiSession guiSession)
        {
            SAPFEWSELib.GuiStatusbar statusBar = SapGuiCOMConnector.GetStatusBar(guiSession);
            try
            {
                writer.WriteStartElement("message");
                if (statusBar != null)
                {
                    writer.WriteAttributeString("message_type", statusBar.MessageType);
                    writer.WriteAttributeString("message_id", statusBar.MessageId);
                    writer.WriteAttributeString("message_number", statusBar.MessageNumber);
                    writer.WriteAttributeString("message_as_popup", statusBar.MessageAsPopup.ToString());
                    writer.WriteAttributeString("message_text", statusBar.Text.Trim());
                    writer.WriteAttributeString("statusBarId", statusBar.Id);
                    for (int i = 0; i <= 7; i++)
                    {
                        string textParam = statusBar[i];
                        if (!string.IsNullOrEmpty(textParam))
                        {
                            writer.WriteStartElement("message_param");
                            writer.WriteAttributeString("index", i.ToString());
                            writer.WriteString(textParam.Trim());
                            writer.WriteEndElement();
                        }
                    }
                }
            }
            finally
            {
                writer.WriteEndElement();
            }
        }
        
        /// <summary>
        /// True only when the session's program name is exactly SAPMSSY0, compared ordinally and
        /// case-sensitively; a null session gives false. Callers then use row-based writing in
        /// place of the full window snapshot.
        /// </summary>
        public static bool IsListProcessingScreen(SAPFEWSELib.GuiSession session)
        {
            bool res = false;
            if (session != null)
            {
                if (string.Equals("SAPMSSY0", session.Info.Program))
                {
                    res = true;
                }
            }
            return res;
        }
        
        private String GenerateIdForChosenRow(String firstRowId, String chosenRowNum)
        {
            String res = firstRowId;
            int pos = firstRowId.LastIndexOf("]");
            if (pos != -1)
            {
                int pos2 = firstRowId.LastIndexOf(",");
                if (pos2 != -1)
                {
                    res = firstRowId.Substring(0, pos2 + 1) + chosenRowNum + "]";
                }
            }
            return res;
        }
        
        private String GenerateIdForChosenRowAndColumn(String componentId, String chosenRowNum, String chosenColNum)
        {
            String res = componentId;
            int pos = componentId.LastIndexOf("[");
            if (pos != -1)
            {
                res = componentId.Substring(0, pos + 1) + (chosenColNum + ("," + (chosenRowNum + "]")));
                res = res.Replace("chk", "lbl");    //comparing just the numbers after the '[' in the id won't be enough when dealing with checkBoxes; because their id is switched between 'chk' and 'lbl' when changed by user
            }
            return res;
        }

        /// <summary>
        /// Returns the text between the last comma and the last closing bracket of an id: lbl[12,3]
        /// gives "3". An id with no bracket or no comma gives "". WriteComponentForListProcessing
        /// compares rows by this string.
        /// </summary>
        public String GetRowNumberFromId(String componentId)
        {
            String res = "";
            int pos = componentId.LastIndexOf("]");
            if (pos != -1)
            {
                int pos2 = componentId.LastIndexOf(",");
                if (pos2 != -1)
                {
                    res = componentId.Substring(pos2 + 1, pos - pos2 - 1);
                }
            }
            return res;
        }

        /// <summary>
        /// Adds the F4 field to a window element. This happens only on a full write, and only when
        /// the tracker reports that the session has reached the end of an F4 section and knows a
        /// field id. The field is then looked up in the window and written fully as an f4Component
        /// element, with writeChildren deciding whether its children follow. The window's own
        /// attributes and children come from WriteComponent, not from here.
        /// </summary>
        private void WriteWindow(SAPFEWSELib.GuiFrameWindow window, bool fullWrite, bool writeChildren = true)
        {
            if (fullWrite)
            {
                // The window's parent is cast to GuiSession, so this expects a top-level session
                // window.
                SAPFEWSELib.GuiSession session = (SAPFEWSELib.GuiSession)window.Parent;
                if (f4Tracker.IsF4EndPoint(session))
                {
                    String f4FieldId = f4Tracker.GetF4FieldId();
                    if (!string.IsNullOrEmpty(f4FieldId))
                    {
                        SAPFEWSELib.GuiComponent f4Field = window.FindById(f4FieldId, System.Reflection.Missing.Value);
                        if (f4Field != null)
                        {
                            WriteComponent(f4Field, true, "f4Component", writeChildren);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes the scrollbar position under the attribute name prefix + "scrollPosition"; "v"
        /// gives vscrollPosition.
        /// </summary>
        private void WriteGuidScrollbarData(SAPFEWSELib.GuiScrollbar scrollbar, String prefix)
        {
            writer.WriteAttributeString(prefix + "scrollPosition", scrollbar.Position.ToString());
        }

        /// <summary>
        /// Writes a container's children through WriteComponent, each fully and with its own
        /// children, up to 150 of them. Table controls and menubars skip the loop, because
        /// WriteTable and WriteMenubar write only the rows or menu path they need. The
        /// partialScreen marker is written before that check, so it can also appear for a large
        /// table.
        /// </summary>
        private void WriteContainerData(SAPFEWSELib.GuiVContainer container)
        {
            int childrenCount = GetChildrenCount(container);

            if (childrenCount > 150)
            {
                writer.WriteStartElement("partialScreen");
                writer.WriteAttributeString("childrenCount", childrenCount.ToString());
                writer.WriteAttributeString("writtenChildrenCount", "150");
                writer.WriteEndElement();
                // Example: 400 children give childrenCount 400 and writtenChildrenCount 150, and
                // only children 0 to 149 are written.
                childrenCount = 150;
            }

            MemoryUtil memUtil = new MemoryUtil();
            if (!(bool)ToIgnoreContainer(container))
            {
                for (int i = 0, loopTo = childrenCount - 1; i <= loopTo; i++)
                {
                    SAPFEWSELib.GuiComponent child = null;
                    child = this.GetChild(container, i);
                    WriteComponent(child, true, "component", true);
                    object releasedChild = child;
                    // Each child goes to MemoryUtil.ReleaseChild once it is written, and the
                    // reference handed back replaces the local variable.
                    memUtil.ReleaseChild(ref releasedChild);
                    child = (SAPFEWSELib.GuiComponent)releasedChild;
                }
            }
        }

        private SAPFEWSELib.GuiComponent GetChild(SAPFEWSELib.GuiVContainer container, int index)
        {
            // Children are reached by 0-based index through the container's Children collection.
            return container.Children.Item(index);
        }

        private int GetChildrenCount(SAPFEWSELib.GuiVContainer container)
        {
            return container.Children.Count;
        }

        /// <summary>
        /// Returns a boxed bool that WriteContainerData casts: true for table controls and
        /// menubars, false for everything else.
        /// </summary>
        private Object ToIgnoreContainer(SAPFEWSELib.GuiVContainer container)
        {
            object res;
            if (container is SAPFEWSELib.GuiTableControl)
            {
                res = true;
            }
            else if (container is SAPFEWSELib.GuiMenubar)
            {
                res = true;
            }
            else
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Writes the shell attributes subType and handle, then the data specific to grid views,
        /// trees or toolbar controls. Any other shell stays at these two attributes. fullWrite is
        /// passed on unchanged.
        /// </summary>
        private void WriteGuiShellData(SAPFEWSELib.GuiShell guiShell, bool fullWrite = true)
        {
            //Write shell-sub-type
            writer.WriteAttributeString("subType", guiShell.SubType);
            writer.WriteAttributeString("handle", guiShell.Handle.ToString());

            //Specific for GridView
            if (guiShell is SAPFEWSELib.GuiGridView)
            {
                SAPFEWSELib.GuiGridView gridView = (SAPFEWSELib.GuiGridView)guiShell;
                WriteGridViewData(gridView, fullWrite);
            }
            else if (guiShell is SAPFEWSELib.GuiTree)
            {
                SAPFEWSELib.GuiTree tree = (SAPFEWSELib.GuiTree)guiShell;
                WriteTreeData(tree, fullWrite);

            }
            else if (guiShell is SAPFEWSELib.GuiToolbarControl)
            {
                SAPFEWSELib.GuiToolbarControl toolbarCtrl = (SAPFEWSELib.GuiToolbarControl)guiShell;
                WriteToolbarControlData(toolbarCtrl, fullWrite);
            }
        }

        /// <summary>
        /// Writes one toolbarCtrlButton element per button index from 0 to ButtonCount - 1;
        /// fullWrite does not change the output. The finally closes each element even if a getter
        /// throws, keeping the nesting balanced while the exception propagates.
        /// </summary>
        private void WriteToolbarControlData(SAPFEWSELib.GuiToolbarControl toolbarCtrl, bool fullWrite)
        {
            for (int i = 0, loopTo = toolbarCtrl.ButtonCount - 1; i <= loopTo; i++)
            {
                try
                {
                    writer.WriteStartElement("toolbarCtrlButton");
                    writer.WriteAttributeString("id", toolbarCtrl.GetButtonId(i));
                    writer.WriteAttributeString("text", toolbarCtrl.GetButtonText(i));
                    writer.WriteAttributeString("icon", toolbarCtrl.GetButtonIcon(i));
                    writer.WriteAttributeString("type", toolbarCtrl.GetButtonType(i));
                    writer.WriteAttributeString("tooltip", toolbarCtrl.GetButtonTooltip(i));
                    writer.WriteAttributeString("checked", Conversions.ToString(toolbarCtrl.GetButtonChecked(i)));
                    writer.WriteAttributeString("enabled", Conversions.ToString(toolbarCtrl.GetButtonEnabled(i)));
                }
                finally
                {
                    writer.WriteEndElement();
                }
            }
        }
        
        /// <summary>
        /// CreateTreeMap runs first so that, during an end-request event, every WriteTreeNode call
        /// below records its node in the screen map's tree map. treemap is set back to null at the
        /// end so nodes of other trees are not added to it. A full write adds column descriptions
        /// and the visible root nodes with their expanded subtrees. topNode, focusedNode and the
        /// current change event's changed nodes are always written.
        /// </summary>
        private void WriteTreeData(SAPFEWSELib.GuiTree tree, bool fullWrite)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("Before writing tree data");
            //Create tree-map (needed for identifying changes in nodes)
            CreateTreeMap(tree);
            //Write tree-type
            writer.WriteAttributeString("treeType", Conversions.ToString(tree.GetTreeType()));
            writer.WriteAttributeString("selectionMode", Conversions.ToString(tree.GetSelectionMode()));
            //Write tree-columns data
            if (fullWrite)
                WriteTreeColumnsData(tree);
            //Write root-nodes
            if (fullWrite)
                WriteTreeRootNodes(tree);
            //Write top-node info
            WriteTreeNode("topNode", tree, tree.TopNode, false, false);
            //Write focused node
            WriteTreeNode("focusedNode", tree, tree.GetFocusedNodeKey(), false, false);
            // changedTreeNodes is filled only during WriteChangeEvent, so other events write
            // nothing here. Each changed node carries its chain of parents.
            WriteTreeChangedNodes(tree);
            //Reset tree-map
            treemap = null;
            if (logger.IsDebugEnabled)
                logger.Debug("After writing tree data");
        }
        
        /// <summary>
        /// During an end-request event, when screenMap is non-null, points treemap at the screen
        /// map's entry for this tree id, creating and registering an empty entry the first time
        /// that id is seen. Otherwise treemap is left untouched, normally null.
        /// </summary>
        private void CreateTreeMap(SAPFEWSELib.GuiTree tree)
        {
            if (screenMap != null)
            {
                if (screenMap.trees.ContainsKey(tree.Id))
                {
                    treemap = screenMap.trees[tree.Id];
                }
                else
                {
                    treemap = new TreeMap();
                    screenMap.trees.Add(tree.Id, treemap);
                }
            }
        }

        /// <summary>
        /// Writes each collected key, in the order collected, as a changedNode with its parents and
        /// without children.
        /// </summary>
        private void WriteTreeChangedNodes(SAPFEWSELib.GuiTree tree)
        {
            //Write all changed nodes
            if (this.changedTreeNodes.Count > 0)
            {
                foreach (string nodeKey in this.changedTreeNodes)
                {
                    this.WriteTreeNode("changedNode", tree, nodeKey, false, true);
                }
            }
        }

        /// <summary>
        /// Walks the top-level nodes. The first is found by path "1" and the rest by
        /// GetNextNodeKey, until an empty key or an exception ends the walk. If the root lookup
        /// fails, it is logged and nothing is written. Each node that is displayed or is an
        /// expanded folder is written as a rootNode with its displayed children.
        /// </summary>
        private void WriteTreeRootNodes(SAPFEWSELib.GuiTree tree)
        {
            //Find root-node:
            string nodeKey = null;
            try
            {
                nodeKey = tree.GetNodeKeyByPath("1");
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                logger.ErrorException("Error while retrieving root-node for tree " + tree.Id, ex);
                ProjectData.ClearProjectError();
            }

            while (!string.IsNullOrEmpty(nodeKey ))
            {
                if (this.ShouldWriteTreeNode(tree, nodeKey ))
                {
                    this.WriteTreeNode("rootNode", tree, nodeKey, true, false);
                }

                try
                {
                    nodeKey = tree.GetNextNodeKey( nodeKey );
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    // An exception from the tree ends the walk the same way an empty key does.
                    nodeKey = "";
                    ProjectData.ClearProjectError();
                }
            }
        }

        private bool ShouldWriteTreeNode(SAPFEWSELib.GuiTree tree, string nodeKey )
        {
            // A node qualifies when it has on-screen geometry, or when it is an expanded folder
            // even if scrolled out of view; && binds tighter than ||.
            return this.IsTreeNodeDisplayed(tree, nodeKey) || tree.IsFolder(nodeKey) && tree.IsFolderExpanded(nodeKey);
        }

        /// <summary>
        /// A node counts as not displayed only when its left, top, width and height are all 0. The
        /// non-short-circuit &amp; queries all four every time.
        /// </summary>
        private bool IsTreeNodeDisplayed(SAPFEWSELib.GuiTree tree, string nodeKey)
        {
            bool res = true;
            if ((tree.GetNodeLeft(nodeKey) == 0) & (tree.GetNodeTop(nodeKey) == 0) & (tree.GetNodeWidth(nodeKey) == 0) & (tree.GetNodeHeight(nodeKey) == 0))
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Writes treeColumn elements. For column trees, each non-empty column name is written with
        /// the header at the same index and a title from GetTreeColTitle. For list trees, the names
        /// are the 1-based positions, paired with the header and title at the same index. Other
        /// tree types get no columns. Each finally closes its element even if an attribute write
        /// fails.
        /// </summary>
        private void WriteTreeColumnsData(SAPFEWSELib.GuiTree tree)
        {
            if (tree.GetTreeType() == SapGuiConsts.TREE_TYPE_COLUMN)
            {
                SAPFEWSELib.GuiCollection colNames = (SAPFEWSELib.GuiCollection)tree.GetColumnNames();
                SAPFEWSELib.GuiCollection colHeaders = (SAPFEWSELib.GuiCollection)tree.GetColumnHeaders();
                for (int i = 0, loopTo = colNames.Count - 1; i <= loopTo; i++)
                {
                    string colName = Conversions.ToString(colNames.Item(i));
                    if (!string.IsNullOrEmpty(colName))
                    {
                        string colTitle = GetTreeColTitle(tree, colName);
                        string colHeader = Conversions.ToString(colHeaders.Item(i));
                        try
                        {
                            writer.WriteStartElement("treeColumn");
                            writer.WriteAttributeString("name", colName);
                            writer.WriteAttributeString("header", colHeader);
                            writer.WriteAttributeString("title", colTitle);
                        }
                        finally { writer.WriteEndElement(); }
                    }
                }
            }
            else
            {
                if (tree.GetTreeType() == SapGuiConsts.TREE_TYPE_LIST)
                {
                    SAPFEWSELib.GuiCollection colHeaders2 = (SAPFEWSELib.GuiCollection)tree.GetColumnHeaders();
                    SAPFEWSELib.GuiCollection colTitles2 = (SAPFEWSELib.GuiCollection)tree.GetColumnTitles();
                    for (int i = 0, loopTo1 = colHeaders2.Count - 1; i <= loopTo1; i++)
                    {
                        string colHeader = Conversions.ToString(colHeaders2.Item(i));
                        // Example: the header at index 0 is written with the name "1".
                        string colName = Conversions.ToString(i + 1);
                        string colTitle = Conversions.ToString(colTitles2.Item(i));
                        try
                        {
                            writer.WriteStartElement("treeColumn");
                            writer.WriteAttributeString("name", colName);
                            writer.WriteAttributeString("header", colHeader);
                            writer.WriteAttributeString("title", colTitle);
                        }
                        finally { writer.WriteEndElement(); }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the title for a column name; when the tree throws, it logs a warning and returns
        /// "".
        /// </summary>
        private String GetTreeColTitle(SAPFEWSELib.GuiTree tree, String colName)
        {
            String colTitle = "";
            try
            {
                colTitle = tree.GetColumnTitleFromName( colName );
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                logger.WarnException("Error while getting column title for colName=" + colName, ex);
                ProjectData.ClearProjectError();
            }
            
            return colTitle;
        }

        /// <summary>
        /// A full write records title, counts and the read-only flag, then column and toolbar data.
        /// It then writes every non-empty cell when the grid is editable, but only the selected and
        /// current rows when it is read-only. A partial write writes just those selected rows. The
        /// selection element follows in both cases.
        /// </summary>
        private void WriteGridViewData(SAPFEWSELib.GuiGridView grid, bool fullWrite = true)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("Before writing grid view data");

            //Is grid-view read-only?
            bool isReadOnlyGrid = IsGridViewReadOnly(grid);

            //Write basic grid data
            if (fullWrite)
            {
                writer.WriteAttributeString("title", grid.Title);
                writer.WriteAttributeString("columnCount", Conversions.ToString(grid.ColumnCount));
                writer.WriteAttributeString("rowCount", Conversions.ToString(grid.RowCount));
                // These attributes must precede the column elements written next.
                writer.WriteAttributeString("isGridReadOnly", Conversions.ToString(isReadOnlyGrid));
                //Write columns data:
                WriteGridViewColumnsData(grid);
                WriteGridViewToolbarData(grid);
                if (!isReadOnlyGrid)
                {
                    WriteGridViewCellsData(grid);
                }
                else
                {
                    //For a read-only grid, just write the cells of the selected rows
                    WriteGridViewSelectedCellsData(grid);
                }
            }
            else
            {
                WriteGridViewSelectedCellsData(grid);
            }
            WriteGridViewSelectionData(grid);
            if (logger.IsDebugEnabled)
                logger.Debug("After writing grid view data");
        }
        
        /// <summary>
        /// Writes one column element per name in ColumnOrder, in that order. Each holds the data
        /// type, position, sort and total types, displayed title and tooltip, and each title
        /// variant as a title child. The cell type comes from row 0 and is written only when the
        /// grid has rows. An exception in a column is logged, and the finally still closes its
        /// element, so that column keeps whatever was written before the failure and the loop goes
        /// on.
        /// </summary>
        private void WriteGridViewColumnsData(SAPFEWSELib.GuiGridView grid)
        {
            SAPFEWSELib.GuiCollection colNamesCollection = (SAPFEWSELib.GuiCollection)grid.ColumnOrder;
            for (int i = 0, loopTo = colNamesCollection.Count - 1; i <= loopTo; i++)
            {
                try
                {
                    writer.WriteStartElement("column");
                    //colName
                    String colName = colNamesCollection.Item(i).ToString();
                    String dataType = grid.GetColumnDataType(colName);
                    int colPos = grid.GetColumnPosition(colName);
                    String colSortType = grid.GetColumnSortType(colName);
                    String colTotalType = grid.GetColumnTotalType(colName);
                    String colDisplayedTitle = grid.GetDisplayedColumnTitle(colName);
                    String tooltip = grid.GetColumnTooltip(colName);
                    //write col-names & titles
                    writer.WriteAttributeString("name", colName);
                    writer.WriteAttributeString("displayedTitle", colDisplayedTitle);
                    writer.WriteAttributeString("type", dataType);
                    if (grid.RowCount > 0)
                    {
                        String cellType = grid.GetCellType(0, colName);
                        writer.WriteAttributeString("cellType", cellType);
                    }
                    writer.WriteAttributeString("position", Conversions.ToString(colPos));
                    writer.WriteAttributeString("sortType", colSortType);
                    writer.WriteAttributeString("totalType", colTotalType);
                    writer.WriteAttributeString("tooltip", tooltip);
                    SAPFEWSELib.GuiCollection colTitlesCollection = (SAPFEWSELib.GuiCollection)grid.GetColumnTitles(colName);
                    for (int j = 0, loopTo1 = colTitlesCollection.Count - 1; j <= loopTo1; j++)
                    {
                        String gridColTitle = colTitlesCollection.Item(j).ToString();
                        writer.WriteElementString("title", gridColTitle);
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    logger.ErrorException("Error while writing grid view cell data for grid " + grid.Id, ex);
                    ProjectData.ClearProjectError();
                }
                finally
                {
                    writer.WriteEndElement();
                }
            }
        }
        
        private void WriteGridViewToolbarData(SAPFEWSELib.GuiGridView grid)
        {
            for (int i = 0, loopTo = grid.ToolbarButtonCount - 1; i <= loopTo; i++)
            {
                try
                {
                    writer.WriteStartElement("toolbarButton");
                    writer.WriteAttributeString("id", grid.GetToolbarButtonId(i));
                    writer.WriteAttributeString("text", grid.GetToolbarButtonText(i));
                    writer.WriteAttributeString("icon", grid.GetToolbarButtonIcon(i));
                    writer.WriteAttributeString("type", grid.GetToolbarButtonType(i));
                    writer.WriteAttributeString("tooltip", grid.GetToolbarButtonTooltip(i));
                    writer.WriteAttributeString("checked", Conversions.ToString(grid.GetToolbarButtonChecked(i)));
                    writer.WriteAttributeString("enabled", Conversions.ToString(grid.GetToolbarButtonEnabled(i)));
                }
                finally
                {
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Decides read-only by sampling at most three rows. An empty grid counts as editable, and
        /// a one-row grid is read-only when its row is. Otherwise the first, last and middle rows
        /// are checked in that order, stopping at the first editable one, and all three must be
        /// read-only. Example: 5 rows give a middle of Math.Round(1.5) = 2 under banker's rounding
        /// and a last row of 4; 4 rows give a middle of 1. Rows between the samples are not
        /// checked.
        /// </summary>
        private bool IsGridViewReadOnly(SAPFEWSELib.GuiGridView grid)
        {
            bool res = false;
            int rowCount = grid.RowCount;
            if (rowCount > 0)
            {
                int firstRow = 0;
                bool firstRowReadOnly = (bool)IsGridViewRowReadOnly(grid, firstRow);
                if (firstRowReadOnly)  // first row was read-only
                {
                    if (rowCount > 1)  //grid bigger than 1
                    {
                        //Middle row#
                        int middleRow = (int)Math.Round(rowCount / 2.0 - 1);
                        //Last row
                        int lastRow = rowCount - 1;
                        bool lastRowReadOnly;
                        bool middleRowReadOnly;
                        // The assignment inside the condition stores and tests each result; the
                        // middle row is checked only when the last row is read-only.
                        if (lastRowReadOnly = (bool)IsGridViewRowReadOnly(grid, lastRow))
                        {
                            if (middleRowReadOnly = (bool)IsGridViewRowReadOnly(grid, middleRow))
                            {
                                //This also means that the other rows (which weren't tested) are read only too.-> so grid is read-only
                                res = firstRowReadOnly & middleRowReadOnly & lastRowReadOnly;
                            }
                        }
                    }
                    else  //grid is only 1 row.-> thus read-only
                    {
                        bool lastRowReadOnly = true;
                        bool middleRowReadOnly = true;
                        res = firstRowReadOnly & middleRowReadOnly & lastRowReadOnly;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns a boxed bool: true unless some column in ColumnOrder is changeable in this row,
        /// stopping at the first changeable cell. A grid with no columns gives true.
        /// </summary>
        private Object IsGridViewRowReadOnly(SAPFEWSELib.GuiGridView grid, int row)
        {
            bool res = true;
            SAPFEWSELib.GuiCollection colNames = (SAPFEWSELib.GuiCollection)grid.ColumnOrder;
            for (int i = 0, loopTo = colNames.Length - 1; i <= loopTo; i++)
            {
                string colName = Conversions.ToString(colNames.Item(i));
                if (grid.GetCellChangeable(row, colName))
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Visits every row at every column position, taking names from ColumnOrder by position, so
        /// colIndex is the position in that order. Empty cells are dropped by
        /// WriteGridViewCellData. The work grows as rows times columns.
        /// </summary>
        private void WriteGridViewCellsData(SAPFEWSELib.GuiGridView grid)
        {
            int rowCount = grid.RowCount;
            int colCount = grid.ColumnCount;
            SAPFEWSELib.GuiCollection colNames = (SAPFEWSELib.GuiCollection)grid.ColumnOrder;
            for (int i = 0, loopTo = rowCount - 1; i <= loopTo; i++)
            {
                for (int j = 0, loopTo1 = colCount - 1; j <= loopTo1; j++)
                {
                    string colName = Conversions.ToString(colNames.Item(j));
                    WriteGridViewCellData(grid, i, j, colName);
                }
            }
        }

        /// <summary>
        /// Writes every column of each row listed in SelectedRows, then the current cell's row when
        /// there is one, that is, when CurrentCellRow is at least 0.
        /// </summary>
        private void WriteGridViewSelectedCellsData(SAPFEWSELib.GuiGridView grid)
        {
            List<long> selectedRows =  GetSelectedRowsInGrid(grid);
            //CurrentCellRow
            if (grid.CurrentCellRow >= 0)
            {
                selectedRows.Add(grid.CurrentCellRow);
            }

            int colCount = grid.ColumnCount;
            SAPFEWSELib.GuiCollection colNames = (SAPFEWSELib.GuiCollection)grid.ColumnOrder;
            foreach (long rowIndex in selectedRows)
            {
                for (int j = 0, loopTo1 = colCount - 1; j <= loopTo1; j++)
                {
                    string colName = Conversions.ToString(colNames.Item(j));
                    WriteGridViewCellData(grid, (int)rowIndex, j, colName);
                }
            }
        }

        /// <summary>
        /// Parses SelectedRows into row indexes in text order, expanding ranges inclusively:
        /// "1,4-6" gives 1, 4, 5, 6. Null or empty text gives an empty list. long.Parse throws a
        /// FormatException on any non-numeric part, and it propagates to the caller.
        /// </summary>
        private List<long> GetSelectedRowsInGrid(SAPFEWSELib.GuiGridView grid)
        {
            List<long> res = new List<long>();
            String rangesInFormat_1_5_6_10_20_25 = grid.SelectedRows;
            if (!string.IsNullOrEmpty(rangesInFormat_1_5_6_10_20_25))
            {
                //when format is either as in 1,4-5 or 1,2,7,9
                String[] rangesArray = rangesInFormat_1_5_6_10_20_25.Split(',');
                for (int i = 0; i < rangesArray.Length; i++)
                {
                    String range = rangesArray[i];
                    //If No range => just add the row
                    if (range.IndexOf("-") == -1)
                    {
                        long rowIndex = long.Parse(range);
                        res.Add(rowIndex);
                    }
                    //If Range => add all rows in the range.
                    else
                    {
                        String[] rangeCoordinaes = range.Split('-');
                        long firstRowInRange = long.Parse(rangeCoordinaes[0]);
                        long lastRowInRange = long.Parse(rangeCoordinaes[1]);
                        for (long rowIndex = firstRowInRange, loopTo = lastRowInRange; rowIndex <= loopTo; rowIndex += 1L)
                        {
                            res.Add(rowIndex);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Writes a cell element only when the cell's value is non-empty; otherwise skipped stays
        /// true and neither tag is written. Once the element is open, the finally closes it even if
        /// a later getter throws.
        /// </summary>
        private void WriteGridViewCellData(SAPFEWSELib.GuiGridView grid, int rowIndex, int colIndex, String colName)
        {
            bool skipped = true;
            try
            {
                String value = grid.GetCellValue(rowIndex, colName);
                if (value != null && value.Length > 0)
                {
                    skipped = false;
                }
                if (!skipped)
                {
                    writer.WriteStartElement("cell");
                    writer.WriteAttributeString("rowIndex", Conversions.ToString(rowIndex));
                    writer.WriteAttributeString("colIndex", Conversions.ToString(colIndex));
                    writer.WriteAttributeString("colName", colName);
                    String cellType = grid.GetCellType(rowIndex, colName);
                    String cellState = grid.GetCellState(rowIndex, colName);
                    String changeable = Conversions.ToString(grid.GetCellChangeable(rowIndex, colName));
                    String color = Conversions.ToString(grid.GetCellColor(rowIndex, colName));
                    String icon = grid.GetCellIcon(rowIndex, colName);
                    writer.WriteAttributeString("value", value);
                    writer.WriteAttributeString("type", cellType);
                    writer.WriteAttributeString("state", cellState);
                    writer.WriteAttributeString("changeable", changeable);
                    writer.WriteAttributeString("color", color);
                    writer.WriteAttributeString("icon", icon);
                }
            }
            finally
            {
                if (!skipped)
                {
                    writer.WriteEndElement();
                }
            }
        }
        
        /// <summary>
        /// Writes the selection element: current cell, selection mode, first visible row and
        /// column, a selectedColumn child per selected column, the raw SelectedRows text, and a
        /// selectedCell child per selected cell in the grid's own text form. Null column or cell
        /// collections are skipped. The finally closes the element on failure.
        /// </summary>
        private void WriteGridViewSelectionData(SAPFEWSELib.GuiGridView grid)
        {
            try
            {
                writer.WriteStartElement("selection");
                writer.WriteAttributeString("currentCellRow", Conversions.ToString(grid.CurrentCellRow));
                writer.WriteAttributeString("currentCellColumn", grid.CurrentCellColumn);
                writer.WriteAttributeString("selectionMode", grid.SelectionMode);
                writer.WriteAttributeString("firstVisibleRow", Conversions.ToString(grid.FirstVisibleRow));
                writer.WriteAttributeString("firstVisibleColumn", grid.FirstVisibleColumn);

                SAPFEWSELib.GuiCollection selectedCols = (SAPFEWSELib.GuiCollection)grid.SelectedColumns;
                if (selectedCols != null)
                {
                    for (int i = 0, loopTo = selectedCols.Count - 1; i <= loopTo; i++)
                    {
                        String colName = Conversions.ToString(selectedCols.Item(i));
                        writer.WriteStartElement("selectedColumn");
                        writer.WriteAttributeString("name", colName);
                        writer.WriteEndElement();
                    }
                }

                writer.WriteElementString("selectedRows", grid.SelectedRows);

                SAPFEWSELib.GuiCollection selectedCellsForTestRecorder = (SAPFEWSELib.GuiCollection)grid.SelectedCells;
                if (selectedCellsForTestRecorder != null)
                {
                    for (int i = 0, loopTo1 = selectedCellsForTestRecorder.Count - 1; i <= loopTo1; i++)
                    {
                        String selectedCell = Conversions.ToString(selectedCellsForTestRecorder.Item(i));
                        writer.WriteStartElement("selectedCell");
                        writer.WriteAttributeString("rownumAndColName", selectedCell);
                        writer.WriteEndElement();
                    }
                }
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// True only for a grid view whose last command has type SP and name firstVisibleRow, both
        /// compared ignoring case; WriteChangeEvent then writes no component. Any other component
        /// type, or a null command array, gives false.
        /// </summary>
        public bool IsScrollChange(SAPFEWSELib.GuiComponent component, Object commandArray)
        {
            bool res = false;
            if (component is SAPFEWSELib.GuiGridView && commandArray != null)
            {
                Array commands = (Array)commandArray;
                int len = commands.Length - 1;
                Array command = (Array)NewLateBinding.LateIndexGet(commands, new object[] { len }, null);
                string type = Conversions.ToString(NewLateBinding.LateIndexGet(command, new object[] { 0 }, null));
                string cmdSp = Conversions.ToString(NewLateBinding.LateIndexGet(command, new object[] { 1 }, null));
                if (string.Equals(type, "SP", StringComparison.CurrentCultureIgnoreCase) & string.Equals(cmdSp, "firstVisibleRow", StringComparison.CurrentCultureIgnoreCase))
                {
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Writes table attributes onto the open component element: focused row and column,
        /// vertical scroll position (0 without a scrollbar) and visible row count. A full write
        /// then adds only the row holding the tracked F4 field, and only when that row is on
        /// screen. A partial write adds the current row with only the current cell.
        /// </summary>
        private void WriteTable(SAPFEWSELib.GuiTableControl table, bool fullWrite)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("Before writing table. fullWrite = " + fullWrite.ToString());
            

            int currRow = table.CurrentRow;
            int currCol = table.CurrentCol;

            int vscrollPosition = table.VerticalScrollbar != null ? table.VerticalScrollbar.Position : 0;
            writer.WriteAttributeString("focusedRow", Conversions.ToString(currRow));
            writer.WriteAttributeString("focusedColumn", Conversions.ToString(currCol));
            writer.WriteAttributeString("vscrollPosition", Conversions.ToString(vscrollPosition));

            int visibleRowCount = table.VisibleRowCount;
            writer.WriteAttributeString("visibleRowCount", Conversions.ToString(visibleRowCount));

            if (fullWrite)
            {
                int firstVisibleRow = vscrollPosition;
                // Example: a scroll position of 10 with 5 visible rows covers absolute rows 10 to
                // 14.
                int lastVisibleRow = firstVisibleRow + visibleRowCount - 1;
                //Additionally we need to add the f4-row - if exists - the problem is that it can be outside the scope of the visible rows!
                int f4RowIndex = getF4RowIndex(table);

                if ((f4RowIndex >= firstVisibleRow) & (f4RowIndex <= lastVisibleRow))
                {
                    //Write the f4 row
                    WriteTableRow(table, f4RowIndex);
                }
            }
            else
            {
                if ((currRow >= 0) & (currCol >= 0))
                {
                    // CurrentRow is treated as relative to the first visible row and shifted to
                    // absolute: current row 2 at scroll position 10 writes row 12. Both indexes
                    // must be non-negative.
                    WriteTableRow(table, currRow + vscrollPosition, currCol);
                }
            }
            if (logger.IsDebugEnabled)
                logger.Debug("After writing table");
        }


        /// <summary>
        /// Writes an absolute table row as a container component element with selectable, selected,
        /// length and child count. Without colIndex (default -1), each child that is a visual
        /// component with non-empty text is written fully. With colIndex, only the child at that
        /// position is written. A negative index, or a row the table does not return, writes
        /// nothing.
        /// </summary>
        private void WriteTableRow(SAPFEWSELib.GuiTableControl table, int rowIndex, int colIndex = -1)
        {
            if(rowIndex>=0)
            {
                SAPFEWSELib.GuiTableRow row = table.GetAbsoluteRow(rowIndex);
                if (row != null)
                {
                    try
                    {
                        writer.WriteStartElement("component");
                        //Write type
                        writer.WriteAttributeString("type", row.Type);
                        writer.WriteAttributeString("typeNumber", row.TypeAsNumber.ToString());
                        writer.WriteAttributeString("containerType", "true");
                        writer.WriteAttributeString("index", rowIndex.ToString());
                        writer.WriteAttributeString("selectable", Conversions.ToString(row.Selectable));
                        writer.WriteAttributeString("selected", Conversions.ToString(row.Selected));
                        writer.WriteAttributeString("length", Conversions.ToString(row.Length));

                        //Since it's a container, children will be written
                        writer.WriteAttributeString("count", Conversions.ToString(row.Count));
                        MemoryUtil memUtil = new MemoryUtil();
                        if (colIndex < 0)
                        {
                            for (int i = 0, loopTo = row.Count - 1; i <= loopTo; i++)
                            {
                                SAPFEWSELib.GuiComponent child = row.Item(i);
                                if (child is SAPFEWSELib.GuiVComponent && !string.IsNullOrEmpty(((SAPFEWSELib.GuiVComponent)child).Text))
                                {
                                    WriteComponent(child, true, "component", true);
                                }
                                object releasedChild = child;
                                memUtil.ReleaseChild(ref releasedChild);
                                child = (SAPFEWSELib.GuiComponent)releasedChild;
                            }
                        }
                        else
                        {
                            SAPFEWSELib.GuiComponent child = row.Item(colIndex);
                            if (child != null)
                            {
                                WriteComponent(child, true, "component", true);
                                object releasedChild = child;
                                memUtil.ReleaseChild(ref releasedChild);
                                child = (SAPFEWSELib.GuiComponent)releasedChild;
                            }
                        }
                    }
                    finally
                    {
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Turns the tracked F4 field id into an absolute row of this table: the row taken from the
        /// id's [col,row] suffix plus the vertical scroll position. Example: a field ending in
        /// [3,2] at scroll position 10 gives row 12. When the id is missing or belongs to another
        /// table, the row part stays -1.
        /// </summary>
        private int getF4RowIndex(SAPFEWSELib.GuiTableControl table)
        {
            string f4FieldId = f4Tracker.GetF4FieldId();
            int fieldRowIndex = -1;
            int fieldColIndex = -1;
            if (!string.IsNullOrEmpty(f4FieldId))
                this.extractRowAndColumnIndexes(table, f4FieldId, ref fieldRowIndex, ref fieldColIndex);
             
            int res = fieldRowIndex;
            if (table.VerticalScrollbar != null)
            {
                res = table.VerticalScrollbar.Position + fieldRowIndex;
            }
            return res;
        }

        private bool checkIfF4Row(SAPFEWSELib.GuiTableControl table, int rowIndex)
        {
            bool res = false;
            string f4FieldId = f4Tracker.GetF4FieldId();
            int fieldRowIndex = 0;
            int fieldColIndex = 0;
            if (!string.IsNullOrEmpty(f4FieldId))
            {
                extractRowAndColumnIndexes(table, f4FieldId, ref fieldRowIndex, ref fieldColIndex);
                if (fieldRowIndex >= 0)
                {
                    int fieldAbsoluteRowIndex = fieldRowIndex;
                    if (table.VerticalScrollbar!=null)
                    {
                        fieldAbsoluteRowIndex = table.VerticalScrollbar.Position + fieldRowIndex;
                    }
                    if(fieldAbsoluteRowIndex==rowIndex)
                    {
                        
                        res = true;
                    }
                }
            }
            return res;
        }
        /**
		 * sets fieldId's row-index and col-index within the table (from an id ending with [col,row]); -1 when they can't be extracted.
		 */
        private void extractRowAndColumnIndexes(SAPFEWSELib.GuiTableControl table, string fieldId, ref int fieldRowIndex, ref int fieldColIndex )
        {
            // Both are reset first, so any path that fails to parse leaves them at -1.
            fieldRowIndex = -1;
            fieldColIndex = -1;
            String tableId = table.Id;
            // Only ids that begin with this table's id are parsed; String.StartsWith(string)
            // compares in a culture-sensitive way.
            if (!String.IsNullOrEmpty(fieldId) && fieldId.StartsWith(tableId))
            {
                String fieldIdSuffix = fieldId.Substring(tableId.Length);
                int startIndex = fieldIdSuffix.LastIndexOf("[") + 1;
                // Takes the text after the last '[' and drops the final character, expected to be
                // ']'. Example: with table id wnd[0]/usr/tblT and field id
                // wnd[0]/usr/tblT/txtF[3,2], the suffix is /txtF[3,2] and the text is "3,2",
                // giving column 3 and row 2.
                String combinedColAndRowIDs = fieldIdSuffix.Substring(startIndex, fieldIdSuffix.Length - startIndex - 1);
                //Should look like [col,row]
                String[] combinedColAndRowIDsArray = combinedColAndRowIDs.Split(',');
                if (combinedColAndRowIDsArray.Length == 2)
                {
                    // int.Parse throws on non-numeric parts. Anything other than exactly two
                    // comma-separated parts leaves both indexes at -1.
                    fieldColIndex = int.Parse(combinedColAndRowIDsArray[0]);
                    fieldRowIndex = int.Parse(combinedColAndRowIDsArray[1]);
                }
            }
        }

        /// <summary>
        /// Inside a menubar element, writes only the path to the menu chosen in the current change
        /// event. The chosen id is found through a late-bound FindById on the menubar's parent. Its
        /// chain of GuiMenu parents is then collected upward, reversed so the top-level menu comes
        /// first, and written as nested component elements. Outside a menu change selectedGuiMenuId
        /// is null, so nothing is written.
        /// </summary>
        private void WriteMenubar(SAPFEWSELib.GuiMenubar guiMenubar, bool fullWrite)
        {
            if (!string.IsNullOrEmpty(selectedGuiMenuId))
            {
                SAPFEWSELib.GuiComponent selectedMenu = (SAPFEWSELib.GuiComponent)NewLateBinding.LateGet(guiMenubar.Parent, null, "FindById", new object[] { selectedGuiMenuId }, null, null, null);
                if (selectedMenu != null && selectedMenu is SAPFEWSELib.GuiMenu)
                {
                    SAPFEWSELib.GuiMenu thisMenu = (SAPFEWSELib.GuiMenu)selectedMenu;
                    List<SAPFEWSELib.GuiComponent> compPath = new List<SAPFEWSELib.GuiComponent>();
                    SAPFEWSELib.GuiMenu menu = thisMenu;
                    while (menu != null)
                    {
                        compPath.Add((SAPFEWSELib.GuiComponent)menu);
                        SAPFEWSELib.GuiComponent parent = menu.Parent;
                        if (parent != null && parent is SAPFEWSELib.GuiMenu)
                        {
                            menu = (SAPFEWSELib.GuiMenu)parent;
                        }
                        else
                        {
                            menu = null;
                        }
                    }
                    compPath.Reverse();
                    WriteComponentsPath(compPath);
                }
            }
        }

        /// <summary>
        /// Writes the list as nested component elements with partial component data, each element
        /// containing the next. The list is consumed, losing its first entry on each recursive
        /// call. Example: [File, Save] gives a component File that contains a component Save.
        /// </summary>
        private void WriteComponentsPath(List<SAPFEWSELib.GuiComponent> compPath)
        {
            if (compPath != null && compPath.Count > 0)
            {
                SAPFEWSELib.GuiComponent thisComp = compPath[0];
                compPath.RemoveAt(0);
                try
                {
                    writer.WriteStartElement("component");
                    WriteCurrentComponentData(thisComp, false);
                    WriteComponentsPath(compPath);
                }
                finally
                {
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Climbs GuiMenu parents until it finds a GuiMenubar and returns it. Returns null when the
        /// chain reaches a null parent or any other component type.
        /// </summary>
        private SAPFEWSELib.GuiMenubar GetParentMenuBar(SAPFEWSELib.GuiMenu menu)
        {
            SAPFEWSELib.GuiMenubar res = null;
            SAPFEWSELib.GuiMenu currMenu = menu;
            while (res==null && currMenu != null)
            {
                SAPFEWSELib.GuiComponent parentComp =  currMenu.Parent;
                if (parentComp != null)
                {
                    if (parentComp is SAPFEWSELib.GuiMenu)
                    {
                        currMenu = (SAPFEWSELib.GuiMenu)parentComp;
                    }
                    else if (parentComp is SAPFEWSELib.GuiMenubar)
                    {
                        res = (SAPFEWSELib.GuiMenubar)parentComp;
                    }
                    else
                    {
                        currMenu = null;
                    }
                }
                else
                {
                    currMenu = null;
                }
            }
            return res;
        }

        /// <summary>
        /// Writes one component as an element named elementName: its own attributes first, then
        /// what its kind adds (scroll positions, shell, table, menubar or window data), then, on a
        /// full write with writeChildren set, its children. A partial write (fullWrite false) keeps
        /// to what identifies the component and its current state. While an end-request event is
        /// written, every component written goes into the screen map. A null component writes
        /// nothing, and neither does a dialog shell on SAP GUI versions whose dialog shells are not
        /// recorded.
        /// </summary>
        internal void WriteComponent(SAPFEWSELib.GuiComponent comp, bool fullWrite, String elementName, bool writeChildren)
        {
            if (comp == null || (comp is SAPFEWSELib.GuiDialogShell && !isGuiDialogShellRecorded))
            {
                return;
            }
            try
            {
                writer.WriteStartElement(elementName);
                WriteCurrentComponentData(comp, fullWrite);
                if (screenMap != null)
                {
                    // Each entry holds the name, type number and id. Components rejected at the
                    // top never reach the map.
                    screenMap.Add(comp.Name, comp.TypeAsNumber, comp.Id);
                }
                if (comp is SAPFEWSELib.GuiUserArea)
                {
                    // Written as hscrollPosition and vscrollPosition, like the table's attribute.
                    SAPFEWSELib.GuiUserArea userArea = (SAPFEWSELib.GuiUserArea)comp;
                    if (userArea.HorizontalScrollbar != null)
                        WriteGuidScrollbarData(userArea.HorizontalScrollbar, "h");
                    if (userArea.VerticalScrollbar != null)
                        WriteGuidScrollbarData(userArea.VerticalScrollbar, "v");
                }

                // Only one kind-specific writer runs, chosen in this order: shell, table control,
                // menubar, frame window.
                if (comp is SAPFEWSELib.GuiShell)
                {
                    WriteGuiShellData((SAPFEWSELib.GuiShell)comp, fullWrite);
                }
                else if (comp is SAPFEWSELib.GuiTableControl)
                {
                    WriteTable((SAPFEWSELib.GuiTableControl)comp, fullWrite);
                }
                else if (comp is SAPFEWSELib.GuiMenubar)
                {
                    WriteMenubar((SAPFEWSELib.GuiMenubar)comp, fullWrite);
                }
                else if (comp is SAPFEWSELib.GuiFrameWindow)
                {
                    WriteWindow((SAPFEWSELib.GuiFrameWindow)comp, fullWrite, writeChildren);
                }

                // Children are written only on a full write that also allows them. For tables and
                // menubars, WriteContainerData skips its loop.
                if (fullWrite && writeChildren && comp is SAPFEWSELib.GuiVContainer)
                {
                    WriteContainerData((SAPFEWSELib.GuiVContainer)comp);
                }
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the component's own attributes onto the element that is open, so it must run
        /// before any child element: id, name, type, type number, whether it is a container, and
        /// for visual components their text, whether they can be changed, their screen position
        /// and the value of check boxes, radio buttons, combo boxes and tab strips. A full write
        /// adds the tooltip.
        /// </summary>
        private void WriteCurrentComponentData(SAPFEWSELib.GuiComponent comp, bool fullWrite)
        {
            writer.WriteAttributeString("id", comp.Id);
            writer.WriteAttributeString("name", comp.Name);
            writer.WriteAttributeString("type", comp.Type);
            writer.WriteAttributeString("typeNumber", comp.TypeAsNumber.ToString());
            // Visual and non-visual containers both count as containers.
            writer.WriteAttributeString("containerType", (comp is SAPFEWSELib.GuiVContainer || comp is SAPFEWSELib.GuiContainer) ? "true" : "false");
            if (comp is SAPFEWSELib.GuiVComponent)
            {
                SAPFEWSELib.GuiVComponent vcomp = (SAPFEWSELib.GuiVComponent)comp;
                writer.WriteAttributeString("text", vcomp.Text);
                writer.WriteAttributeString("changeable", Conversions.ToString(vcomp.Changeable));
                writer.WriteAttributeString("left", vcomp.ScreenLeft.ToString());
                writer.WriteAttributeString("top", vcomp.ScreenTop.ToString());
                writer.WriteAttributeString("width", vcomp.Width.ToString());
                writer.WriteAttributeString("height", vcomp.Height.ToString());
                if (fullWrite)
                {
                    writer.WriteAttributeString("tooltip", vcomp.Tooltip);
                }
            }

            if (comp is SAPFEWSELib.GuiCheckBox)
            {
                writer.WriteAttributeString("selected", Conversions.ToString(((SAPFEWSELib.GuiCheckBox)comp).Selected));
            }
            else if (comp is SAPFEWSELib.GuiRadioButton)
            {
                writer.WriteAttributeString("selected", Conversions.ToString(((SAPFEWSELib.GuiRadioButton)comp).Selected));
            }
            else if (comp is SAPFEWSELib.GuiComboBox)
            {
                writer.WriteAttributeString("key", ((SAPFEWSELib.GuiComboBox)comp).Key);
            }
            else if (comp is SAPFEWSELib.GuiTabStrip)
            {
                SAPFEWSELib.GuiTab selectedTab = ((SAPFEWSELib.GuiTabStrip)comp).SelectedTab;
                if (selectedTab != null)
                {
                    writer.WriteAttributeString("selectedTab", selectedTab.Id);
                }
            }
        }

        /// <summary>
        /// On a list-processing screen the list lines are plain labels and check boxes whose ids
        /// end in [column,row]. The changed component is written, then every other component with
        /// text on the same row of its container as rowComponent elements, so the row can be
        /// recognised again.
        /// </summary>
        private void WriteComponentForListProcessing(SAPFEWSELib.GuiComponent component, SAPFEWSELib.GuiSession session)
        {
            WriteComponent(component, false, "component", false);
            if (component != null && component.Parent is SAPFEWSELib.GuiVContainer)
            {
                String rowNumber = GetRowNumberFromId(component.Id);
                if (rowNumber.Length > 0)
                {
                    SAPFEWSELib.GuiVContainer container = (SAPFEWSELib.GuiVContainer)component.Parent;
                    for (int i = 0, loopTo = GetChildrenCount(container) - 1; i <= loopTo; i++)
                    {
                        SAPFEWSELib.GuiComponent child = GetChild(container, i);
                        // A neighbour must differ from the changed component, have the same row
                        // string and have non-empty text. It is written fully, but without its own
                        // children.
                        if (child.Id != component.Id && string.Equals(GetRowNumberFromId(child.Id), rowNumber)
                            && child is SAPFEWSELib.GuiVComponent && !string.IsNullOrEmpty(((SAPFEWSELib.GuiVComponent)child).Text))
                        {
                            WriteComponent(child, true, "rowComponent", false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a tree node as an element named elementName: key, path, text, parent key and
        /// folder state; an empty key writes nothing. With writeChildNodes the displayed children
        /// of an expanded folder follow as childNode elements, and theirs in turn. With
        /// writeParents the node's parents follow as parentNode elements, nearest first. While a
        /// tree map is being built, each node written goes into it.
        /// </summary>
        private void WriteTreeNode(String elementName, SAPFEWSELib.GuiTree tree, String nodeKey, bool writeChildNodes, bool writeParents)
        {
            if (string.IsNullOrEmpty(nodeKey))
            {
                return;
            }
            String path = tree.GetNodePathByKey(nodeKey);
            String text = tree.GetNodeTextByKey(nodeKey);
            bool isFolder = tree.IsFolder(nodeKey);
            bool isExpanded = isFolder && tree.IsFolderExpanded(nodeKey);
            // treemap is non-null only inside WriteTreeData during an end-request event. The node
            // is recorded before its element is written.
            if (treemap != null)
            {
                treemap.AddToMap(nodeKey, text);
            }
            try
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString("key", nodeKey);
                writer.WriteAttributeString("path", path);
                writer.WriteAttributeString("text", text);
                writer.WriteAttributeString("parentKey", tree.GetParent(nodeKey));
                writer.WriteAttributeString("isFolder", Conversions.ToString(isFolder));
                writer.WriteAttributeString("isExpanded", Conversions.ToString(isExpanded));
                if (writeParents)
                {
                    String parentKey = tree.GetParent(nodeKey);
                    while (!string.IsNullOrEmpty(parentKey))
                    {
                        writer.WriteStartElement("parentNode");
                        writer.WriteAttributeString("key", parentKey);
                        writer.WriteAttributeString("text", tree.GetNodeTextByKey(parentKey));
                        writer.WriteEndElement();
                        parentKey = tree.GetParent(parentKey);
                    }
                }
                if (writeChildNodes && isExpanded)
                {
                    // Children are reached by their 1-based paths below this node's path.
                    for (int i = 1, loopTo = tree.GetNodeChildrenCount(nodeKey); i <= loopTo; i++)
                    {
                        // Example: a node at path 2\1 with three children looks up 2\1\1, 2\1\2
                        // and 2\1\3.
                        String childKey = tree.GetNodeKeyByPath(path + "\\" + i);
                        if (!string.IsNullOrEmpty(childKey) && ShouldWriteTreeNode(tree, childKey))
                        {
                            WriteTreeNode("childNode", tree, childKey, true, false);
                        }
                    }
                }
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the component that had the focus when the request started (tracked through the
        /// focus-change events) as a focusedComponent element between the events, partially and
        /// without children. Nothing is written when no focus is tracked or the component is gone.
        /// </summary>
        internal void WriteFocusedComponent(SAPFEWSELib.GuiSession session)
        {
            if (session != null && !string.IsNullOrEmpty(this.FocusedComponentId))
            {
                // With false as its second argument, FindById returns null for an id that is no
                // longer on screen instead of throwing, and WriteComponent ignores null.
                SAPFEWSELib.GuiComponent focused = session.FindById(this.FocusedComponentId, false);
                WriteComponent(focused, false, "focusedComponent", false);
                // Flushed here because this output falls between events, after the last EndEvent
                // flush.
                writer.Flush();
            }
        }

        /// <summary>
        /// Remembers when writing an event started. StartEvent and EndEvent pair this with
        /// EndDurationCounter, so nested starts are popped in reverse order.
        /// </summary>
        private void StartDurationCounter()
        {
            startDurations.Push(DateTime.Now);
        }

        /// <summary>
        /// Pops the start time of the event just closed and logs how long writing it took.
        /// </summary>
        private void EndDurationCounter()
        {
            if (startDurations.Count > 0)
            {
                // The count check stops an EndEvent without a matching start from throwing on an
                // empty stack.
                DateTime start = startDurations.Pop();
                if (logger.IsDebugEnabled)
                    logger.Debug("event written in " + GetDateDiff(start, DateTime.Now) + " (h:m:s)");
            }
        }
    }
}
