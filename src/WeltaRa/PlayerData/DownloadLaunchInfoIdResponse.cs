/*
 * XML response that adds a qcConnectorLink element string to the fields of
 * InitInformationResponse.
 */
using WeltaRa.Utils;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
	public class DownloadLaunchInfoIdResponse : InitInformationResponse
	{
		[XmlElement(ElementName = "qcConnectorLink")]
		public string QcConnectorLink;
		public DownloadLaunchInfoIdResponse()
		{
		}
	}
}
