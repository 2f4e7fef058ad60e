/*
 * XML shapes read by the connector listener: a ConnectorRaiseEvent root holding an events list of
 * event elements, each with a name and a params list of param strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeltaRa.EnvironmentConnector
{
    [XmlRoot("event")]
    [global::System.Serializable()]
    public class EnvironmentConnectorEvent
    {
        [XmlElement("name")]
        public string eventName;

        [XmlArray("params")]
        [XmlArrayItem("param")]
        public List<string> eventParams;
    }

    [XmlRoot("ConnectorRaiseEvent")]
    [global::System.Serializable()]
    public class EnvironmentConnectorRaiseEvent
    {
        [XmlArray("events")]
        [XmlArrayItem("event")]
        public List<EnvironmentConnectorEvent> events;
    }
}
