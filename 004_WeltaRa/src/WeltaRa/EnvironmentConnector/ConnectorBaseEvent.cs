using System.Collections.Generic;

namespace WeltaRa.EnvironmentConnector
{
    /// <summary>
    /// A typed connector event that dispatches itself to a handler overload matching its concrete
    /// type.
    /// </summary>
    public abstract class ConnectorBaseEvent
    {
        protected string eventName;
        protected List<string> eventParams;

        public abstract void handleEvent(IEnvironmentEventHandler eventListener);

        public string EventName
        {
            get;
            set;
        }

        /// <summary>
        /// These auto-properties are separate from the eventName and eventParams fields the
        /// constructor sets.
        /// </summary>
        public List<string> EventParams
        {
            get;
            set;
        }

        public ConnectorBaseEvent(string eventName, List<string> eventParmams)
        {
            this.eventName = eventName;
            eventParams = eventParmams;
        }
    }
}
