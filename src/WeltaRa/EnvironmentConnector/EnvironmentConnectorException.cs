using System;

namespace WeltaRa.EnvironmentConnector
{
    public class EnvironmentConnectorException : Exception
    {
        public EnvironmentConnectorException(string message) : base(message)
        {
        }
    }
}
