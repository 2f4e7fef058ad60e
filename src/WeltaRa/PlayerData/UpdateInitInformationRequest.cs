/*
 * Download request carrying myTestInitParams; subclasses inherit the field and override
 * ResponseType to read a different reply type.
 */
using System;
using WeltaRa.WebSite.RequestXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class UpdateInitInformationRequest : PlayerDownloadBaseRequest
    {
        public MyTestInitParams myTestInitParams;

        public override Type ResponseType
        {
            get { return typeof(InitInformationResponse); }
        }
    }
}
