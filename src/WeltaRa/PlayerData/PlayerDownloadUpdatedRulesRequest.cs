/*
 * Download request that sends the client's rule files as name and checksum pairs and reads the
 * reply as DownloadUpdatedRulesResponse.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class DownloadUpdatedRulesRequest : PlayerDownloadBaseRequest
    {
        /// <summary>
        /// Serialized as clientRuleFileInfo elements inside a clientRuleFilesInfoList wrapper; the
        /// list is null unless set before sending.
        /// </summary>
        [XmlArray("clientRuleFilesInfoList")]
        [XmlArrayItem("clientRuleFileInfo")]
        public List<ClientRuleFileInfo> clientRuleFilesInfoList;
        public override Type ResponseType
        {
            get { return typeof(DownloadUpdatedRulesResponse); }
        }
    }

    [Serializable]
    public class ClientRuleFileInfo
    {
        public string fileName;
        public long checksum;
    }
}
