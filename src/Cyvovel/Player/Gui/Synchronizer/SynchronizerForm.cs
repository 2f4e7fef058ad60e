/*
 * Drives an SAP data synchronization when the form is first shown. It first connects to SAP in a
 * loop that repeats while the user answers Retry. It then picks a session, automatically or
 * through a selection dialog sent over the MVVM Light messenger. Next it runs an export, an
 * import, or an import followed by an export, chosen by the application's launch mode. Every step
 * reports progress through a status label and a marquee bar. The created session is closed when
 * the run ends, and the Close button then lets the user end the active runner.
 */
using Cyvovel.Player.Record.SAP;
using Cyvovel.Player.SapGui.ImportTransportsLogic;
using WeltaRa.Statistics;
using PlayerLogic.Interfaces;
using Cyvovel.Player.WebSite;
using System.Windows.Forms;
using TelraVan;
using System;
using WeltaRa.Data.Enums;
using Cyvovel.Player.Runner;
using EvleVio.Localization;

namespace Cyvovel.Player.Gui.Synchronizer
{
    public partial class SynchronizerForm : Done.PlayerFormTemplate
    {
        #region member fields


        private readonly TelraVan.Interfaces.ISapGuiComConnectorService sapConnectorService;
        private readonly TelraVan.Interfaces.Recorder.ISapGuiRecorderManager sapGuiRecorderManager;
        private readonly TelraVan.Interfaces.ISapListener sapListener;

        /// <summary>
        /// Used only in IMPORT_TRANSPORTS mode, both to wrap the session dialog and to validate the
        /// imported .dat file.
        /// </summary>
        private readonly TelraVan.IImportTransportsUtil importTransportsUtil;
        private readonly IRecorderLogic recorderLogic;
        /// <summary>
        /// Passed to the transport validation in RunImport.
        /// </summary>
        private readonly TelraVan.IDatFileReader datFileReader;

        /// <summary>
        /// Cleared at the start of RunSynchornization and set back only after a successful run.
        /// </summary>
        bool IsCloseOnCancelOrSuccess = true;
        bool IsCloseOnCancel = true;
        /// <summary>
        /// Cleared once the session selection dialog has been shown.
        /// </summary>
        bool ToRunAutoselector = true;

        #endregion

        #region constructor

        /// <summary>
        /// Resolves the SAP connector, recorder manager, listener and recorder logic from the IoC
        /// container before the layout and button setup. The transport helper is resolved
        /// afterwards, and the .dat reader is created directly.
        /// </summary>
        public SynchronizerForm()
        {
            InitializeComponent();
            this.sapConnectorService = WeltaRa.IoC.IocContainer.Container.Resolve<TelraVan.Interfaces.ISapGuiComConnectorService>();
            this.sapGuiRecorderManager = WeltaRa.IoC.IocContainer.Container.Resolve<TelraVan.Interfaces.Recorder.ISapGuiRecorderManager>();
            this.sapListener = WeltaRa.IoC.IocContainer.Container.Resolve<TelraVan.Interfaces.ISapListener>();
            this.recorderLogic = WeltaRa.IoC.IocContainer.Container.Resolve<IRecorderLogic>();
            //show window at last last position
            SetFormPosition();

            LocateButtons();

            this.backgroundMode = EvleVio.BaseForms.BackgroundMode.LEFT_TOP;
            InitBtnImages();
            this.importTransportsUtil = WeltaRa.IoC.IocContainer.Container.Resolve<TelraVan.IImportTransportsUtil>();
            this.datFileReader = new SapGui.ImportTransportsLogic.DatFileReader();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Suppresses the base form's context menu for this window.
        /// </summary>
        protected override void CreateContextMenu()
        {
            return;
        }

        /// <summary>
        /// Adds normal, hover and pressed images for the Close button on top of the base button
        /// images.
        /// </summary>
        protected override void InitBtnImages()
        {
            base.InitBtnImages();
            AddBtnImages(this.btnClose, Properties.Resources.butt_76x27_normal, Properties.Resources.butt_76x27_hover, Properties.Resources.butt_76x27_pressed);
        }

        #endregion

        #region controls events

        /// <summary>
        /// The connect loop ends on OK or No. OK runs the synchronization and No skips it. In
        /// either case the Close button becomes visible. An exception is only logged and leaves the
        /// Close button hidden.
        /// </summary>
        private void SynchronizerForm_Shown(object sender, EventArgs e)
        {
            try
            {
                var result = DialogResult.Retry;
                SetStatusText(CyvovelStrings.ConnectionToSAP, true);
                // There is no retry limit. The loop ends only when ConnectToSystem stops returning
                // Retry.
                while (result == DialogResult.Retry)
                {
                    result = this.ConnectToSystem();
                }
                if (result != DialogResult.No)
                {
                    this.RunSynchornization();
                }
                btnClose.Visible = true;
            }
            catch (Exception exp)
            {
                logger.ErrorException("error in synchronize", exp);
            }
        }

        #endregion

        /// <summary>
        /// Returns without a success message whenever a step fails. Each failing step has already
        /// written its own status text. Any exception shows a generic error instead.
        /// </summary>
        private void RunSynchornization()
        {
            try
            {
                IsCloseOnCancelOrSuccess = false;
                // Without a selected session, nothing is sent to SAP or the website.
                if (!sapConnectorService.HasSession())
                {
                    SetStatusText(CyvovelStrings.NoSAPSessionWasSelected, false);
                    return;
                }
                SapInstructionPlayerUtil.ActivateSapWindow(this.sapConnectorService);
                string synchObjectName = recorderLogic.GetSynchronizedObjectName();
                string successText = CyvovelStrings.SynchronizationOfCompletedSuccessfully;
                bool result = false;

				// A launch mode outside these branches leaves result false, so the run ends
				// silently apart from closing the session.
				if (TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.EXPORT_BLUEPRINTS)
				{
					result = RunExport(recorderLogic.GetSynchronizedObjectName());
				}
                else if (TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.SYNC_ACC)
                {
                    result = RunExport(recorderLogic.GetSynchronizedObjectName());
                    // Only SYNC_ACC uses its own success template. Every other mode formats the
                    // default one with the object name.
                    successText = CyvovelStrings.SynAccCompleted;
                }
                else if (TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.IMPORT_CHANGE_REQUESTS)
				{
					// If the import fails, the follow-up export of requirement links is skipped.
					result = RunImport(recorderLogic.GetSynchronizedObjectName());
                    if (!result)
                    {
                        return;
                    }
                    result = RunExport("Requirement links");
                }
				else if (TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.IMPORT_BLUEPRINTS ||
                         TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.IMPORT_TRANSPORTS)
				{
                    result = RunImport(recorderLogic.GetSynchronizedObjectName());
                }
                if (!result)
                {
                    return;
                }
                // The object name was read once, before the branches, so the message uses that
                // value even when the export ran under a literal name.
                SetStatusText(string.Format(successText, synchObjectName), false);
                IsCloseOnCancelOrSuccess = true;
                return;
            }
            catch (Exception exp)
            {
                logger.ErrorException("error while running synchronization", exp);
                SetStatusText(CyvovelStrings.ErrorOccured, false);
                return;
            }
            finally
            {
                // Runs on every exit path, including the early returns and exceptions.
                CloseSession();
            }
        }

        /// <summary>
        /// Returns OK when a session was chosen, Retry when the user asked to retry, and No
        /// otherwise. A null from InitializeConnection is treated as a successful new connection.
        /// </summary>
        private DialogResult ConnectToSystem()
        {
            string errorInstructions =
                CyvovelStrings.CyvovelCannotConnectToTheSAPClientPossible + "\n" +
                CyvovelStrings.YouAreNotLoggedInToSAP + "\t\n" +
                CyvovelStrings.ScriptingIsnTEnabledOnYourSAPClient + "\t\n" +
                CyvovelStrings.ScriptingIsnTEnabledOnYourSAPServer;
            DialogResult dialogResult = DialogResult.No;
            //new connection
            if (sapConnectorService.InitializeConnection() == null)
            {
                // Listeners are set up before any session is chosen or synchronized.
                sapListener.InitListeners();

                ////when auto synch open session show form
                if (WeltaRa.Data.Enums.LaunchModeHelper.IsSapPlayer(TelraVan.PlayerAppContext.GetInstance().LaunchMode) ||
                    WeltaRa.Data.Enums.LaunchModeHelper.IsRecorder(TelraVan.PlayerAppContext.GetInstance().LaunchMode) ||
                    WeltaRa.Data.Enums.LaunchModeHelper.IsAdHocTestMode(TelraVan.PlayerAppContext.GetInstance().LaunchMode) ||
                    WeltaRa.Data.Enums.LaunchModeHelper.IsUnitTestMode(TelraVan.PlayerAppContext.GetInstance().LaunchMode))
                {
                    var currentSessions = sapConnectorService.GetCurrentSessions();
                    // Auto-selection only happens with exactly one open session. For example, with
                    // two sessions the code falls through to the selection dialog.
                    if (currentSessions != null && currentSessions.Count == 1)
                    {
                        bool isLowSpeedConnection = sapConnectorService.IsSessionLowSpeedConnection(0);
                        bool isLoggedIn = sapConnectorService.IsSessionLoggedInConnection(0);

                        // A logged-in session on a low-speed connection is not auto-chosen.
                        // dialogResult stays No, so the dialog is shown instead.
                        if (!isLowSpeedConnection && isLoggedIn)
                        {
                            sapConnectorService.ChooseSession(0);
                            dialogResult = DialogResult.OK;
                        }
                        // Not being logged in skips the dialog altogether. Retry on the login
                        // error becomes Retry, and any other answer becomes No.
                        if (!isLoggedIn)
                        {
                            var addRetryBtn = true;
                            var result = ShowSapPerformLoginError(addRetryBtn);
                            dialogResult = result == DialogResult.Retry ? DialogResult.Retry : DialogResult.No;
                            return dialogResult;
                        }
                    }
                }
                // Reached when auto-selection did not happen or did not apply to the launch mode.
                if (dialogResult == DialogResult.No)
                {
                    dialogResult = this.ShowChooseSessionDialog() ? DialogResult.OK : DialogResult.No;
                }
            }
            else
            {
                // The connection failed. An error box with a Retry button and troubleshooting text
                // is requested through the messenger.
                var addRetryBtn = true;
                var evt = new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(DialogResult.None, CyvovelStrings.CannotConnectToSAPClient, errorInstructions, addRetryBtn, "https://success.vendor.example/Troubleshooting/Testing-Tool/71671552/Testing-Tool-cannot-connect-to-the-SAP-client-Error-message.htm", null, null);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(evt);
                // The answer is read back from the event after Send returns. Anything other than
                // Retry leaves the result as No.
                if (evt.DialogResult == DialogResult.Retry)
                {
                    dialogResult = evt.DialogResult;
                }
            }
            return dialogResult;
        }

        /// <summary>
        /// Logs and records a statistic before the dialog. In IMPORT_TRANSPORTS mode the dialog
        /// helper is passed as a delegate to the transport utility, which decides the final result.
        /// Only OK counts as a selection.
        /// </summary>
        public bool ShowChooseSessionDialog()
        {
            logger.Info("Show ChooseSessionForm. Waiting for user input...");
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateChooseSessionFormDisplayed();
            bool isSessionSelected = (TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.IMPORT_TRANSPORTS)
                ? importTransportsUtil.ChooseSapSessionFormDialogResultLogic(ShowChooseSessionDialogHelper) == DialogResult.OK
                : ShowChooseSessionDialogHelper() == DialogResult.OK;
            logger.Info($"Received user session selection. Selected = {isSessionSelected}");
            return isSessionSelected;
        }


        /// <summary>
        /// The dialog result is read from the event object after the synchronous Send. It starts as
        /// None, which counts as no selection.
        /// </summary>
        private DialogResult ShowChooseSessionDialogHelper()
        {
            var evt = new CyvovelPlayer.Wpf.Events.OpenSapSessionSelectionDialogEvent(DialogResult.None, false, true);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(evt);
            ToRunAutoselector = false;
            return evt.DialogResult;
        }


        /// <summary>
        /// Errors are logged and not rethrown, so the finally block in RunSynchornization cannot
        /// throw from here.
        /// </summary>
        private void CloseSession()
        {
            try
            {
                if (sapConnectorService.HasSession())
                {
                    sapConnectorService.CloseCreatedSession();
                }
            }
            catch (Exception exp)
            {
                logger.ErrorException("error while closing session", exp);
            }
        }

        /// <summary>
        /// Marks the parameters as an export and checks the export file. It then notifies the
        /// website, sends the data to SAP, and uploads the result. The first failure writes a
        /// step-specific status and returns false.
        /// </summary>
        private bool RunExport(string synchObjectName)
        {
            logger.Info("RunExport started...");
            this.recorderLogic.GetSynchronizationParams().IsImport = false;
            SetStatusText(string.Format(CyvovelStrings.Export,synchObjectName), true);
            // A missing export file means there is nothing to export. Neither SAP nor the website
            // is contacted.
            if (!System.IO.File.Exists(WeltaRa.Config.PlayerDirectories.getInstance().SynchronizerExportFilePath))
            {
                SetStatusText(string.Format(CyvovelStrings.NoThingToExport,synchObjectName), false);
                return false;
            }
            PlayerWebSiteFacade.GetInstance().NotifySynchronizeStarted();

            bool result = sapGuiRecorderManager.SynchronizeSAPData(TelraVan.PlayerAppContext.GetInstance().LaunchMode, this.recorderLogic.GetSynchronizationParams());
            if (!result)
            {
                SetStatusText(string.Format(CyvovelStrings.CannotExportObjectToSAP,synchObjectName), false);
                return false;
            }

            //Indicate connection is still alive
            SetStatusText(CyvovelStrings.ValidateExport, true);


            result = PlayerWebSiteFacade.GetInstance().UploadSynchronizerData(TelraVan.PlayerAppContext.GetInstance().LaunchMode, this.recorderLogic.GetSynchronizationParams());
            if (!result)
            {
                SetStatusText(string.Format(CyvovelStrings.FailToExportObject,synchObjectName), false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks the parameters as an import and obtains the object from SAP. Transport imports
        /// then have their .dat file validated. Finally the data is uploaded to the website, and
        /// any failure returns false with its own status text.
        /// </summary>
        private bool RunImport(string synchObjectName)
        {
            this.recorderLogic.GetSynchronizationParams().IsImport = true;
            SetStatusText(string.Format(CyvovelStrings.ObtainObject,synchObjectName), true);
            bool result;
            result = sapGuiRecorderManager.SynchronizeSAPData(TelraVan.PlayerAppContext.GetInstance().LaunchMode, this.recorderLogic.GetSynchronizationParams());
            
            //it should not hang if there was an error during the .dat file import
            if (TelraVan.PlayerAppContext.GetInstance().LaunchMode == WeltaRa.Data.Enums.LaunchMode.IMPORT_TRANSPORTS &&
                !importTransportsUtil.IsValidOrSetErrorText(WeltaRa.Config.PlayerDirectories.getInstance().SynchronizerImportFilePath, datFileReader, new SapGui.ImportTransportsLogic.SynchronizerFormTextSetterWrapper(SetStatusText)))
            {
                return false;
            }

            // The transport .dat check runs first. If it fails, its error text is shown even when
            // SynchronizeSAPData also failed, and this generic message is skipped.
            if (!result)
            {
                SetStatusText(string.Format(CyvovelStrings.CannotObtainObjectFromSAP, synchObjectName), false);
                return false;
            }
         
            SetStatusText(string.Format(CyvovelStrings.SavingObject, synchObjectName), true);
            result = PlayerWebSiteFacade.GetInstance().UploadSynchronizerData(TelraVan.PlayerAppContext.GetInstance().LaunchMode, this.recorderLogic.GetSynchronizationParams());
            if (!result)
            {
                SetStatusText(string.Format(CyvovelStrings.FailToSaveObject, synchObjectName), false);
                return false;
            }
            return true;
        }

        #region tools

        /// <summary>
        /// The long steps run synchronously inside the Shown handler, so Refresh is what repaints
        /// the label and bar between steps.
        /// </summary>
        private void SetStatusText(string statusText, bool showProgress)
        {
            lblStatus.Text = statusText;

            this.progressBar1.Visible = showProgress;
            this.Refresh();
        }

        /// <summary>
        /// Closing terminates the active GUI runner, if one exists, instead of running the base
        /// close handling.
        /// </summary>
        protected override void HandleCloseForm()
        {
            if (GuiRunner.ActiveRunner != null)
            {
                GuiRunner.ActiveRunner.TerminateRun();
            }
        }
        #endregion

        /// <summary>
        /// Errors from terminating the runner are logged so the click handler never throws.
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            try
            {
                HandleCloseForm();
            }
            catch (System.Exception exp)
            {
                logger.ErrorException("error in event", exp);
            }
        }        

        /// <summary>
        /// Returns whatever answer the message box recipient wrote into the event. It starts as
        /// None.
        /// </summary>
        public DialogResult ShowSapPerformLoginError(bool addRetryBtn)
        {
            var evt = new CyvovelPlayer.Wpf.Events.OpenSapErrorMessageBoxEvent(DialogResult.None, CyvovelStrings.UserNotLoggedIn, CyvovelStrings.NoUserIsLoggedInInTheChosenSAPSession, addRetryBtn, null, null, null);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(evt);
            return evt.DialogResult;
        }
    }
}
