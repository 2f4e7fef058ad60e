/*
 * Abstract base for connector events, holding the name and params both in protected fields and in
 * public properties.
 */
using System.Collections.Generic;

namespace WeltaRa.EnvironmentConnector
{
    public abstract class ConnectorBaseEvent
    {
        protected string eventName;
        protected List<string> eventParams;

        /// <summary>
        /// Each subclass passes itself to the handler overload matching its type, so the event
        /// class picks the handler method.
        /// </summary>
        public abstract void handleEvent(IEnvironmentEventHandler eventListener);

        public string EventName
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor sets these auto-properties as well as the eventName and eventParams
        /// fields.
        /// </summary>
        public List<string> EventParams
        {
            get;
            set;
        }

        public ConnectorBaseEvent(string eventName, List<string> eventParmams)
        {
            // Fields and properties are separate: assigning EventName or EventParams later leaves
            // the fields that subclasses read unchanged.
            this.eventName = eventName;
            eventParams = eventParmams;
            EventName = eventName;
            EventParams = eventParmams;
        }
    }
}
