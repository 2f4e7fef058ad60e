/*
 * Player request that derives from PlayerBaseRequest directly, so it sets IsUploadRequest to false
 * itself and names BooleanResultResponse as its reply type.
 */
using System;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class CheckIfScenarioExistsRequest : PlayerBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(BooleanResultResponse); }
        }

        public override bool IsUploadRequest
        {
            get { return false; }
        }
    }
}
