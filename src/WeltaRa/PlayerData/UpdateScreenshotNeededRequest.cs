/*
 * Upload request with no fields of its own whose reply is PlayerEmptyResponse.
 */
using System;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class UpdateScreenshotNeededRequest : PlayerUploadBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }
}
