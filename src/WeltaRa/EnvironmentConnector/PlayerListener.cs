/*
 * Concrete listener for batches of XML events: each event is logged, turned into a concrete event
 * by the shared factory, and dispatched to every registered handler in registration order.
 */
using System;

namespace WeltaRa.EnvironmentConnector
{
    public class PlayerListener : BasePlayerListener<EnvironmentConnectorRaiseEvent, IEnvironmentEventHandler>
    {
        public PlayerListener(int port) : base(port)
        {
        }

        protected override void HandleBaseEvent(EnvironmentConnectorRaiseEvent connectorEvents)
        {
            foreach (EnvironmentConnectorEvent connectorEvent in connectorEvents.events)
            {
                // Builds a log string with a space before each parameter, so params a and b give "
                // a b".
                string eventParams = "";

                // A missing params element leaves eventParams null, so the loop is skipped then.
                if (connectorEvent.eventParams != null)
                {
                    foreach (String eventParam in connectorEvent.eventParams)
                    {
                        eventParams += " " + eventParam;
                    }
                }

                logger.Info("event raised by oracle recorder - name: " + connectorEvent.eventName + " params:" + eventParams);
                // One converted instance is shared by all handlers of this event.
                ConnectorBaseEvent fEvent = EnvironmentConnectorEventFactory.Instance.createConcreteEvent(connectorEvent);
                foreach (IEnvironmentEventHandler eventListener in EventListeners)
                {
                    fEvent.handleEvent(eventListener);
                }
            }
        }
    }
}
