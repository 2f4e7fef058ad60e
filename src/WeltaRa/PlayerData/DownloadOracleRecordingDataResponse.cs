/*
 * Recording download response that adds a list of web application details to its base, serialized
 * as an oaDetailsList wrapper of webApplicationDetails items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
	public class DownloadOracleRecordingDataResponse : AbsDownloadRecordingBaseResponse
	{
		[XmlArray("oaDetailsList")]
		[XmlArrayItem("webApplicationDetails")]
		public List<WebSite.WebApplicationDetails> OracleApplicationDetails;
		public DownloadOracleRecordingDataResponse()
		{

		}
	}
}
