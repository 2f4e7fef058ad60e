/*
 * Abstract request bases. PlayerBaseRequest adds nothing to AppBaseRequest, while the upload and
 * download variants fix IsUploadRequest to true and false, so concrete requests need only name
 * their response type.
 */
using System;
using WeltaRa.WebSite.RequestXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public abstract class PlayerBaseRequest : AppBaseRequest
    {
    }

    [Serializable]
    public abstract class PlayerUploadBaseRequest : PlayerBaseRequest
    {
        public override bool IsUploadRequest { get { return true; } }
    }

    [Serializable]
    public abstract class PlayerDownloadBaseRequest : PlayerBaseRequest
    {
        public override bool IsUploadRequest { get { return false; } }
    }
}
