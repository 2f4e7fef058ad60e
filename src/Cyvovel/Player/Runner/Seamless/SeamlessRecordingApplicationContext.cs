/*
 * Runs one seamless recording session: the constructor resolves the recorder logic and starts
 * recording at once. StopRecording or an unexpected termination ends the message loop and sends a
 * shutdown event. Starting builds a list of recording entries for the ERP, universal recorder and
 * web recorder engines from the launch mode, the selection flags and app-context settings, then
 * initializes the engines and starts them. When a combined start fails, it retries with the
 * universal recorder alone. Stopping saves or discards the recording and reports the outcome
 * through the active runner's callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using EvleVio.Localization;
using WeltaRa.Api.Ifc;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.IoC;
using WeltaRa.Statistics;
using WeltaRa.Text;
using Cyvovel.Player.Record;
using TelraVan;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using CyvovelPlayer.Wpf.Events;
using PlayerLogic;
using PlayerLogic.Interfaces;
using NLog;

namespace Cyvovel.Player.Runner.Seamless
{
    public class SeamlessRecordingApplicationContext : ApplicationContext
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Resolved once in the constructor and used for engine setup, stage tracking and Oracle
        /// application details.
        /// </summary>
        private IRecorderLogic recorderLogic;
        /// <summary>
        /// Set by AddManualStep and invoked after a window is picked from the menu.
        /// </summary>
        private Action ActionWhenDone;

        public SeamlessRecordingApplicationContext(string name, string description,
            bool isErpRecordingSelected, bool isUdRecordingSelected, bool isWebRecordingSelected)
        {
            recorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
            StartRecording(name, description, isErpRecordingSelected, isUdRecordingSelected, isWebRecordingSelected);
        }

        /// <summary>
        /// Valid means not null and not only whitespace; for example "  " fails.
        /// </summary>
        private static bool ValidateName(string name)
        {
            return (name!=null && string.Empty!=name.Trim() );
        }
        /// <summary>
        /// Statistics are updated before the name check, so a rejected name still counts as a
        /// record press.
        /// </summary>
        public void StartRecording(string name, string description, bool isErpRecordingSelected, bool isUdRecordingSelected, bool isWebRecordingSelected)
        {
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateRecordPressed();

            _logger.Info("Starting recording in seamless mode.");

            // A plain Exception here maps to the internal-exception reason in SeamlessMgr.Start.
            if (!ValidateName(name))
            {
                throw new Exception("Can't Init With No Name");

            }

            // The cast throws unless the model-specific recording is a CyvovelLegacyRecording. The
            // description falls back to "Seamless" when it is null or empty.
            CyvovelLegacyRecording plRec = (CyvovelLegacyRecording)TelraVan.PlayerAppContext.GetInstance().ModelSpecificRecording;
            plRec.ScenarioName = name.Trim();
            plRec.ScenarioDesc = !string.IsNullOrEmpty(description) ? description.Trim() : "Seamless";

            List<RecordingData> recordingDataList = new List<RecordingData>();
            // A SAP project adds one SAP entry. An Oracle project lets the callback pick an
            // application and adds an Oracle entry, plus an Oracle web entry carrying the pick
            // when the Oracle web documenter is off.
            if (isErpRecordingSelected)
            {
                if (LaunchModeHelper.IsSapProject(PlayerAppContext.GetInstance().LaunchMode))
                {
                    RecordingData sapRecordingData = new RecordingData()
                    {
                        RecordingSystemType = RecordingSystemType.SAP
                    };
                    recordingDataList.Add(sapRecordingData);
                }

                else if (LaunchModeHelper.IsOracleProject(PlayerAppContext.GetInstance().LaunchMode))
                {
                    var applicationDetailsList = recorderLogic.GetOracleAppplicationDetails();
                    var selectedApplication = GuiRunner.ActiveRunner.GuiRunnerCallback.OnBeforeRecording(GuiRunner.ActiveRunner.Context, applicationDetailsList);
                    // With no application picked, the failure is reported and the method returns
                    // before any engine starts or the termination handler is registered. The
                    // constructor still completes.
                    if (selectedApplication == null)
                    {
                        GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context,
                            RecorderFailureReason.FAILURE__FAILED_TO_INITIALIZE, "Oracle web application was not selected");
                        return;
                    }

                    RecordingData utbRecordingData = new RecordingData()
                    {
                        RecordingSystemType = RecordingSystemType.ORACLE
                    };
                    recordingDataList.Add(utbRecordingData);

                    if (!PlayerAppContext.GetInstance().IsWebDocumenterEnabledForOracle)
                    {
                        RecordingData webOracleRecordingData = new RecordingData()
                        {
                            RecordingSystemType = RecordingSystemType.ORACLE_WEB,
                            Data = selectedApplication,
                        };
                        recordingDataList.Add(webOracleRecordingData);
                    }
                }
            }

            // On SAP projects the universal recorder runs whenever it is enabled, even if not
            // selected, and is then paused. Elsewhere it runs only when selected, so it is never
            // paused there.
            bool isRecordingUniversalRecorder = LaunchModeHelper.IsSapProject(PlayerAppContext.GetInstance().LaunchMode) ? PlayerAppContext.GetInstance().IsUniversalRecorderEnabled : isUdRecordingSelected;
            if (isRecordingUniversalRecorder)
            {
                UniversalRecorderBlackWhiteState udBwState = new UniversalRecorderBlackWhiteState()
                {
                    RecordStatus=UniversalRecorderStatus.SuggestPossibleFlow
                };

                RecordingData udRecordingData = new RecordingData()
                {
                    RecordingSystemType = RecordingSystemType.UNIVERSAL_DOCUMENTER,
                    IsPaused = !isUdRecordingSelected,
                    Data = udBwState
                };
                recordingDataList.Add(udRecordingData);
            }

            // The web recorder state starts as NEW. Only SAP projects and launch modes for which
            // IsOracle holds add an entry; otherwise the state is built but not added.
            if (PlayerAppContext.GetInstance().IsWebDocumenterEnabled ||
                (isErpRecordingSelected && PlayerAppContext.GetInstance().IsWebDocumenterEnabledForOracle
                    && LaunchModeHelper.IsOracleProject(PlayerAppContext.GetInstance().LaunchMode)))
            {
                WebRecorderBlackWhiteState webRecorderBwState = new WebRecorderBlackWhiteState()
                {
                    RecordStatus = WebDocumenterStatus.NEW
                };

                // On SAP the entry is paused exactly when web recording was not selected.
                if (LaunchModeHelper.IsSapProject(PlayerAppContext.GetInstance().LaunchMode))
                {
                    RecordingData weDocRecordingData = new RecordingData()
                    {
                        RecordingSystemType = RecordingSystemType.WEB_RECORDER,
                        IsPaused = !isWebRecordingSelected,
                        Data = webRecorderBwState
                    };

                    recordingDataList.Add(weDocRecordingData);
                }
                else if (LaunchModeHelper.IsOracle(PlayerAppContext.GetInstance().LaunchMode))
                {
                    bool isPaused = false;
                    
                    // The web recorder gets the deduplicated home and login URLs of all Oracle
                    // applications.
                    webRecorderBwState.UrlList = GetOracleUrls();
                    // For example, ERP selected with the Oracle web documenter on but web not
                    // selected gives NEW_BUT_NO_NAVIGATION, unpaused. Neither ERP nor web selected
                    // gives NEW_COMP, paused.
                    if (isErpRecordingSelected && PlayerAppContext.GetInstance().IsWebDocumenterEnabledForOracle && isWebRecordingSelected)
                    {
                        webRecorderBwState.RecordStatus = WebDocumenterStatus.NEW;
                    }
                    else if (isErpRecordingSelected && PlayerAppContext.GetInstance().IsWebDocumenterEnabledForOracle)
                    {
                        webRecorderBwState.RecordStatus = WebDocumenterStatus.NEW_BUT_NO_NAVIGATION;
                    }
                    else if (isWebRecordingSelected)
                    {
                        webRecorderBwState.RecordStatus = WebDocumenterStatus.NEW_COMP;
                    }
                    else
                    {
                        isPaused = true;
                        webRecorderBwState.RecordStatus = WebDocumenterStatus.NEW_COMP;
                    }
                    
                    RecordingData weDocRecordingData = new RecordingData
                    {
                        RecordingSystemType = RecordingSystemType.WEB_RECORDER,
                        IsPaused = isPaused,
                        Data = webRecorderBwState
                    };
                    recordingDataList.Add(weDocRecordingData);
                }
            }

            // The engines are initialized with the full list, and the same list is then started.
            recorderLogic.InitRecorderEngines(recordingDataList);
            var resultValue = recorderLogic.StartRecord(recordingDataList);

            // When the universal recorder shares a list of two or more entries and the result is
            // neither SUCCESS nor NoActivityRecorderProcessDetected, the list is replaced by the
            // universal recorder entry alone. That list is started again without a second
            // InitRecorderEngines call.
            if (isRecordingUniversalRecorder
                && recordingDataList.Count > 1
                && resultValue != StartRecordingStatus.SUCCESS
                && resultValue != StartRecordingStatus.NoActivityRecorderProcessDetected)
            {
                ////rerun UD without SAP recorder
                recordingDataList.Clear();
                UniversalRecorderBlackWhiteState udBwState = new UniversalRecorderBlackWhiteState()
                {
                    RecordStatus = UniversalRecorderStatus.SuggestPossibleFlow
                };

                RecordingData udRecordingData = new RecordingData()
                {
                    RecordingSystemType = RecordingSystemType.UNIVERSAL_DOCUMENTER,
                    IsPaused = !isUdRecordingSelected,
                    Data = udBwState
                };
                recordingDataList.Add(udRecordingData);

                resultValue = recorderLogic.StartRecord(recordingDataList);
            }

            // The termination handler is registered whatever the result. Any non-success is
            // reported with the SAP client connection message.
            RecorderMgr.getInstance().MultiRecorderEngine.RegisterUnexpectedRecordingTermination(UnexpectedRecordingTermination);
            if (resultValue == StartRecordingStatus.SUCCESS)
            {
                GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingStarted(GuiRunner.ActiveRunner.Context);
            }
            else
            {
                GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context,
                    RecorderFailureReason.FAILURE__FAILED_TO_START_RECORDING, CyvovelStrings.CannotConnectToSAPClient);
            }

            _logger.Info("Recording in seamless mode started.");
        }

        public void StopRecording(bool save, bool toPause)
        {
            _logger.Info("Stopping Recording in seamless mode. save = " + save.ToString());
            // The recorder is stopped and the stage set to AFTER_RECORDING first, so a termination
            // event arriving afterwards is ignored by UnexpectedRecordingTermination.
            RecorderMgr.getInstance().StopRecording(save);
            recorderLogic.SetRecordingStage(RecordingStage.AFTER_RECORDING);
            if (save)
            {
                RecordingValidity recordingValidity = RecorderMgr.getInstance().MultiRecorderEngine.GetRecordingValidity();
                // On SAP projects an invalid recording is cancelled and reported as having no
                // transactions instead of being saved. Other project types save regardless of
                // validity.
                if(LaunchModeHelper.IsSapProject(PlayerAppContext.GetInstance().LaunchMode) && !recordingValidity.IsValid)
                {
                    RecorderMgr.getInstance().cancelRecording();
                    _logger.Info("Recording stopped with save = " + save.ToString()
                        + " but no transactions were recorded. Sending failure message.");
                    GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context,
                                RecorderFailureReason.FAILURE__NO_TRANSACTION_RECORDED, CyvovelStrings.NoTransactionsWereRecordedDot);
                    _logger.Info("Failure message was sent.");
                }
                else
                {
                    // The result text is the description attribute of PAUSED when stopping to
                    // pause, otherwise of PASSED.
                    string save_as_txt = toPause
                        ? EnumUtils.GetEnumDescriptionAttributeValue(TestResult.PAUSED)
                        : EnumUtils.GetEnumDescriptionAttributeValue(TestResult.PASSED);
                    int[] retVal = RecorderMgr.getInstance().saveRecordingEnhancedRecoverySync(save_as_txt, "", "");
                    // On failure, the first element of the save result, as text, becomes the
                    // failure message.
                    if (IsUploadSuccessfull(retVal))
                    {
                        _logger.Info("Before reporting recording stopped.");
                        GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingStopped(GuiRunner.ActiveRunner.Context);
                        _logger.Info("After reporting recording stopped.");
                    }
                    else
                    {
                        _logger.Info("Before reporting recording failed.");
                        GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context,
                                RecorderFailureReason.FAILURE__ERROR_SAVING_RECORDING,
                            GetTicketId(retVal).ToString());
                        _logger.Info("After reporting recording failed.");
                    }
                }
            }

            _logger.Info("Recording in seamless mode stopped.");

            // With save false nothing is reported to the callback; the loop still ends and the
            // shutdown event is still sent.
            ExitThread();

            Messenger.Default.Send<ShutdownRecorderEvent>(new ShutdownRecorderEvent(false));
        }

        public void UnexpectedRecordingTermination(object sender, EventArgs e)
        {
            // Acts only while recording, so after StopRecording has set AFTER_RECORDING a
            // termination sends no second failure or shutdown.
            if (recorderLogic.GetRecordingStage() != RecordingStage.RECORDING)
            {
                return;
            }

            // Any termination is handled as a closed SAP session, with null arguments.
            recorderLogic.HandleSapSessionClosed(null, null);
            GuiRunner.ActiveRunner.GuiRunnerCallback.OnRecordingFailed(GuiRunner.ActiveRunner.Context,
                RecorderFailureReason.FAILURE__RECORDED_SESSION_TERMINATED, CyvovelStrings.TheSAPSessionWasClosedTheRecording);

            ExitThread();

            Messenger.Default.Send<ShutdownRecorderEvent>(new ShutdownRecorderEvent(false));
        }

        private static bool IsUploadSuccessfull(int[] uploadResult)
        {
            // Needs at least two elements with the second positive: {7, 1} succeeds, while {7, 0}
            // or {7} fails.
            return uploadResult != null && uploadResult.Length > 1 && uploadResult[1] > 0;
        }

        private static int GetTicketId(int[] uploadResult)
        {
            // Yields the first element, or 0 for a null or empty array.
            return uploadResult != null && uploadResult.Length > 0 ? uploadResult[0] : 0;
        }

        /// <summary>
        /// The stored action replaces any earlier one and runs after a window is picked from the
        /// menu.
        /// </summary>
        public void AddManualStep(Control control, Action actionWhenDone)
        {
            RecorderMgr.getInstance().ManualActionsHandler.OpenWindowsMenu(control, menuWindows_Click, true);
            ActionWhenDone = actionWhenDone;
        }


        private void menuWindows_Click(object sender, EventArgs e)
        {
            try
            {
                IntPtr lastCapturedWindow;
                // The clicked item's text is the lookup key. When it is not found, the out
                // variable is IntPtr.Zero, the last captured window is left unchanged, and the
                // dialog still opens with that zero handle.
                String windowTitle = ((ToolStripMenuItem)sender).Text;
                if (RecorderMgr.getInstance().ManualActionsHandler.GetWindows().TryGetValue(windowTitle, out lastCapturedWindow))
                {
                    RecorderMgr.getInstance().ManualActionsHandler.SetLastCaptured(lastCapturedWindow);
                }

                Messenger.Default.Send(new OpenManualStepDialogEvent(lastCapturedWindow, windowTitle));
                ActionWhenDone();
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Error while choosing window to capture from recordering form", ex);
            }
        }

        /// <summary>
        /// Per application, the home page is added before the login page, skipping empty values and
        /// Uri-equal duplicates. An address that is not a valid URI after prefixing makes the Uri
        /// constructor throw UriFormatException.
        /// </summary>
        private List<Uri> GetOracleUrls()
        {
            List<Uri> urlList = new List<Uri>();
            foreach (var applicationDetails in recorderLogic.GetOracleAppplicationDetails())
            {
                if (!String.IsNullOrEmpty(applicationDetails.HomePage) && !urlList.Contains(new Uri(FixHttpPrefix(applicationDetails.HomePage))))
                {
                    urlList.Add(new Uri(FixHttpPrefix(applicationDetails.HomePage)));
                }
                if (!String.IsNullOrEmpty(applicationDetails.LoginPage) && !urlList.Contains(new Uri(FixHttpPrefix(applicationDetails.LoginPage))))
                {
                    urlList.Add(new Uri(FixHttpPrefix(applicationDetails.LoginPage)));
                }
            }

            return urlList;
        }

        private string FixHttpPrefix(string url)
        {
            if (!url.ToLower().StartsWith("http"))
            {
                url = "http://" + url;
            }

            return url;
        }
    }
}
