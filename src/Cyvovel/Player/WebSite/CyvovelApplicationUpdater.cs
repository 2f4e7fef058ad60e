/*
 * Checks for an offline player upgrade, downloads it, and tells the user that installation is
 * about to start. update reports each stage through Messenger events, prepares the upgrades
 * directory, and asks PlayerWebSiteFacade first whether an upgrade exists and then to download it.
 * update never starts the installer itself. runInstallation does that by handing the upgrade MSI
 * path from PlayerDirectories to Process.Start.
 */
using GalaSoft.MvvmLight.Messaging;
using EvleVio.Localization;
using WeltaRa.Config;
using WeltaRa.IoC;
using NLog;
using WeltaRa.WebSite;
using CyvovelPlayer.Wpf.Controls.CyvovelMessageBox;
using CyvovelPlayer.Wpf.Events;

namespace Cyvovel.Player.WebSite
{
    public class CyvovelApplicationUpdater
    {
        static Logger logger = LogManager.GetCurrentClassLogger();
        private bool upgraded;

        public bool Upgraded => upgraded;

        public bool update()
        {
            // Reset on every call so that a skipped check or a failed one reports false, even if
            // an earlier call had set the flag.
            upgraded = false;
            try
            {
                Messenger.Default.Send(new UpdateLaunchProgressBarEvent(CyvovelStrings.CheckingForUpdates));
                PlayerDirectories.getInstance().initUpgradesDir();
                PlayerWebSiteFacade instance = PlayerWebSiteFacade.GetInstance();
                if (instance.CheckForPlayerOfflineUpgrade())
                {
                    Messenger.Default.Send(new UpdateLaunchProgressBarEvent(CyvovelStrings.DownloadUpgrade));
                    if (instance.DownloadPlayerOfflineUpgrade())
                    {
                        Messenger.Default.Send(new HideRecorderLoadingViewEvent());

                        logger.Info("MessageBox. The update installation will be started now. Once finished, please launch the Test Player");

                        IocContainer.Container.Resolve<ICyvovelMessageBox>().ShowDialog(new CyvovelMessageBoxArgs
                        {
                            Title = string.Format(CyvovelStrings.CYVOVEL_TestPlayerUpdateAvailable, CorporateFinals.CORPORATE_NAME),
                            OkText = CyvovelStrings.ClosePlayerQuitOption,
                            Message = CyvovelStrings.UpdateInstallationWillBeStartedRelaunch
                        });
                        // Set only after ShowDialog returns, that is, after the user has closed
                        // the dialog. An exception anywhere above leaves it false.
                        upgraded = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and swallowed, so the caller only sees a false result.
                logger.ErrorException("error in application update", ex);
            }
            return upgraded;
        }

        public void runInstallation()
        {
            try
            {
                var msiFile = PlayerDirectories.getInstance().UpgradeMsiFile;
                logger.Info("running player offline installation (upgrade). msiFile = " + msiFile);
                // The .msi path is given straight to Process.Start, so launching depends on the
                // shell's file association. Any failure is logged, not rethrown.
                System.Diagnostics.Process.Start(msiFile);
            }
            catch (System.Exception ex)
            {
                logger.ErrorException("error while running player offline installation (upgrade)", ex);
            }
        }
    }
}
