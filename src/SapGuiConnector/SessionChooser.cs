/*
 * Lists the sessions open in the connector's SAP GUI application and hands the one a caller picks
 * to the connector through InitSession. GetCurrentSesssions rebuilds two parallel lists: the
 * GuiSession objects and their display texts. The index-based methods read position i of both
 * lists, so they are valid only after that call and until Disconnect clears the lists. A session
 * can also be picked by id, which searches the live application directly. A new session can be
 * created beside a listed one: the connection's count is checked against a limit of six, a session
 * is requested, the count is polled, and the session at the first free session number is chosen.
 */
using NLog;
using SAPFEWSELib;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SapGuiConnector
{
    public partial class SessionChooser
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private SapGuiCOMConnector comConnector;

        /// <summary>
        /// Index i of this list and index i of currentSessions describe the same session; both
        /// lists are replaced together on each rebuild.
        /// </summary>
        private List<string> currentSessionStrings;
        private List<GuiSession> currentSessions;

        public SessionChooser(SapGuiCOMConnector comConnector)
        {
            this.comConnector = comConnector;
        }

        /// <summary>
        /// Each call walks the application again, so indexes taken from an earlier call may point
        /// to different sessions afterwards.
        /// </summary>
        public List<string> GetCurrentSesssions()
        {
            BuildCurrentSessionList();
            return currentSessionStrings;
        }

        /// <summary>
        /// Walks every session of every connection, in collection order, and fills both lists in
        /// step: the session and the text shown for it.
        /// </summary>
        private void BuildCurrentSessionList()
        {
            currentSessionStrings = new List<string>();
            currentSessions = new List<GuiSession>();
            GuiApplication app = comConnector.app;
            // Connections and sessions are indexed from 0 up to Count - 1. Entries that come back
            // null are skipped, so list positions need not match collection positions.
            for (int idx = 0; idx <= app.Connections.Count - 1; idx++)
            {
                GuiConnection connection = (GuiConnection)app.Connections.Item(idx);
                if (connection != null)
                {
                    for (int idx1 = 0; idx1 <= connection.Sessions.Count - 1; idx1++)
                    {
                        GuiSession session = (GuiSession)connection.Sessions.Item(idx1);
                        if (session != null)
                        {
                            currentSessions.Add(session);
                            currentSessionStrings.Add(BuildSessionString(comConnector, session, session.Info.SessionNumber));
                        }
                    }
                }
            }
            logger.Info("found " + currentSessions.Count + " sessions");
        }

        /// <summary>
        /// The text a user recognises a session by, as SAP GUI shows it in the status bar: system,
        /// session number in brackets and client, then user and transaction. Example:
        /// "PRD (2) 100 BOB VA01". The text comes from the session alone; the connector is not read.
        /// </summary>
        internal static string BuildSessionString(SapGuiCOMConnector comConnector, GuiSession session, int sessionNumber)
        {
            GuiSessionInfo info = session.Info;
            return info.SystemName + " (" + sessionNumber + ") " + info.Client + " " + info.User + " " + info.Transaction;
        }

        /// <summary>
        /// Forgets the sessions listed by the last GetCurrentSesssions call. They are not released
        /// here: the chosen one is still the connector's session, and the connector releases it
        /// in its own Disconnect, which runs after this one.
        /// </summary>
        public void Disconnect()
        {
            logger.Info("disconnect session chooser");
            currentSessions = null;
            currentSessionStrings = null;
        }

        /// <summary>
        /// A session counts as logged in when its info reports a non-empty user name; a null
        /// session or null info counts as not logged in. The index must be valid for the last built
        /// list, or the List indexer throws.
        /// </summary>
        public bool IsLoggedInConnection(int index)
        {
            GuiSession session = null;
            session = currentSessions[index];
            if (session != null)
            {
                GuiSessionInfo sessionInfo = session.Info;
                if (sessionInfo != null)
                {
                    string userName = sessionInfo.User;
                    if (userName != null && userName.Length > 0)
                    {
                        logger.Info("session " + currentSessionStrings[index] + " logged in as " + userName);
                        return true;
                    }
                }
            }
            logger.Info("session " + currentSessionStrings[index] + " not logged in ");
            return false;
        }

        public bool IsLowSpeedConnection(int index)
        {
            // There is no null check here, so the session and its info must exist.
            bool ret = currentSessions[index].Info.IsLowSpeedConnection;
            logger.Info("session " + currentSessionStrings[index] + " low speed connection = " + ret.ToString());
            return ret;
        }


        public void ChooseSession(int index)
        {
            GuiSession session = null;
            logger.Info("choosing session: " + currentSessionStrings[index]);
            session = currentSessions[index];
            // The connector takes over the chosen session, while this list keeps its own reference
            // to it.
            comConnector.InitSession(session);
        }

        /// <summary>
        /// This searches the live application rather than the cached lists, so it works without a
        /// prior GetCurrentSesssions call. Every session whose id matches is passed to InitSession,
        /// and an id that matches none changes nothing.
        /// </summary>
        public void ChooseSessionById(string id)
        {
            SAPFEWSELib.GuiApplication app = comConnector.app;
            int idx = 0;
            int loopTo = app.Connections.Count - 1;
            for (idx = 0; idx <= loopTo; idx++)
            {
                GuiConnection connection = null;
                connection = (GuiConnection)app.Connections.Item(idx);
                if (connection != null)
                {
                    int idx1 = 0;
                    int loopTo1 = connection.Sessions.Count - 1;
                    for (idx1 = 0; idx1 <= loopTo1; idx1++)
                    {
                        GuiSession session = null;
                        session = (GuiSession)connection.Sessions.Item(idx1);
                        if (session != null)
                        {
                            if (string.Compare(session.Id, id) == 0)
                            {
                                logger.Info("choosing session: " + session.Id);
                                comConnector.InitSession(session);
                            }
                        }
                    }
                }
            }
        }

        public void CreateSessionByAnotherSession(int sessionIndex)
        {
            logger.Info("create session by another session. other session is: " + currentSessionStrings[sessionIndex]);
            GuiSession otherSession = currentSessions[sessionIndex];
            // The new session belongs to the same connection as the listed session, so the counts
            // and session numbers below are read on that connection.
            GuiConnection connection = (GuiConnection)otherSession.Parent;

            int initialSessionCount = connection.Sessions.Count;
            logger.Debug("number of sessions before create is " + initialSessionCount);
            PrintSessionsToLog(connection);
            // At six or more sessions on the connection no request is made: with 6 sessions, this
            // throws before CreateSession is ever called.
            if (initialSessionCount >= 6)
            {
                throw new Exception("Max number (" + initialSessionCount + ") of SAP sessions reached. cannot create new session");
            }

            // This is computed before creating, from the session numbers in use at that moment.
            int nextSessionIndex = CalculateNextSessionIndex(connection);
            logger.Info("next session index (0-based) is " + nextSessionIndex);

            CreateSessionAndWait(otherSession, connection);

            int newSessionCount = connection.Sessions.Count;
            logger.Debug("number of sessions after create is " + newSessionCount);
            PrintSessionsToLog(connection);
            // CreateSessionAndWait returns silently when its wait runs out, so the count is
            // checked again here and an unchanged count becomes an exception.
            if (newSessionCount <= initialSessionCount)
            {
                logger.Warn("Number of sessions is still " + newSessionCount + ", new session wasn't created");
                throw new Exception("Cannot create new SAP session");
            }

            GuiSession newSession = null;
            // The new session is read at the position computed before creation; it is not searched
            // for by number.
            newSession = (GuiSession)connection.Sessions.Item(nextSessionIndex);
            logger.Info("New session was created:");
            logger.Info("existing session id: " + otherSession.Id);
            logger.Info("new session id: " + newSession.Id);
            comConnector.InitSession(newSession);
        }


        /// <summary>
        /// Requests a new session from the given session, then polls the connection's count up to
        /// five times, one second apart, stopping as soon as the count rises. At most about five
        /// seconds pass.
        /// </summary>
        private void CreateSessionAndWait(GuiSession otherSession, GuiConnection connection)
        {
            int initialSessionCount = connection.Sessions.Count;
            logger.Debug("Creating session...");
            otherSession.CreateSession();
            int count = 0;
            while (count < 5)
            {
                if (connection.Sessions.Count > initialSessionCount)
                {
                    break;
                }
                logger.Debug("Waiting (" + count + " seconds) for session to be created - going to sleep...");
                count += 1;
                Thread.Sleep(1000);
            }
            logger.Debug("Creating session finished");
        }


        private void PrintSessionsToLog(GuiConnection connection)
        {
            logger.Info("Current sessions for connection " + connection.Id + " are:");
            for (int idx = 0; idx <= connection.Sessions.Count - 1; idx++)
            {
                GuiSession session = null;
                session = (GuiSession)connection.Sessions.Item(idx);
                logger.Info(idx + ". session id: " + session.Id + ". session number=" + session.Info.SessionNumber);
            }
        }

        /// <summary>
        /// Returns the 0-based position of the first gap in the session numbers, read in collection
        /// order and expected to start at 1. For example, numbers 1, 2, 4 move lastSessionIndex
        /// through 1, 2, 3, mismatch at 4, and return 2. Numbers 1, 2, 3 return 3, the position
        /// after the last.
        /// </summary>
        private int CalculateNextSessionIndex(GuiConnection connection)
        {
            int lastSessionIndex = 1;
            for (int idx = 0; idx <= connection.Sessions.Count - 1; idx++)
            {
                int indexInSapGui = ((GuiSession)connection.Sessions.Item(idx)).Info.SessionNumber;
                if (indexInSapGui != lastSessionIndex)
                {
                    break;
                }
                else
                {
                    lastSessionIndex += 1;
                }
            }
            // Subtracting 1 turns the first unused 1-based number into the matching 0-based
            // position.
            return lastSessionIndex - 1; // index is 0-based, session number is 1-based
        }

        /// <summary>
        /// Passes the listed session to the connector's ActivateSap; valid indexes come from the
        /// last GetCurrentSesssions call.
        /// </summary>
        public void IdnetifySession(int index)
        {
            GuiSession session = null;
            session = currentSessions[index];
            comConnector.ActivateSap(session);
        }
    }
}
