/*
 * Supplies the SAP part of the recording settings for SAP initializers. The base class's
 * InitRecording calls this override, which reads the response as a SAP response and copies five
 * SAP settings into a new SapRecording. In instant test mode it also resolves a messages handler
 * from the container and seeds it with the crowd message data. It reads Context's LaunchMode, so
 * InitRun must already have set Context.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvleVio.Localization;
using WeltaRa;
using WeltaRa.Api.Ifc;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Html;
using Cyvovel.Player.WebSite;
using TelraVan;
using CyvovelPlayer.Wpf.Events;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Threading;

namespace Cyvovel.Player.Runner.Initializers
{
    /// <summary>
    /// Builds SAP-specific recording settings; the response must be a SAP response or the cast
    /// throws.
    /// </summary>
    public abstract class BaseSapGuiInitializer : BaseGuiInitializer
    {
        protected override ISystemSpecificRecording GetSystemSpecificRecording(AbsDownloadRecordingBaseResponse baseRecordingResponse)
        {
            AbsDownloadSapRecordingDataResponse recordingDataResponse = (AbsDownloadSapRecordingDataResponse)baseRecordingResponse;

            SapRecording sapRecording = new SapRecording();
            sapRecording.AbapRecorderMinimalVersion = recordingDataResponse.abapRecorderMinimalVersion;
            sapRecording.GuiRecorderEnabled = recordingDataResponse.guiRecorderEnabled;
            sapRecording.SaveRecordingParameters = recordingDataResponse.saveRecordingParameters;
            sapRecording.ScreenshotUploadEnabled = recordingDataResponse.screenshotUploadEnabled;
            sapRecording.SapRecorderOptions = recordingDataResponse.SapRecorderOptions;
            // The crowd SAP message handler is set up only in instant test mode, and otherwise
            // stays unset.
            if (LaunchModeHelper.IsInstantTestMode(Context.LaunchMode))
            {
                sapRecording.SapRecordingMessagesHandler = IocContainer.Container.Resolve<SapRecordingMessagesHandler>();
                // The handler is seeded right after it is resolved, before the SapRecording is
                // returned for the base class to store in PlayerAppContext.
                sapRecording.SapRecordingMessagesHandler.InitCrowdSapMessageDataList(recordingDataResponse.crowdSapMessagesDataList);
            }
            return sapRecording;
        }
    }
}
