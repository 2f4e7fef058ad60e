/*
 * Checks at start-up whether the offline-installed player has a newer version, and installs it. A
 * ClickOnce offline launch is updated in place through ApplicationDeployment, which shows progress
 * on the launch window and then a dialog asking the user to launch again. A normal offline launch
 * delegates to CyvovelApplicationUpdater. That updater is kept in a field so
 * UpdateBeforeExitApplication can run its installation when the application closes. Online
 * launches are not checked.
 */
using Cyvovel.Player.Infrastructure;
using System;
using System.Deployment.Application;
using GalaSoft.MvvmLight.Messaging;
using EvleVio.Localization;
using WeltaRa.IoC;
using Cyvovel.Player.Utils;
using CyvovelPlayer.Wpf.Controls.CyvovelMessageBox;
using CyvovelPlayer.Wpf.Events;

namespace Cyvovel.Player.WebSite
{
    public class ClickonceApplicationUpdater
    {
        public static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly string productTitle;
        private CyvovelApplicationUpdater updater;

        public ClickonceApplicationUpdater(string productTitle)
        {
            this.productTitle = productTitle;
        }

        /// <summary>
        /// Returns true only when an update was actually installed, and that result makes the
        /// initializer stop start-up. A ClickOnce offline launch takes precedence over the normal
        /// offline case.
        /// </summary>
        public bool CheckForUpdates()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Before checking for updates");
            }

            bool updated = false;
            if (StartupUtil.IsClickonceOfflineLaunch())
            {
                logger.Info("checking for updates for clickonce offline application");
                updated = update();
            }
            else if (StartupUtil.IsNormalOfflineLaunch())
            {
                logger.Info("checking for updates for normal offline application");
                // Kept in the field for UpdateBeforeExitApplication. It stays null on every other
                // path, so nothing is installed at exit in those cases.
                updater = new CyvovelApplicationUpdater();
                updated = updater.update();
            }
            else
            {
                logger.Info("no need to check for offline application updates");
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("After checking for updates");
            }

            return updated;
        }

        /// <summary>
        /// Any exception from the ClickOnce update is logged and turned into false, so a failed
        /// update does not stop start-up.
        /// </summary>
        public bool update()
        {
            bool updated = false;
            try
            {
                updated = installUpdateSync();
            }
            catch (Exception e)
            {
                logger.ErrorException("error in application update", e);
            }

            return updated;
        }

        private bool installUpdateSync()
        {
            bool updated = false;

            // Only a network-deployed ClickOnce application can be checked; otherwise false is
            // returned without logging.
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                logger.Info("checking for application update");
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;

                try
                {
                    logger.Info("Application data directory: " + ad.DataDirectory);
                    logger.Info("Application UpdatedApplicationFullName: " + ad.UpdatedApplicationFullName);
                    logger.Info("Application Update location: " + ad.UpdateLocation);
                    Messenger.Default.Send<UpdateLaunchProgressBarEvent>(new UpdateLaunchProgressBarEvent("Checking for updates..."));
                    // True only means an update exists; updated is set only from the result of
                    // installing it.
                    if (ad.CheckForUpdate())
                    {
                        updated = performUpdate(ad);
                    }
                    else
                    {
                        logger.Info("no update is available");
                    }
                }
                catch (DeploymentDownloadException dde)
                {
                    // These three failures only log and leave updated false, so start-up continues
                    // with the installed version.
                    logger.ErrorException("The application cannot check for the existence of a new version at this time. \n\nPlease check your network connection, or try again later", dde);
                }
                catch (InvalidDeploymentException ide)
                {
                    logger.ErrorException("The application cannot check for an update. The ClickOnce deployment is corrupt. Please redeploy the application and try again", ide);
                }
                catch (InvalidOperationException ioe)
                {
                    logger.ErrorException("This application cannot check for an update. This most often happens if the application is already in the process of updating", ioe);
                }
            }

            return updated;
        }

        private bool performUpdate(ApplicationDeployment ad)
        {
            bool updated = false;

            try
            {
                logger.Info("update is available - upgrade...");
                Messenger.Default.Send<UpdateLaunchProgressBarEvent>(new UpdateLaunchProgressBarEvent("Upgrading version..."));
                // Update downloads and installs synchronously, but the new version runs only on
                // the next launch, which the dialog below tells the user.
                ad.Update();
                Messenger.Default.Send<HideRecorderLoadingViewEvent>(new HideRecorderLoadingViewEvent());

                logger.Info("MessageBox. The " + productTitle + " has been updated, please launch the " + productTitle + " again.");
                var messageBox = IocContainer.Container.Resolve<ICyvovelMessageBox>();
                messageBox.ShowDialog(new CyvovelMessageBoxArgs()
                {
                    Title = CyvovelStrings.ClickonceUpdateCompletedTitle,
                    OkText = CyvovelStrings.ClosePlayerQuitOption,
                    Message = string.Format(CyvovelStrings.ClickonceUpdateCompletedMessage, productTitle)
                });
                // Set only after the dialog closes. Download or trust failures skip it, and other
                // exceptions reach the catch in update.
                updated = true;
            }
            catch (DeploymentDownloadException dde)
            {
                logger.ErrorException("Cannot install the latest version of the application. Either the deployment server is unavailable, or your network connection is down. \n\nPlease check your network connection, or try again later", dde);
            }
            catch (TrustNotGrantedException tnge)
            {
                logger.ErrorException("The application cannot be updated. The system did not grant the application the appropriate level of trust. Please contact your system administrator or help desk for further troubleshooting", tnge);
            }

            return updated;
        }

        public void UpdateBeforeExitApplication()
        {
            // Runs only when the normal offline updater ran during CheckForUpdates and reports an
            // upgrade.
            if (updater != null && updater.Upgraded)
            {
                logger.Info("start player offline installation (update)");
                updater.runInstallation();
            }
        }
    }
}
