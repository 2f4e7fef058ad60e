/*
 * Receives connector events through two handleEvent overloads: screenshot-captured with string
 * parameters, and start-connection.
 */
using System;
using System.Collections.Generic;

namespace WeltaRa.EnvironmentConnector
{
    public interface IEnvironmentEventHandler
    {
        void handleEvent(ConnectorScreenshotCapturedEvent environmentEvent, List<String> eventParams);
        void handleEvent(StartConnectionEvent environmentEvent);
    }
}
