/*
 * Request types used around a recording or playback session, each naming the reply type it
 * expects. Most extend PlayerDownloadBaseRequest, or UpdateInitInformationRequest when they carry
 * myTestInitParams; UploadScreenshotRequest is the one upload request here. Status updates reply
 * with PlayerEmptyResponse, the saved-state queries with StringResultResponse, and the upgrade and
 * cancel checks with BooleanResultResponse.
 */
using System;
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    [Serializable]
    public class DownloadRecordingDataRequest : UpdateInitInformationRequest
    {
        public override Type ResponseType
        {
            get { return typeof(DownloadRecordingDataResponse); }
        }
    }

    /// <summary>
    /// Keeps the base InitInformationResponse reply while still carrying myTestInitParams.
    /// </summary>
    [Serializable]
    public class DownloadNextRecordingRequest : UpdateInitInformationRequest
    {
        public override Type ResponseType
        {
            get { return typeof(InitInformationResponse); }
        }
    }

    [Serializable]
    public class UpdateApplicationNotLaunchedRequest : PlayerDownloadBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }

    [Serializable]
    public class UpdateApplicationRunningRequest : PlayerDownloadBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }

    [Serializable]
    public class GetIsCallingTaskSavedRequest : PlayerDownloadBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(StringResultResponse); }
        }
    }

    [Serializable]
    public class GetIsScenarioSavedRequest : PlayerDownloadBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(StringResultResponse); }
        }
    }

    /// <summary>
    /// Sends one screenshot per request as base64 text. The same groupId field appears on
    /// UpdateScreenshotsUploadFinishedRequest.
    /// </summary>
    [Serializable]
    public class UploadScreenshotRequest : PlayerUploadBaseRequest
    {
        public string groupId;
        public string filename;
        public string fileContentBase64;

        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }

    /// <summary>
    /// Derives from PlayerDownloadBaseRequest, so IsUploadRequest is false, though it carries the
    /// same groupId field as UploadScreenshotRequest along with an uploadCanceled flag.
    /// </summary>
    [Serializable]
    public class UpdateScreenshotsUploadFinishedRequest : PlayerDownloadBaseRequest
    {
        public string groupId;
        public bool uploadCanceled;

        public override Type ResponseType
        {
            get { return typeof(PlayerEmptyResponse); }
        }
    }

    /// <summary>
    /// Sends the local and server version strings as given and reads a BooleanResultResponse.
    /// </summary>
    [Serializable]
    public class CheckForOfflineUpgradeRequest : PlayerDownloadBaseRequest
    {
        public string localVersion;
        public string serverVersion;

        public override Type ResponseType
        {
            get { return typeof(BooleanResultResponse); }
        }
    }

    [Serializable]
    public class CancelTestRunRequest : PlayerDownloadBaseRequest
    {
        public override Type ResponseType
        {
            get { return typeof(BooleanResultResponse); }
        }
    }
}
