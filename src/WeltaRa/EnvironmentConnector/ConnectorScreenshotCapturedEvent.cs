/*
 * Connector event that passes itself and its constructor-set parameter field to the handler's
 * two-argument handleEvent overload.
 */
using System.Collections.Generic;

namespace WeltaRa.EnvironmentConnector
{
    public class ConnectorScreenshotCapturedEvent : ConnectorBaseEvent
    {
        public ConnectorScreenshotCapturedEvent(string eventName, List<string> eventParams) : base(eventName, eventParams)
        {
        }

        public override void handleEvent(IEnvironmentEventHandler eventListener)
        {
            eventListener.handleEvent(this, this.eventParams);
        }
    }
}
