using System;

namespace WeltaRa.EnvironmentConnector
{
    /// <summary>
    /// Builds the typed event for an event element received from the recorder, by its name
    /// ("startConnection" or "screenshotCaptured", case ignored).
    /// </summary>
    public sealed class EnvironmentConnectorEventFactory
    {
        private static readonly EnvironmentConnectorEventFactory instance = new EnvironmentConnectorEventFactory();

        public const string StartConnectionEventName = "startConnection";
        public const string ScreenshotCapturedEventName = "screenshotCaptured";

        private EnvironmentConnectorEventFactory()
        {
        }

        public static EnvironmentConnectorEventFactory Instance
        {
            get { return instance; }
        }

        public ConnectorBaseEvent createConcreteEvent(EnvironmentConnectorEvent connectorEvent)
        {
            if (StartConnectionEventName.Equals(connectorEvent.eventName, StringComparison.OrdinalIgnoreCase))
            {
                return new StartConnectionEvent(connectorEvent.eventName);
            }
            if (ScreenshotCapturedEventName.Equals(connectorEvent.eventName, StringComparison.OrdinalIgnoreCase))
            {
                return new ConnectorScreenshotCapturedEvent(connectorEvent.eventName, connectorEvent.eventParams);
            }
            throw new EnvironmentConnectorException("unknown connector event: " + connectorEvent.eventName);
        }
    }
}
