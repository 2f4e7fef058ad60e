/*
 * Init-information request whose reply type is DownloadScriptDataResponse.
 */
using System;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class DownloadPlaybackDataRequest : UpdateInitInformationRequest
    {
        public override Type ResponseType
        {
            get { return typeof(DownloadScriptDataResponse); }
        }
    }
}
