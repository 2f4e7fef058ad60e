/*
 * Init-information request whose reply is read as a DownloadOracleRecordingDataResponse instead of
 * the base InitInformationResponse.
 */
using System;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class DownloadOracleRecordingDataRequest : UpdateInitInformationRequest
    {
        public override Type ResponseType
        {
            get { return typeof(DownloadOracleRecordingDataResponse); }
        }
    }
}
