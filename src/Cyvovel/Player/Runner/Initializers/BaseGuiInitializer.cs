/*
 * Prepares a recording session for a host-driven run. InitRun stores the host's context, tells the
 * active runner's callback that initialization started, and hands control to the subclass's
 * InitBySite. InitRecording then fills the shared PlayerAppContext singleton from a server
 * response. It sets the feature flags first, then the HTML size limit, then the model-specific
 * recording (test management or legacy) and the subclass's system-specific recording, then the
 * project ID, and last the web recorder. The remaining protected helpers send progress, text and
 * error-box events over the MvvmLight messenger. Context is set only by InitRun, so every method
 * that reads its LaunchMode needs InitRun to have run first.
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
using System;
using System.Windows;
using CyvovelPlayer.Wpf.Interfaces;
using PlayerLogic.Interfaces;
using TelraVan.WebRecorder;
using TelraVan.Recorder;
using NLog;

namespace Cyvovel.Player.Runner.Initializers
{
    /// <summary>
    /// Shared base for host-driven initializers: it loads recording settings from the server
    /// response into the app context before a session.
    /// </summary>
    public abstract class BaseGuiInitializer : IGuiInitializer
    {
        #region Fields

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until InitRun assigns it; InitRecording, CheckIfTaskReady and subclass overrides
        /// read its LaunchMode, so calling them earlier throws.
        /// </summary>
        protected IGuiInitializerContext Context;

        #endregion Fields

        public IGuiInitializerResult InitRun(IGuiInitializerContext ctx)
        {
            Context = ctx;
            // The host callback is told before any site-specific work, so it is notified even if
            // InitBySite later throws.
            GuiRunner.ActiveRunner.GuiRunnerCallback.OnInitStarted(Context);

            // Subclasses do their site-specific setup here; the result is always null.
            InitBySite();
            return null;
        }

        /// <summary>
        /// Closes the run's form (the navigator's current form), which ends its Application.Run.
        /// Runs shown in the WPF windows have none.
        /// </summary>
        public void TerminateRunForeground()
        {
            PlayerNavigator.GetInstance().CurrentForm?.Close();
        }

        public void TerminateRunBackground()
        {
           
        }

        /// <summary>
        /// Called by InitRun after Context is assigned, so implementations can already read Context
        /// and call InitRecording and CheckIfTaskReady.
        /// </summary>
        protected abstract void InitBySite();

        /// <summary>
        /// Order matters: the app-context flags are set first, because the web recorder setup at
        /// the end may read them.
        /// </summary>
        protected void InitRecording(AbsDownloadRecordingBaseResponse recordingDataResponse)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Before init recording.");
            }

            if (recordingDataResponse == null)
            {
                logger.Error("No recording data was retrieved from the server. This might indicate a connection problem.");
                // A null response means the server returned nothing, so initialization stops here.
                throw new Exception("No recording data");
            }
            InitAppContext(recordingDataResponse);

            // The properties singleton takes the response's HTML byte size limit here, after the
            // flags and before any recording objects are built.
            CyvovelProperties.Instance.Initialize(recordingDataResponse.WebHtmlByteSizeLimit);

            // Append mode is derived from the launch mode. It decides whether the model-specific
            // recording copies an existing scenario or test to append to.
            bool isAppending = LaunchModeHelper.IsAppendMode(Context.LaunchMode);

            // Both recordings are built before either is stored. If the subclass's system-specific
            // builder throws, PlayerAppContext keeps its earlier recording objects.
            IModelSpecificRecording modelSpecificRecording = GetModelSpecificRecording(recordingDataResponse, isAppending);
            ISystemSpecificRecording systemSpecificRecording = GetSystemSpecificRecording(recordingDataResponse);
            PlayerAppContext.GetInstance().ModelSpecificRecording = modelSpecificRecording;
            PlayerAppContext.GetInstance().SystemSpecificRecording = systemSpecificRecording;
            PlayerAppContext.GetInstance().ProjectId = recordingDataResponse.projectId;


            // Last step, so the web recorder starts with the flags, recordings and project ID
            // already in PlayerAppContext.
            GuiWebRecorderInitializer guiWebRecorderInitializer = new GuiWebRecorderInitializer();
            guiWebRecorderInitializer.InitWebRecorder();

            logger.Info("init recording ended.");
        }

        private void InitActiveGuiRunner()
        {
            INavigationController navigationController =
                IocContainer.Container.Resolve<INavigationController>();
            navigationController.InitializeRun(IocContainer.Container.Resolve<IActiveGuiRunner>());
        }

        /// <summary>
        /// Copies seven boolean flags one to one from the response into the singleton, overwriting
        /// whatever a previous run left there.
        /// </summary>
        private void InitAppContext(AbsDownloadRecordingBaseResponse recordingDataResponse)
        {
            PlayerAppContext.GetInstance().IsCollaborativeTestingEnabled = recordingDataResponse.collaborativeTestingEnabled;
            PlayerAppContext.GetInstance().IsUniversalRecorderEnabled = recordingDataResponse.universalRecorderEnabled;
            PlayerAppContext.GetInstance().IsWebDocumenterEnabledForOracle = recordingDataResponse.webDocumenterOnForOracle;
            PlayerAppContext.GetInstance().IsOracleJavaUtbEnabled = recordingDataResponse.oracleJavaUtbEnabled;
            PlayerAppContext.GetInstance().IsWebDocumenterEnabled = recordingDataResponse.webDocumenterEnabled;
            PlayerAppContext.GetInstance().IsWebPlayerEnabled = recordingDataResponse.webPlayerEnabled;
            PlayerAppContext.GetInstance().IsExitTransactionBeforeRecordingEnd = recordingDataResponse.exitTransactionBeforeRecordingEnd;

            // The web recording message handler is created only when the web documenter is on;
            // otherwise an earlier value is kept.
            if(recordingDataResponse.webDocumenterEnabled)
            {
                PlayerAppContext.GetInstance().WebRecordingMessagesHandler = new WebRecordingMessagesHandler();
            }
        }

        protected abstract ISystemSpecificRecording GetSystemSpecificRecording(AbsDownloadRecordingBaseResponse baseRecordingResponse);

        private IModelSpecificRecording GetModelSpecificRecording(AbsDownloadRecordingBaseResponse recordingDataResponse, bool isAppending)
        {
            bool isNewTm = IsNewTm(recordingDataResponse);
            // A technical test ID above 0 selects the test management model; 0 or below selects
            // the legacy model.
            return (isNewTm) ? CreateCyvovelTmRecording(recordingDataResponse, isAppending) : CreateCyvovelLegacyRecording(recordingDataResponse, isAppending);
        }

        /// <summary>
        /// Example: not appending, taskId 0 and scenarioName "" leaves ScenarioName as the
        /// constructor set it. With taskId 5, the name is copied even when it is null or empty.
        /// </summary>
        private IModelSpecificRecording CreateCyvovelLegacyRecording(AbsDownloadRecordingBaseResponse recordingDataResponse, bool isAppending)
        {
            CyvovelLegacyRecording recording = new CyvovelLegacyRecording(isAppending)
            {
                unifyManualStep = recordingDataResponse.unifyManualStep,
                IsDynamicScriptSapUserParameters = recordingDataResponse.dynamicScriptSapUserParameters
            };

            // Appending copies the scenario ID, name and description of the scenario being
            // extended.
            if (isAppending)
            {
                recording.AppendingScenarioId = recordingDataResponse.scenarioId;
                recording.ScenarioName = recordingDataResponse.scenarioName;
                // The response's description is overwritten with its HTML body before it is copied
                // to the recording.
                recordingDataResponse.scenarioDesc = HtmlUtils.getBody(recordingDataResponse.scenarioDesc);
                recording.ScenarioDesc = recordingDataResponse.scenarioDesc;
            }
            else if (recordingDataResponse.taskId > 0 || !String.IsNullOrEmpty(recordingDataResponse.scenarioName))
            {
                recording.ScenarioName = recordingDataResponse.scenarioName;
            }

            return recording;
        }

        /// <summary>
        /// Copies the test management fields from the response. Four free-text fields get CRLF line
        /// endings; the lists and IDs are passed through as they are.
        /// </summary>
        private IModelSpecificRecording CreateCyvovelTmRecording(AbsDownloadRecordingBaseResponse recordingDataResponse, bool isAppending)
        {
            CyvovelTMRecording recording = new CyvovelTMRecording(isAppending)
            {
                TechnicalTmTestId = recordingDataResponse.technicalTmTestId,
                TmCycleName = recordingDataResponse.tmCycleName,
                TmTestId = recordingDataResponse.tmTestId,
                TmTestName = recordingDataResponse.tmTestName,
                TmTestDescription = recordingDataResponse.tmTestDescription,
                TmStepId = recordingDataResponse.tmStepId,
                TmStepOrderIndex = recordingDataResponse.tmStepOrderIndex,
            };

            // Line endings are normalized to CRLF. Example: "a\nb" becomes "a\r\nb", and an
            // existing "\r\n" becomes "\r\r\n" and then "\r\n" again.
            recording.TmStepDescription = recordingDataResponse.tmStepDescription != null? recordingDataResponse.tmStepDescription.Replace("\n", "\r\n").Replace("\r\r", "\r"):null;
            recording.TmStepExpectedResults = recordingDataResponse.tmStepExpectedResults != null? recordingDataResponse.tmStepExpectedResults.Replace("\n", "\r\n").Replace("\r\r", "\r"):null;
            recording.TestDataList = recordingDataResponse.testDataList;
            recording.TmStepInputData = recordingDataResponse.inputData!=null?recordingDataResponse.inputData.Replace("\n", "\r\n").Replace("\r\r", "\r"):null;
            recording.TmStepGuidelines = recordingDataResponse.tmStepGuidelines != null? recordingDataResponse.tmStepGuidelines.Replace("\n", "\r\n").Replace("\r\r", "\r"):null;
            recording.TmStepTransaction = recordingDataResponse.tmStepTransaction;
            recording.PreviousTmTestStepDataList = recordingDataResponse.tmTestStepDataList;
            recording.TmAttachmentDataList = recordingDataResponse.tmAttachmentDataList;
            recording.IsScripted = recordingDataResponse.scripted;
            recording.TmCycleId = recordingDataResponse.tmCycleId;
            recording.TesterOnlySignAndRegulated = recordingDataResponse.testerOnlySignAndRegulated;
            recording.ExternalUser = recordingDataResponse.externalUser;
            recording.CurrentUserName = recordingDataResponse.currentUserName;
            recording.unifyManualStep = recordingDataResponse.unifyManualStep;
            recording.IsQcProject = recordingDataResponse.qcProject;
            recording.IsDynamicScriptSapUserParameters = recordingDataResponse.dynamicScriptSapUserParameters;

            // Appending replaces the TmTestDescription set in the initializer above with the HTML
            // body of the scenario description.
            if (isAppending)
            {
                // When appending, the test ID serves as the appended scenario.
                recording.AppendingScenarioId = recordingDataResponse.tmTestId;
                recordingDataResponse.scenarioDesc = HtmlUtils.getBody(recordingDataResponse.scenarioDesc);
                recording.TmTestDescription = recordingDataResponse.scenarioDesc;
            }
            else if (recordingDataResponse.taskId > 0)
            {
                // A positive task ID makes the scenario name override the test name set above.
                // Unlike the legacy path, a nonempty scenario name alone does not.
                recording.TmTestName = recordingDataResponse.scenarioName;
            }

            return recording;
        }

        /// <summary>
        /// Example: a technicalTmTestId of 12 gives true; 0 or a negative value gives false.
        /// </summary>
        private bool IsNewTm(AbsDownloadRecordingBaseResponse recordingDataResponse)
        {
            return (recordingDataResponse.technicalTmTestId > 0);
        }

        /// <summary>
        /// Sends the same event type as SetInfoText but uses its integer constructor;
        /// CheckIfTaskReady passes 100 when it ends a launch.
        /// </summary>
        protected void UpdateProgress(int progress)
        {
            Messenger.Default.Send(new UpdateLaunchProgressBarEvent(progress));
        }

        /// <summary>
        /// Uses the string constructor of the same event, so the text changes without a new
        /// progress value.
        /// </summary>
        protected void SetInfoText(string infoText)
        {
            Messenger.Default.Send(new UpdateLaunchProgressBarEvent(infoText));
        }

        /// <summary>
        /// Only ad hoc modes need the calling task to be saved on the site first; when it is not,
        /// the progress bar is finished, loading is hidden, and an error box is shown.
        /// </summary>
        protected bool CheckIfTaskReady()
        {
            // Starts as true, so launch modes other than the two ad hoc modes pass without
            // querying the website facade.
            bool isTaskReady = true;
            if (Context.LaunchMode == LaunchMode.AD_HOC_TEST || Context.LaunchMode == LaunchMode.AutonomousAdHoc)
            {
                if (!PlayerWebSiteFacade.GetInstance().IsCallingTaskSaved())
                {
                    isTaskReady = false;
                    // Logged through GuiRecorderInitializer's logger rather than this class's own
                    // logger.
                    GuiRecorderInitializer.Logger.Warn(CyvovelStrings.CallingTaskWasnTSavedOnWebSiteCancelPlayer);
                    // The bar is set to 100 and the loading view hidden before the error box
                    // opens, so the box is not left behind a loading screen.
                    UpdateProgress(100);
                    Messenger.Default.Send(new HideRecorderLoadingViewEvent());
                    // Ad hoc and autonomous ad hoc runs show different error texts.
                    if (Context.LaunchMode == LaunchMode.AD_HOC_TEST)
                    {
                        Messenger.Default.Send(new OpenErrorMessageBoxEvent(MessageBoxResult.None,
                                                        CyvovelStrings.AdHocTestCannotBeStarted,
                                                        CyvovelStrings.TheAdHocTestCannotBeStartedBecauseTheAdHoc, ""));
                    }
                    else
                    {
                        Messenger.Default.Send(new OpenErrorMessageBoxEvent(MessageBoxResult.None,
                                                        CyvovelStrings.RecordingCannotBeStarted,
                                                        CyvovelStrings.TheRecordingCannotBeStartedBecauseTheRequi, ""));
                    }
                }
            }
            // False only when an ad hoc mode found the calling task unsaved; callers get no other
            // detail beyond the events already sent.
            return isTaskReady;
        }

    }
}
