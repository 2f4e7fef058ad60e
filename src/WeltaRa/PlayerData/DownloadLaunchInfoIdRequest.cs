/*
 * Extends UpdateInitInformationRequest, so it also carries myTestInitParams. It adds launch mode
 * and origin codes, qc user and folder ids and a seamless flag, and its reply type is
 * DownloadLaunchInfoIdResponse.
 */
using System;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class DownloadLaunchInfoIdRequest : UpdateInitInformationRequest
    {
        public int launchMode;
        public int launchFrom;
        public string qcUserName;
        public string qcFolderId;
        public string qcInstantTestFolderId;
        public bool seamless;

        public override Type ResponseType
        {
            get { return typeof(DownloadLaunchInfoIdResponse); }
        }
    }
}
