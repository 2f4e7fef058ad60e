/*
 * Static entry point for seamless recording. Start builds the one stored application context,
 * whose constructor starts recording, and Stop and AddManualStep forward to that context, so they
 * depend on an earlier successful Start. Start failures are reported to the active runner's
 * callback with a failure reason and then rethrown. The waiting and input-received notices are
 * forwarded only when the app context is seamless, while ReportRunFailed always reports a
 * connection failure.
 */
using NLog;
using EvleVio.Localization;
using WeltaRa.Api.Ifc;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.Text;
using WeltaRa.WebSite;
using Cyvovel.Player.Record;
using System;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using TelraVan;
using WeltaRa.Statistics;
using TelraVan.Recorder;
using Cyvovel.Player.Gui;
using System.Windows.Threading;
using CyvovelPlayer.Wpf.Events;
using PlayerLogic.Interfaces;

namespace Cyvovel.Player.Runner.Seamless
{
    public class SeamlessMgr
    {
        /// <summary>
        /// Assigned only when the constructor completes, so a failed Start leaves any earlier
        /// context in place.
        /// </summary>
        private static SeamlessRecordingApplicationContext _applicationContext;

        public static void Start(bool isErpRecordingSelected, bool isUdRecordingSelected, bool isWebRecordingSelected)
        {
            try
            {
                // Connection, start and initialization exceptions map to the connect-to-system
                // reason, and any other exception maps to the internal-exception reason.
                _applicationContext = new SeamlessRecordingApplicationContext("SEAMLESS_RECORDING_FROM_QC_WIDEGT_", null,
                    isErpRecordingSelected, isUdRecordingSelected, isWebRecordingSelected);
            }
            catch (ConnectToSystemException ex)
            {
                HandleStartException(ex, RecorderFailureReason.FAILURE__FAILED_TO_CONNECT_TO_SYSTEM);
            }
            catch (StartRecordingException ex)
            {
                HandleStartException(ex, RecorderFailureReason.FAILURE__FAILED_TO_CONNECT_TO_SYSTEM);
            }
            catch (InitializationException ex)
            {
                HandleStartException(ex, RecorderFailureReason.FAILURE__FAILED_TO_CONNECT_TO_SYSTEM);
            }
            catch (Exception ex)
            {
                HandleStartException(ex, RecorderFailureReason.FAILURE__INTERNAL_APPLICATION_EXCEPTION);
            }
        }

        private static void HandleStartException(Exception e, RecorderFailureReason failureReason)
        {
            // The GUI is told of the failure, with the exception message, before the rethrow, so
            // callers of Start still get the exception.
            GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context, failureReason, e.Message);
            throw e;
        }

        public static void WaitingForUserInput()
        {
            if(!TelraVan.PlayerAppContext.GetInstance().IsSeamless)
            {
                return;
            }

            GuiRunner.ActiveRunner.GuiRunnerCallback.OnWaitingForUserInput(GuiRunner.ActiveRunner.Context);
        }

        public static void UserInputReceived()
        {
            if(!TelraVan.PlayerAppContext.GetInstance().IsSeamless)
            {
                return;
            }

            GuiRunner.ActiveRunner.GuiRunnerCallback.OnUserInputReceived(GuiRunner.ActiveRunner.Context);
        }

        public static void ReportRunFailed()
        {
            GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context,
                RecorderFailureReason.FAILURE__FAILED_TO_CONNECT_TO_SYSTEM, CyvovelStrings.CannottInitializeCyvovelRecorderDot);
        }
        
        public static void Stop(bool save, bool toPause)
        {
           _applicationContext.StopRecording(save, toPause);
        }

        public static void AddManualStep(Control control, Action actionWhenDone)
        {
            _applicationContext.AddManualStep(control, actionWhenDone);
        }
    }
}
