/*
 * Sets up the player's logging at startup and sends the log files to the server on request.
 * StartLog names the calling thread and configures the player log, then records version, directory
 * and host details. UploadLog flushes pending entries and passes the log paths to
 * PlayerWebSiteFacade.
 */
using Cyvovel.Player.Infrastructure;
using System;
using System.Windows.Forms;
using System.Web;
using System.Threading;
using Cyvovel.Player.Record;
using Cyvovel.Player.WebSite;
using NLog;

namespace Cyvovel.Player.Utils {
    /// <summary>
    /// PlayerLogManager start and send the log to the server.
    /// </summary>
    public class PlayerLogManager {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public void StartLog(){
            // The thread is named and the log configured before the first Info call, so the
            // startup entries below are written under that setup.
            Thread.CurrentThread.Name = WeltaRa.Log.LoggerMgr.MAIN_THREAD_NAME;
            WeltaRa.Log.LoggerMgr.getInstance().configPlayerLog();
            logger.Info("Starting " + WeltaRa.Config.CorporateFinals.CORPORATE_NAME+ " Player version " + StartupUtil.GetVersion()
                + ". Application directory: " + Application.StartupPath);
            logger.Info("Player assembly version is " + Application.ProductVersion);
            StartupUtil.PrintHostDetailsToLog();
            logger.Info("Player temp files root directory is: " + WeltaRa.Config.PlayerDirectories.getInstance().PlayerRootDirectory);
        }

        public void UploadLog(bool isLastRun) {
            try{
                logger.Info("sending log to " + WeltaRa.Config.CorporateFinals.CORPORATE_NAME + ". logFileName=" + WeltaRa.Config.PlayerDirectories.getInstance().LogFilePath);
                // Flushes buffered entries so the uploaded file holds everything logged up to this
                // point.
                logger.Factory.Flush();
                // The facade takes the inverse flag: a last run means execution does not continue.
                bool isContinueExecution = !isLastRun;

                // Any exception from the upload is caught and ignored, so UploadLog never throws
                // to its caller.
                PlayerWebSiteFacade.GetInstance().UploadLog(PlayerWebSiteFacade.GetInstance().GetUid(),
                    WeltaRa.Config.PlayerDirectories.getInstance().LogFilePath,
                    WeltaRa.Config.PlayerDirectories.getInstance().PlayerLogicLogFilePath,
                    RecorderMgr.getInstance().MultiRecorderEngine, isContinueExecution);
            }catch(Exception){
                //silence
            }
        }
    }
}
