/*
 * Drives the SAP GUI side of one player, registering with the shared SapGuiConnectionManager under
 * its own random connection GUID. StartPlay connects, starts the recorder for the player and
 * brings the SAP window forward; the connect step may throw ConnectToSystemException when the user
 * gives up. RestartPlayer only reconnects. shutdownPlayer ends recording and unregisters the
 * listener's events only when releasing this GUID left no engine on the connection.
 */
namespace Cyvovel.Player.SapGui
{
    using Cyvovel.Player.Record;
    using Cyvovel.Player.Record.SAP;
    using System;
    using System.Linq;
    using TelraVan.Interfaces;
    using Cyvovel.Player;
    using TelraVan;
    using TelraVan.Interfaces.Recorder;

    public class SapGuiPlayerManager
    {
        #region Fields
        private readonly SapGuiConnectionManager sapGuiConnectionManager;
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly ISapGuiRecorderManager sapGuiRecorderManager;
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Fixed per instance, so repeated connects from the same player count as one registration.
        /// </summary>
        private readonly Guid connectionGuid = Guid.NewGuid();
        #endregion

        #region Ctor
        public SapGuiPlayerManager(SapGuiConnectionManager sapGuiConnectionManager,
                                      ISapGuiComConnectorService sapGuiComConnectorService,
                                      ISapGuiRecorderManager sapGuiRecorderManager)
        {
            this.sapGuiConnectionManager = sapGuiConnectionManager;
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.sapGuiRecorderManager = sapGuiRecorderManager;
        }
        #endregion

        /// <summary>
        /// Bring SAP Gui to front 
        /// </summary>
        public void BringToFront()
        {
           HighlightsHandler.getInstance().ClearHighlights();
           SapInstructionPlayerUtil.ActivateSapWindow(sapGuiComConnectorService);
        }

        /// <summary>
        /// Reconnect the player to SAP GUI
        /// </summary>
        public void RestartPlayer(ISapListener sapListener)
        {
            logger.Debug("Start RestartPlayer())");
            TryConnectAndExitTransaction(sapListener);
            logger.Info("Finished RestartPlayer()");
        }

        /// <summary>
        /// Shutdown Player, Stop Players recording and unregister all listeners from SAP
        /// </summary>
        public void shutdownPlayer(ISapListener sapListener)
        {
            logger.Debug("Start ShutDownPlayer()");
            sapGuiRecorderManager.RunRecordingEnd(true);
            // While other engines still hold the connection, it stays open and the listener keeps
            // its events.
            if (sapGuiConnectionManager.TryEndSapConnection(connectionGuid.ToString()))
            {
                sapListener.UnRegisterAllEvents();
            }
            logger.Info("Finished ShutDownPlayer()");
        }

        public void StartPlay(ISapListener sapListener)
        {
            TryConnectAndExitTransaction(sapListener);
            // Recording starts only after the connection exists, because a failed connect throws
            // first.
            sapGuiRecorderManager.SatrtRecordingForPlayer(sapListener);
            SapInstructionPlayerUtil.ActivateSapWindow(sapGuiComConnectorService);
        }


        /// <summary>
        /// Connect to SAP GUI for this player's connection
        /// </summary>
        private void TryConnectAndExitTransaction(ISapListener sapListener)
        {
            sapGuiConnectionManager.StartConnectionToSap(sapListener, connectionGuid.ToString());
        }

        public string GetCurrentScreenTitle()
        {
            return sapGuiConnectionManager.GetCurrentScreenTitle();
        }
    }
}
