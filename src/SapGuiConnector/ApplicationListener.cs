/*
 * Relays SAP GUI's session creation and destruction events to subscribers of this class. It also
 * clears the connector's current session when that session is closed. The constructor takes the
 * application object from the connector and attaches both handlers at once, and
 * RemoveEventListeners detaches them. Each application event becomes two events of this class,
 * raised in a fixed order: first a notification, then one that carries the session id.
 */
using Microsoft.VisualBasic;
using NLog;

namespace SapGuiConnector
{
    public partial class ApplicationListener
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public delegate void CreateSessionEventHandler();
        public event CreateSessionEventHandler CreateSession;

        public delegate void SessionCreatedEventHandler(string id);
        public event SessionCreatedEventHandler SessionCreated;

        public delegate void DestroySessionEventHandler(bool isCurrentSession);
        public event DestroySessionEventHandler DestroySession;

        public delegate void SessionDestroyedEventHandler(string id);
        public event SessionDestroyedEventHandler SessionDestroyed;

        private SAPFEWSELib.GuiApplication app;
        private SapGuiCOMConnector comConnector;

        internal ApplicationListener(SapGuiCOMConnector comConnector)
        {
            this.comConnector = comConnector;
            // The application must already be set on the connector, because InitEventListeners
            // attaches to it without a null check.
            app = comConnector.app;

            InitEventListeners();
        }


        private void GuiApplication_CreateSession(SAPFEWSELib.GuiSession newSession)
        {
            // The delegate is copied to a local before the null check, so a subscriber removed
            // between the check and the call cannot leave a null to invoke.
            CreateSessionEventHandler createSessionEvent = CreateSession;
            if (createSessionEvent != null)
            {
                createSessionEvent();
            }


            // This is raised after CreateSession, so subscribers of both see the argument-free
            // event first.
            SessionCreatedEventHandler sessionCreatedEvent = SessionCreated;
            if (sessionCreatedEvent != null)
            {
                sessionCreatedEvent(newSession.Id);
            }
        }



        private void GuiApplication_DestroySession(SAPFEWSELib.GuiSession session)
        {
            bool isCurrentSession = false;
            SAPFEWSELib.GuiSession currentSession = comConnector.GetSession();
            // A session counts as current only when the connector has one and its id equals the
            // destroyed session's id; string.Compare returns 0 for equal text.
            if (currentSession != null && string.Compare(session.Id, currentSession.Id) == 0)
            {
                isCurrentSession = true;
                // The connector's session is cleared before any subscriber runs, so DestroySession
                // handlers that receive true already find no current session.
                comConnector.InitSession(null);
            }

            DestroySessionEventHandler destroySessionEvent = DestroySession;
            if (destroySessionEvent != null)
            {
                destroySessionEvent(isCurrentSession);
            }

            SessionDestroyedEventHandler sessionDestroyedEvent = SessionDestroyed;
            if (sessionDestroyedEvent != null)
            {
                // Subscribers get the id whether or not the destroyed session was the current one.
                sessionDestroyedEvent(session.Id);
            }
        }

        /// <summary>
        /// Hooks the application's session events to the handlers above.
        /// </summary>
        private void InitEventListeners()
        {
            logger.Debug("add event listeners to sap gui application");
            app.CreateSession += GuiApplication_CreateSession;
            app.DestroySession += GuiApplication_DestroySession;
        }

        /// <summary>
        /// Unhooks what InitEventListeners hooked, so no application event reaches this listener
        /// after the connector disconnects.
        /// </summary>
        internal void RemoveEventListeners()
        {
            if (app != null)
            {
                app.CreateSession -= GuiApplication_CreateSession;
                app.DestroySession -= GuiApplication_DestroySession;
            }
        }

    }
}
