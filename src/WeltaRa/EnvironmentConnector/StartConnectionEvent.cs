/*
 * Parameterless connector event, built with null params, that calls the handler's single-argument
 * handleEvent overload with itself.
 */
using System;

namespace WeltaRa.EnvironmentConnector
{
    public class StartConnectionEvent : ConnectorBaseEvent
    {
        public StartConnectionEvent(String eventName) : base(eventName, null)
        {
        }

        public override void handleEvent(IEnvironmentEventHandler eventListener)
        {
            eventListener.handleEvent(this);
        }
    }
}
