/*
 * Checks connectivity by applying the default web proxy and times the whole attempt for recorder
 * statistics. If that fails, the loading view is hidden, SeamlessMgr is told that user input is
 * pending, and a proxy settings dialog is raised through the messenger. If the user cancels, a
 * connection error box follows. The result is logged and returned.
 */
using NLog;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.Statistics;
using WeltaRa.WebSite;
using Cyvovel.Player.Runner.Seamless;
using CyvovelPlayer.Wpf.Events;
using System.Windows;
using System.Windows.Forms;

namespace Cyvovel.Player.Gui
{
    public class ProxyGuiInitializer
    {
        private static readonly Logger logger = global::NLog.LogManager.GetCurrentClassLogger();

        public bool SetDefaultWebProxy()
        {          
            // The timing covers any time the user spends in the proxy dialog.
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateTestConnectionStart();
            bool setDefaults = ProxyHandler.getInstance().setDefaultWebProxy();
            
            if (!setDefaults)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new HideRecorderLoadingViewEvent());
                SeamlessMgr.WaitingForUserInput();

                OpenProxySettingsDialogEvent dialogarg = new OpenProxySettingsDialogEvent(DialogResult.None);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dialogarg);

                // An OK result counts as success; setDefaultWebProxy is not called again.
                setDefaults = dialogarg.DialogResult == DialogResult.OK;

                SeamlessMgr.UserInputReceived();

                if (!setDefaults)
                {
                    // The error box is shown only after the user cancels the proxy dialog.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, CyvovelStrings.ConnectionError, string.Format(CyvovelStrings.CannotConnectToCYVOVELWebSite, CorporateFinals.CORPORATE_NAME), CyvovelStrings.Close, null, "https://support.example/troubleshooting/connection-problems.htm"));
                }
            }
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateTestConnectionEnd();
            if (setDefaults)
            {
                logger.Info("Test connection succeeded");
            }else{
                logger.Warn("Cannot connect to " + CorporateFinals.CORPORATE_NAME);
            }
            return setDefaults;            
        }       
    }
}
