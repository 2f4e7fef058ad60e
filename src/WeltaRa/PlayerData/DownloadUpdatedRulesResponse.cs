/*
 * Response that carries rule files, each with a name, a long checksum and its content as a string,
 * plus a list of ClientRuleFileInfo entries, each under its own wrapper and item element names.
 */
using System.Collections.Generic;
using WeltaRa.Utils;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{	
	public class DownloadUpdatedRulesResponse : PlayerBaseResponse
	{
		[XmlArray("ruleFileObjectList")]
		[XmlArrayItem("ruleFileObject")]
		public List<RuleFileObject> ruleFiles;

		[XmlArray("clientRuleFilesInfoList")]
		[XmlArrayItem("clientRuleFileInfo")]
		public List<ClientRuleFileInfo> clientRuleFilesDataList;

		public DownloadUpdatedRulesResponse()
		{
		}
	}

	public class RuleFileObject
	{
		public string fileName;
		public long checksum;
		public string fileContent;

		public RuleFileObject()
		{
		}
	}
}
