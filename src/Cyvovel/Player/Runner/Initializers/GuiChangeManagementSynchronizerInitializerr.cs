/*
 * Finishes initialization for the synchronizer launch: it prepares the synchronizer file, fetches
 * synchronization parameters for the launch mode and hands them to the recorder logic, then hides
 * the recorder loading view and shows the startup form. It supplies no system-specific recording.
 */
using NLog;
using EvleVio.Localization;
using WeltaRa.Api.Ifc;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.WebSite;
using Cyvovel.Player.Record;
using Cyvovel.Player.WebSite;
using TelraVan;
using CyvovelPlayer.Wpf.Events;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Forms;
using Cyvovel.Player.Gui;
using CyvovelPlayer.Wpf.Interfaces;
using Cyvovel.Player.Html;
using WebRecorder;
using PlayerLogic.Interfaces;

namespace Cyvovel.Player.Runner.Initializers
{
    public class GuiChangeManagementSynchronizerInitializerr : BaseGuiInitializer, IGuiInitializer
    {
        public static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Progress is reported as 60 before the file and parameters are prepared and as 100 once
        /// the recorder logic holds them. The loading view is hidden only after that.
        /// </summary>
        protected override void InitBySite()
        {
            UpdateProgress(60);

            PlayerDirectories.getInstance().initSynchronizerFile(Context.LaunchMode);
            IRecorderLogic recorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
            SynchronizationParams synchronizationParams = PlayerWebSiteFacade.GetInstance().RetrieveSynchronizationParams(Context.LaunchMode);
            recorderLogic.SetSynchronizationParams(synchronizationParams);

            UpdateProgress(100);

            Messenger.Default.Send(new HideRecorderLoadingViewEvent());
            PlayerNavigator playerNavigator = PlayerNavigator.GetInstance();
            playerNavigator.ShowStartupForm(true);            
        }

        /// <summary>
        /// Returns null for every response, so this initializer never builds a system-specific
        /// recording.
        /// </summary>
        protected override ISystemSpecificRecording GetSystemSpecificRecording(AbsDownloadRecordingBaseResponse baseRecordingResponse)
        {
            return null;
        }
    }
}
