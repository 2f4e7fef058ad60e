/*
 * Sends a password and reads a SignatureValidationResponse. It derives from PlayerBaseRequest
 * directly, so it sets IsUploadRequest to false itself.
 */
using System;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class ValidateSignatureRequest : PlayerBaseRequest
    {
        public string password;

        public override Type ResponseType
        {
            get { return typeof(SignatureValidationResponse); }
        }

        public override bool IsUploadRequest
        {
            get { return false; }
        }
    }
}
