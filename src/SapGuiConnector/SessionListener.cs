/*
 * Turns the events of one SAP GUI session into events of this class, passes them to an optional
 * recorder, and times the handling through optional performance statistics. SetSession moves the
 * handlers from the previous session to a new one. The StartRequest, EndRequest, Change and
 * ContextMenu handlers share the currentEvent field as a guard: while one of them runs, any of
 * these four that arrives is logged and dropped. Each handler resets the field to NONE in a
 * finally block, so one failure cannot block later events. Exceptions from subscribers and the
 * recorder are logged rather than passed back to SAP GUI.
 */
using NLog;
using WeltaRa.Statistics;
using Microsoft.VisualBasic;
using SAPFEWSELib;
using System;

namespace SapGuiConnector
{
    public partial class SessionListener
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public delegate void StartRequestEventHandler();
        public event StartRequestEventHandler StartRequest;

        public delegate void EndRequestEventHandler();
        public event EndRequestEventHandler EndRequest;

        public delegate void ChangeEventHandler();
        public event ChangeEventHandler Change;

        public delegate void StartProcessingEventHandler();
        public event StartProcessingEventHandler StartProcessing;

        public delegate void EndProcessingEventHandler();
        public event EndProcessingEventHandler EndProcessing;

        public delegate void GuiChangedEventHandler(GuiComponent component, object commandArray);
        public event GuiChangedEventHandler GuiChanged;

        public delegate void ContextMenuEventHandler(GuiVComponent component);
        public event ContextMenuEventHandler ContextMenu;

        private SapGuiCOMConnector comConnector;

        private GuiSession session;
        private SapGuiRecorder recorder;
        /// <summary>
        /// Records which guarded handler is running. NONE means none is running, and only then is a
        /// new guarded event handled.
        /// </summary>
        private CurrentEvent currentEvent;

        /// <summary>
        /// This may stay null, and every use is checked, so statistics are optional.
        /// </summary>
        private RecorderPerformanceStatistics recorderPerformanceStatistics;





        /// <summary>
        /// The recorder may be null, in which case the handlers only raise this class's events. No
        /// session is attached until SetSession is called.
        /// </summary>
        internal SessionListener(SapGuiCOMConnector comConnector, SapGuiRecorder recorder)
        {
            session = null;
            this.recorder = null;
            currentEvent = CurrentEvent.NONE;
            this.recorder = recorder;
            this.comConnector = comConnector;
        }

        internal void SetSession(GuiSession guiSession)
        {
            // Detaching first means the old session no longer reaches these handlers. A null
            // session only detaches, because InitEventListeners skips null.
            RemoveEventListeners();
            session = guiSession;
            InitEventListeners();
        }

        /// <summary>
        /// Requires a session set by SetSession; otherwise session is null and reading Id throws.
        /// </summary>
        public string Id()
        {
            return session.Id;
        }


        /// <summary>
        /// The object passed by ref is kept, so later handling reports to that same instance.
        /// </summary>
        internal void SetRecorderPerformanceStatistics(ref RecorderPerformanceStatistics recorderPerformanceStatistics)
        {
            this.recorderPerformanceStatistics = recorderPerformanceStatistics;
        }

        private void GuiSession_StartRequest(GuiSession session)
        {
            // The statistics start and end calls bracket only the handled case, so a dropped event
            // records nothing.
            if (currentEvent == CurrentEvent.NONE)
            {


                if (recorderPerformanceStatistics != null)
                {
                    recorderPerformanceStatistics.startRequestHandlingStarted();
                }


                try
                {
                    currentEvent = CurrentEvent.START_REQUEST;
                    logger.Debug("StartRequest event was raised");
                    StartRequestEventHandler startRequestEvent = StartRequest;
                    if (startRequestEvent != null)
                    {
                        startRequestEvent();
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("error in session_startRequest event", ex);
                }
                finally
                {
                    currentEvent = CurrentEvent.NONE;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("After handling StartRequest event.");
                    }
                }
                // This runs after the finally block. Since all exceptions are caught above, it is
                // reached whenever the start was recorded.
                if (recorderPerformanceStatistics != null)
                {
                    recorderPerformanceStatistics.startRequestHandlingEnd();
                }
            }
            else
            {
                // The cast logs the numeric value of the event already in progress.
                logger.Warn("Start Request event while recorder is in another event: " + (int)currentEvent);
            }
        }

        private void GuiSession_EndRequest(GuiSession session)
        {
            if (currentEvent == CurrentEvent.NONE)
            {
                if (recorderPerformanceStatistics != null)
                {
                    recorderPerformanceStatistics.endRequestHandlingStart();
                }


                try
                {
                    currentEvent = CurrentEvent.END_REQUEST;
                    logger.Debug("EndRequest event was raised");
                    // The map is cleared first, so that if the recorder is absent or anything
                    // below throws, no screen map from the previous request remains.
                    comConnector.currentScreenMap = null;

                    // Subscribers see the events in this order: StartProcessing, then EndRequest,
                    // then the recorder reads the screen, then EndProcessing in the finally block.
                    StartProcessingEventHandler startProcessingEvent = StartProcessing;
                    if (startProcessingEvent != null)
                    {
                        startProcessingEvent();
                    }
                    EndRequestEventHandler endRequestEvent = EndRequest;
                    if (endRequestEvent != null)
                    {
                        endRequestEvent();
                    }
                    if (recorder != null)
                    {
                        // The recorder's result becomes the connector's screen map for the request
                        // that just ended.
                        comConnector.currentScreenMap = recorder.GuiSession_EndRequest(session);
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("error in session_endRequest event", ex);
                }
                finally
                {
                    // EndProcessing is raised even after a failure above. Its own exceptions are
                    // caught here so that the guard below is still reset.
                    try
                    {
                        EndProcessingEventHandler endProcessingEvent = EndProcessing;
                        if (endProcessingEvent != null)
                        {
                            endProcessingEvent();
                        }
                    }
                    catch (Exception en2)
                    {
                        logger.ErrorException("error in session_endRequest event - finally", en2);
                    }
                    currentEvent = CurrentEvent.NONE;

                    if (recorderPerformanceStatistics != null)
                    {
                        // Transaction, program and screen number are read from the session at the
                        // end of handling, after subscribers and the recorder have run.
                        recorderPerformanceStatistics.endRequestHandlingEnd(session.Info.Transaction, session.Info.Program, session.Info.ScreenNumber);
                    }


                    logger.Debug("Done handling EndRequest event.");
                }

            }
            else
            {
                logger.Warn("End Request event while recorder is in another event: " + (int)currentEvent);
            }
        }


        private void GuiSession_Change(GuiSession session, GuiComponent component, object commandArray)
        {
            if (currentEvent == CurrentEvent.NONE)
            {
                if (recorderPerformanceStatistics != null)
                {
                    recorderPerformanceStatistics.changeEventHandlingStart();
                }

                try
                {
                    currentEvent = CurrentEvent.CHANGE;
                    logger.Debug("Change event was raised");

                    ChangeEventHandler changeEvent = Change;
                    if (changeEvent != null)
                    {
                        changeEvent();
                    }
                    // Change subscribers get no arguments. GuiChanged subscribers get the
                    // component and command array as SAP GUI passed them, and the recorder sees
                    // them last.
                    GuiChangedEventHandler guiChangedEvent = GuiChanged;
                    if (guiChangedEvent != null)
                    {
                        guiChangedEvent(component, commandArray);
                    }
                    if (recorder != null)
                    {
                        recorder.GuiSession_Change(session, component, commandArray);
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("error in session_change event", ex);
                }
                finally
                {
                    currentEvent = CurrentEvent.NONE;
                    if (recorderPerformanceStatistics != null)
                    {
                        recorderPerformanceStatistics.changeEventHandlingEnd();
                    }
                    logger.Debug("After handling change event");
                }
            }
            else
            {
                logger.Warn("Change event while recorder is in another event: " + (int)currentEvent);
            }
        }


        private void GuiSession_ContextMenu(GuiSession session, GuiVComponent component)
        {
            // Context menus are guarded like the other events but record no statistics.
            if (currentEvent == CurrentEvent.NONE)
            {
                try
                {
                    currentEvent = CurrentEvent.CONTEXT_MENU;
                    logger.Debug("ContextMenu event was raised");
                    ContextMenuEventHandler contextMenuEvent = ContextMenu;
                    if (contextMenuEvent != null)
                    {
                        contextMenuEvent(component);
                    }
                    if (recorder != null)
                    {
                        recorder.GuiSession_ContextMenu(session, component);
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("error in session_context_menu event", ex);
                }
                finally
                {
                    currentEvent = CurrentEvent.NONE;
                    logger.Debug("After handling ContextMenu event.");
                }
            }
            else
            {
                logger.Warn("ContextMenu event while recorder is in another event: " + (int)currentEvent);
            }
        }

        /// <summary>
        /// Focus changes bypass the currentEvent guard, so this handler runs even while another
        /// handler is active, and it never changes that field.
        /// </summary>
        private void GuiSession_FocusChange(GuiSession session, GuiVComponent vcomponent)
        {
            try
            {
                logger.Debug("Before handling focus change event");

                if (recorderPerformanceStatistics != null)
                {
                    recorderPerformanceStatistics.focusChangedEventHandlingStart();
                }

                if (recorder != null)
                {
                    recorder.GuiSession_FocusChange(session, vcomponent);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in Session_FocusChange event", ex);
            }
            // This sits outside the try, so the end is recorded even when the recorder throws.
            if (recorderPerformanceStatistics != null)
            {
                recorderPerformanceStatistics.focusChangedEventHandlingEnd();
            }
            logger.Debug("After handling focus change event");
        }

        /// <summary>
        /// Hooks the session's events to the handlers above. Without a session nothing is hooked.
        /// </summary>
        private void InitEventListeners()
        {
            if (session != null)
            {
                logger.Debug("add event listeners to session " + session.Id);
                session.StartRequest += GuiSession_StartRequest;
                session.EndRequest += GuiSession_EndRequest;
                session.Change += GuiSession_Change;
                session.ContextMenu += GuiSession_ContextMenu;
                session.FocusChanged += GuiSession_FocusChange;
            }
        }

        /// <summary>
        /// Unhooks what InitEventListeners hooked on the current session, if any.
        /// </summary>
        private void RemoveEventListeners()
        {
            if (session != null)
            {
                logger.Debug("remove event listeners from session " + session.Id);
                session.StartRequest -= GuiSession_StartRequest;
                session.EndRequest -= GuiSession_EndRequest;
                session.Change -= GuiSession_Change;
                session.ContextMenu -= GuiSession_ContextMenu;
                session.FocusChanged -= GuiSession_FocusChange;
            }
        }

    }
}
