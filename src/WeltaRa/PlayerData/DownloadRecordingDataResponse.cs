/*
 * Recording download response that adds the requested transactions, serialized as a RequestedTxns
 * wrapper of Txn items.
 */
using System.Collections.Generic;
using WeltaRa.Utils;
using WeltaRa.Data.Enums;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
	public class DownloadRecordingDataResponse : AbsDownloadSapRecordingDataResponse
	{
		[XmlArray("RequestedTxns")]					
		[XmlArrayItem("Txn")]
		public List<Txn> requestedTxns;

		public DownloadRecordingDataResponse()
		{
		}
	}
}
