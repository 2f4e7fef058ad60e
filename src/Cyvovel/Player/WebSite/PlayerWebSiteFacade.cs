/*
 * Turns player events into typed requests to the site, sent through WebSiteConnector either
 * synchronously or asynchronously, from one process-wide facade that keeps the run identity: uid,
 * task ids, launch mode and init params. The Init methods must run before the send methods,
 * because most requests are stamped with the stored _uid and SetQcRecordingData copies fields from
 * the stored init params. Download responses pass through SetInitInformation, which may reissue
 * the uid and sets the xml-logging flag, the browser type and the capture config. Async sends are
 * recorded per active GuiRunner in _runnerToAsyncResults, which InitRunnerToAsyncResults seeds and
 * the WaitFor methods drain.
 */
using Newtonsoft.Json;
using WeltaRa.Api.Ifc;
using WeltaRa.Browser;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;
using WeltaRa.Utils;
using WeltaRa.Utils.Concurrency;
using WeltaRa.WebSite;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.WebSite.ResponseXml;
using Cyvovel.Player.Record;
using Cyvovel.Player.Runner;
using TelraVan;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WeltaRa.Data;

namespace Cyvovel.Player.WebSite
{

    /// <summary>
    /// Player web-site facade
    /// </summary>
    public class PlayerWebSiteFacade
    {
        /// <summary>
        /// One logger for the class, shared by instance code and by the static UploadLog,
        /// CreateUploadLogRequest and SendServerRequest.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Marked volatile so that the unlocked first check in GetInstance, running on another
        /// thread, sees a fully built instance and not a half-published reference.
        /// </summary>
        private static volatile PlayerWebSiteFacade _instance;
        private static object _syncRoot = new Object();
        /// <summary>
        /// Run uid copied onto most outgoing requests. InitUid sets it, and CheckForNewUid replaces
        /// it when the site reissues one; until then it is null.
        /// </summary>
        private string _uid;
        /// <summary>
        /// Read only by FinishTest, to decide on the requirement id in the report url, and by
        /// UploadScenario, to pick the instant-test branch.
        /// </summary>
        private LaunchMode _launchMode;
        private int _taskId;
        /// <summary>
        /// A value of zero or less means no requirement. FinishTest appends it to the report url
        /// only when it is positive and the launch mode is REQUIREMENT_CENTRIC.
        /// </summary>
        private int _requirementTaskId;

        /// <summary>
        /// Three states: null until SetInitInformation copies the site's flag.
        /// GetIsWriteXmlToLogRequest turns a null into false, and a later SetInitInformation can
        /// still overwrite that.
        /// </summary>
        private bool? _isWriteXmlToLog;
        private CaptureConfig _captureConfig;
        /// <summary>
        /// Supplies myTestInitParams for the download requests and the fields SetQcRecordingData
        /// copies onto uploads. While it is null, that copy is skipped.
        /// </summary>
        private MyTestInitParams _myTestInitParams;

        public static string DELIMITER = "--------------------" + CorporateFinals.CORPORATE_NAME_UPPER_CASE + "--------------------";

        /// <summary>
        /// Read by SetInitInformation to decide whether the browser type is configured, and by
        /// FinishTest and UploadScenario to decide whether site pages are opened in a browser.
        /// </summary>
        public LaunchBy LaunchBy { get; set; }

        #region GetInstance

        /// <summary>
        /// Double-checked locking. The outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both saw null from each creating an
        /// instance.
        /// </summary>
        public static PlayerWebSiteFacade GetInstance()
        {
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                        _instance = new PlayerWebSiteFacade();
                }
            }
            return _instance;
        }

        /// <summary>
        /// Holds the async results of requests sent while each runner was active. Entries are
        /// created only by InitRunnerToAsyncResults. Each list is locked on itself whenever it is
        /// added to, waited on or cleared, because the concurrent dictionary guards only its own
        /// slots and not the lists inside them.
        /// </summary>
        private ConcurrentDictionary<GuiRunner, List<IAsyncResult>> _runnerToAsyncResults = new ConcurrentDictionary<GuiRunner, List<IAsyncResult>>();

        /// <summary>
        /// The private constructor leaves GetInstance as the only way to obtain the facade.
        /// </summary>
        private PlayerWebSiteFacade() { }


        #region Player Statistics

        /// <summary>
        /// Static lock object, so the once-only check below holds across the whole process and not
        /// per instance.
        /// </summary>
        private static readonly object uploadedPlayerStatisticsLocker = new object();
        private static bool uploadedPlayerStatistics;

        /// <summary>
        /// Determines if the player statistics should be uploaded. The method ensures that statistics are uploaded only once per working session.
        /// </summary>
        /// <returns> True if no player statistics were uploaded so far; otherwise, False. </returns>
        public static bool ShouldUploadPlayerStatistics()
        {
            // The lock makes the test and the set one atomic step: when two threads call at once,
            // exactly one of them gets true. Nothing resets the flag, so every later call in the
            // process returns false.
            lock (uploadedPlayerStatisticsLocker)
            {
                if (!uploadedPlayerStatistics)
                {
                    uploadedPlayerStatistics = true;
                    return true;
                }
                else { return false; }
            }
        }

        #endregion

        #endregion


        #region External Control Information

        public CaptureConfig CaptureConfig
        {
            get
            {
                return _captureConfig;
            }
        }

        public int RequirementTaskId
        {
            get { return _requirementTaskId; }
        }

        #endregion

        #region init methods

        public void InitLaunchMode(LaunchMode playerLaunchMode)
        {
            _launchMode = playerLaunchMode;
        }

        public void InitLaunchBy(LaunchBy launchBy)
        {
            LaunchBy = launchBy;

        }

        /// <summary>
        /// With overideOriginal true and an active runner, the new uid is also pushed into the
        /// runner's context and the app context so all three agree. With no active runner, only the
        /// facade's copy changes, although the override is still logged. CheckForNewUid calls this
        /// with true.
        /// </summary>
        public void InitUid(string uid, bool overideOriginal)
        {
            _uid = uid;
            if (overideOriginal)
            {
                if (GuiRunner.ActiveRunner != null)
                {
                    GuiRunner.ActiveRunner.Context.Uid = uid;
                    PlayerAppContext.GetInstance().PlayerUid = uid;
                }

                _logger.Info("overideOriginal = " + uid);

            }
            _logger.Info("init web site facade uid to: " + uid);
        }

        public void InitParams(MyTestInitParams myTestInitParams)
        {
            this._myTestInitParams = myTestInitParams;
        }

        public string GetUid()
        {
            return _uid;
        }

        public void InitTaskId(int taskId)
        {
            this._taskId = taskId;
            _logger.Info("init connector taskId to:" + taskId);
        }

        public void InitRequirementTaskId(int requirementId)
        {
            this._requirementTaskId = requirementId;
            _logger.Info("init web site connector requirementTaskId to:" + RequirementTaskId);
        }

        #endregion

        #region send and get methods

        /// <summary>
        /// All synchronous sends go through here. Any exception from the connector is logged and
        /// turned into null, so every caller must treat null as a failed send. Callers then cast
        /// the result to the response type they expect.
        /// </summary>
        private static AppBaseResponse SendServerRequest(PlayerBaseRequest request)
        {
            try
            {
                return WebSiteConnector.GetInstance().SendServerRequest(request);
            }
            catch (Exception)
            {
                _logger.Error("Error sending request to server.");
                return null;
            }
        }

        /// <summary>
        /// retrieves playback data from site 
        /// establish connection to our site
        /// send dummy request
        /// wait for response
        /// start playback engine with relevant script
        /// </summary>
        public DownloadScriptDataResponse RetrievePlaybackData()
        {
            _logger.Info("retrieve playback xml from " + CorporateFinals.CORPORATE_NAME + "...");
            DownloadPlaybackDataRequest request = new DownloadPlaybackDataRequest();
            // Stamps the current _uid. It may still be null if InitUid has not run yet.
            SetRequestUid(request);
            request.myTestInitParams = this._myTestInitParams;

            // The T3 start and end marks bracket only the server round trip, so the recorded
            // interval is the time taken by the download itself.
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateClickonceT3Start();
            DownloadScriptDataResponse response = (DownloadScriptDataResponse)SendServerRequest(request);
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateClickonceT3End();
            // A null here means the send failed or threw inside SendServerRequest. The uid is
            // logged so the failed run can be traced.
            if (response == null)
            {
                _logger.Warn("no playback-data was returned from " + CorporateFinals.CORPORATE_NAME + ". uid is " + _uid);
            }
            else
            {
                // Runs before the caller gets the response, so a reissued uid, the browser type
                // and the capture config are in place before playback starts.
                SetInitInformation(response);
            }
            return response;
        }

        /// <summary>
        /// Sends the rule files the recorder has (name and checksum); the site answers with the
        /// files that are new or changed.
        /// </summary>
        public DownloadUpdatedRulesResponse RetrieveRuleFilesData(List<ClientRuleFileInfo> clientRuleFilesInfoList)
        {
            _logger.Info("retrieve web recorder rule files from " + CorporateFinals.CORPORATE_NAME + "...");
            // The uid is set directly instead of through SetRequestUid, and the response is
            // returned without passing through SetInitInformation; it is null when the send
            // failed.
            DownloadUpdatedRulesRequest request = new DownloadUpdatedRulesRequest();
            request.uid = _uid;
            request.clientRuleFilesInfoList = clientRuleFilesInfoList;
            return (DownloadUpdatedRulesResponse)SendServerRequest(request);
        }

        public DownloadRecordingDataResponse RetrieveRecordingData()
        {
            _logger.Info("Request from " + LaunchBy + " - retrieve recording data from " + CorporateFinals.CORPORATE_NAME + "...");
           
            DownloadRecordingDataRequest req = new DownloadRecordingDataRequest();
            SetRequestUid(req);
            req.myTestInitParams = this._myTestInitParams;
            // Brackets only the round trip with the same T3 statistics marks that
            // RetrievePlaybackData uses.
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateClickonceT3Start();
            DownloadRecordingDataResponse resp = (DownloadRecordingDataResponse)SendServerRequest(req);
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateClickonceT3End();
            // Unlike RetrievePlaybackData, a null response logs no warning here. Only a non-null
            // response updates the init information, and the null is returned to the caller either
            // way.
            if (resp != null)
            {
                SetInitInformation(resp);
            }
            _logger.Info("After retrieving recording data from Cyvovel.");
            return resp;
		}
		/// <summary>
		/// Builds the request's init params from initContext for the given launchMode instead of
		/// reading _myTestInitParams. The log line prints the LaunchBy property. The handle from
		/// SendServerRequestAsync is returned and also tracked under the active runner, if that
		/// runner has been registered.
		/// </summary>
		public IWebSiteAsyncResult FetchRecordingDataAsync(LaunchBy launchBy, LaunchMode launchMode, IMyTestInitContext initContext, IWebSiteCallback callback)
        {
            _logger.Info("Request from " + LaunchBy + " - Asynchronous fetch recording data from " + CorporateFinals.CORPORATE_NAME + "...");

            DownloadRecordingDataRequest req = new DownloadRecordingDataRequest() { myTestInitParams = initContext.ConvertToMyTestInitParams(launchMode) };

            return SendServerRequestAsync(req, callback);
        }

        /// <summary>
        /// Takes UpdateInitInformationRequest as its parameter type, so the download request types
        /// passed to it derive from that class.
        /// </summary>
        private void SetRequestUid(UpdateInitInformationRequest req)
        {
            req.uid = _uid;
        }

        /// <summary>
        /// Uses the runUid argument, not _uid. An exception while building or queueing the request
        /// is logged and swallowed; the site's reply is delivered to siteCallback.
        /// </summary>
        public void UpdateApplicationRunningAsync(string runUid, IWebSiteCallback siteCallback)
        {
            try
            {
                _logger.Info("updating site about RUNNING state (async).");
                UpdateApplicationRunningRequest request = new UpdateApplicationRunningRequest();
                request.uid = runUid;
                SendServerRequestAsync(request, siteCallback);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while updating application launch status", ex);
            }
        }

        /// <summary>
        /// If this is called before any SetInitInformation, the flag becomes false and an error is
        /// logged once. A later SetInitInformation still replaces that value.
        /// </summary>
        public Boolean GetIsWriteXmlToLogRequest()
        {
            if (_isWriteXmlToLog == null)
            {
                _logger.Error("error while inquiring whether or not to write xml to the log - default false");
                _isWriteXmlToLog = false;
            }
            return _isWriteXmlToLog.Value;
        }

        /// <summary>
        /// Sends only the uid. A null response leaves the earlier init information unchanged, and
        /// any exception, including one from SetInitInformation, is logged and not thrown.
        /// </summary>
        public void SendAndRetrieveInitInformation(LaunchMode playerLaunchMode)
        {
            try
            {
                UpdateInitInformationRequest request = new UpdateInitInformationRequest();
                request.uid = _uid;
                InitInformationResponse response = (InitInformationResponse)SendServerRequest(request);
                if (response != null)
                {
                    SetInitInformation(response);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while sending init request", ex);
            }
        }

        /// <summary>
        /// CheckForNewUid runs first so that the logs and any requests that follow use the reissued
        /// uid.
        /// </summary>
        public void SetInitInformation(InitInformationResponse resp)
        {
            CheckForNewUid(resp);

            _logger.Info("Setting init information");

            _isWriteXmlToLog = resp.writeXmlToLog;

            // The browser type is configured only for site launches or user launches. Other
            // launchers keep whatever browser type BrowserConnector already holds.
            if (LaunchByHelper.IsSite(LaunchBy) || LaunchBy == LaunchBy.USER)
            {
                try
                {
                    // An empty or missing browserType defaults to IE. A name the enum does not
                    // define makes Enum.Parse throw, and the catch below also falls back to IE, so
                    // every path through this block initialises the connector.
                    BrowserType browserType = BrowserType.IE;
                    if (!string.IsNullOrEmpty(resp.browserType))
                    {
                        browserType = (BrowserType)Enum.Parse(typeof(BrowserType), resp.browserType);
                    }
                    BrowserConnector.getInstance().initBrowserType(browserType);
                    _logger.Info("received browser type from server: " + Enum.GetName(typeof(BrowserType), browserType));
                }
                catch (Exception e)
                {
                    _logger.ErrorException("error while getting browser type from server. init default browser handler", e);
                    BrowserConnector.getInstance().initBrowserType(BrowserType.IE);

                }
            }

            // Assigned last and outside the try, so it is set even when browser setup failed. It
            // is null whenever the response carries no capture config.
            _captureConfig = resp.captureConfig;
        }

        private void CheckForNewUid(InitInformationResponse resp)
        {
            // Only a non-empty uid that differs from the current one triggers a reset; an empty
            // value or the same uid is ignored. string.Equals here is ordinal and case-sensitive.
            if (!string.IsNullOrEmpty(resp.newReissuedUid) && !string.Equals(resp.newReissuedUid , _uid))
            {
                _logger.Warn("Resetting UID (according to server response). Old UID: " + _uid + "; newly issued UID " + resp.newReissuedUid);
                InitUid(resp.newReissuedUid, true);
            }
        }

        /**
         * request if saved calling task to server so that requirement id in upload recording request won't be used
         */
        public bool IsCallingTaskSaved()
        {
            // Polls the site at most three times. For example, the replies "Waiting", "Waiting",
            // "True" give true after about four seconds of sleep. A "False" reply stops at once. A
            // null response or any other string uses up a trial without sleeping.
            bool calling_task_saved = false;
            try
            {
                int trials = 0;
                // The ++trials in the loop condition numbers the trials 1 to 3 and ends the loop
                // after the third, unless a True or False reply ends it first.
                while (!calling_task_saved && ++trials <= 3)
                {   //There can be race condition between player and site
                    _logger.Info("check if calling task was saved in " + CorporateFinals.CORPORATE_NAME + " web site (trial " + trials + ")...");
                    GetIsCallingTaskSavedRequest getCallingTaskSavedRequest = new GetIsCallingTaskSavedRequest();
                    getCallingTaskSavedRequest.uid = _uid;
                    StringResultResponse getCallingTaskSavedResponse = (StringResultResponse)SendServerRequest(getCallingTaskSavedRequest);
                    if (getCallingTaskSavedResponse != null)
                    {
                        // Matching ignores case under the current culture, so "TRUE" or "true"
                        // also count as saved.
                        if (string.Equals("True", getCallingTaskSavedResponse.result, StringComparison.CurrentCultureIgnoreCase))
                        {
                            _logger.Info("Task was saved on " + CorporateFinals.CORPORATE_NAME + " web site");
                            calling_task_saved = true;
                        }
                        else if (string.Equals("False", getCallingTaskSavedResponse.result, StringComparison.CurrentCultureIgnoreCase))
                        {
                            _logger.Warn("Task failed to save on " + CorporateFinals.CORPORATE_NAME + " web site");
                            break;  //trials will not help. to avoid waiting 6 seconds in vain
                        }
                        else if (string.Equals("Waiting", getCallingTaskSavedResponse.result, StringComparison.CurrentCultureIgnoreCase))
                        {
                            _logger.Info("Waiting for task to be saved on " + CorporateFinals.CORPORATE_NAME + " web site. going to sleep...");
                            // The sleep also runs after a third "Waiting" reply, so the worst case
                            // waits about six seconds before returning false.
                            System.Threading.Thread.Sleep(2000);
                            _logger.Info("Awaked from sleep");
                        }
                    }
                } //end while
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Error while checking if calling task is saved. Treating as false", ex);
            }
            return calling_task_saved;
        }

        private void OpenUploadScenarioProgressPage()
        {
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Before opening upload scenario progress page");
            }

            // The url is the site root plus a fixed page path, with _uid appended as is and the
            // isFromPlayer flag added.
            String progressPageUrl = WebSiteConnector.GetInstance().GetSiteUrl()
                                     + "site/pages/cyvovelFromSite.jsf?uid=" + _uid + "&isFromPlayer=true";
            BrowserConnector.getInstance().openUploadScenarioProgressPage(progressPageUrl);
            // The statistics mark is set once the browser has been asked to open the page.
            StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateProgressPageDisplayed();
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("After opening upload scenario progress page");
            }
        }

        /// <summary>
        /// Async counterpart of FinishTest. It stamps the uid and the Qc fields, then queues the
        /// send; the reply goes to webSiteCallback. It opens no report page and records no upload
        /// statistic.
        /// </summary>
        public void FinishTestAsync(FinishPlaybackRequest req, IWebSiteCallback webSiteCallback)
        {
            // send result to server
            try
            {
                _logger.Info("Sending test result to " + CorporateFinals.CORPORATE_NAME + ". testResult=" + req.testResult + ", taskId=" + _taskId);

                req.uid = this._uid;

                SetQcRecordingData(req);

                SendServerRequestAsync(req, webSiteCallback);

            }
            catch (Exception e)
            {
                _logger.ErrorException("cannot report test result to " + CorporateFinals.CORPORATE_NAME + " site", e);
            }
            // Sent outside the try, so the usage report goes out even when queueing the result
            // threw. It is built from req.recordingDataList, since this request type is passed
            // where an UploadMultiRecordingRequest is expected.
            WebSiteConnector.GetInstance().SendServerPlayerBIRequestAsync(BuildPlayerBIRequestString(req));
        }

        /// <summary>
        /// Resends a request the caller already built, without stamping the uid or the Qc fields.
        /// Success means a response arrived with a positive scenarioId.
        /// </summary>
        public bool RecoverFinishTest(FinishPlaybackRequest req)
        {
            UploadRecordingResponse response = (UploadRecordingResponse)SendServerRequest(req);
            WebSiteConnector.GetInstance().SendServerPlayerBIRequestAsync(BuildPlayerBIRequestString(req));
            return response != null && response.scenarioId > 0;
        }

        /// <summary>
        /// Returns {ticketId, scenarioId} when the site answered. It returns null when the send
        /// failed or when something threw before the response was read.
        /// </summary>
        public int[] FinishTest(FinishPlaybackRequest req)
        {
            // send result to server
            int[] executionDetails = null;
            string reportExecutionDetailsUrl = null;
            try
            {
                _logger.Info("Sending test result to " + CorporateFinals.CORPORATE_NAME + ". testResult=" + req.testResult + ", taskId=" + _taskId);

                req.uid = this._uid;
                SetQcRecordingData(req);
                UploadRecordingResponse response = (UploadRecordingResponse)SendServerRequest(req);

                if (response != null)
                {
                    _logger.Info("test execution details: ticketId = " + response.ticketId + ", testScenarioId = " + response.scenarioId);
                    executionDetails = new int[] { response.ticketId, response.scenarioId };
                }

                // Counted as uploaded even when the response was null, because this runs whether
                // or not the site answered.
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateScenarioUploaded();

                // Rewrites req.testResult in place to its URL-encoded form, so the url below
                // carries the encoded text and the caller's request keeps it.
                req.testResult = HttpUtility.UrlEncode(req.testResult);
                reportExecutionDetailsUrl = WebSiteConnector.GetInstance().GetSiteUrl()
                    + "site/pages/taskDetails.jsf?&taskId=" + _taskId + "&testResult=" + req.testResult;

                // For example, REQUIREMENT_CENTRIC mode with requirement id 12 appends
                // "&requirementId=12", while id 0 or another mode leaves the url unchanged.
                if (_launchMode == LaunchMode.REQUIREMENT_CENTRIC && RequirementTaskId > 0)
                {
                    reportExecutionDetailsUrl = reportExecutionDetailsUrl + "&requirementId=" + RequirementTaskId;
                }

                // open site to notify test result is ready
                if (LaunchByHelper.IsSite(LaunchBy) && !(PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelTMRecording))
                {
                    // Opens the report page only for site launches, and only when the current
                    // recording is not a CyvovelTMRecording.
                    BrowserConnector.getInstance().openBrowser(reportExecutionDetailsUrl);
                }
            }
            catch (Exception e)
            {
                // The url in this message is null if the failure happened before the url was
                // built.
                _logger.ErrorException("cannot report test result to " + CorporateFinals.CORPORATE_NAME + ". report-url is: " + reportExecutionDetailsUrl, e);
            }
            WebSiteConnector.GetInstance().SendServerPlayerBIRequestAsync(BuildPlayerBIRequestString(req));
            return executionDetails;
        }

        /// <summary>
        /// Copies four fields from the init params; note that qcFolderPath goes into qcFolderId.
        /// With null params, the request's fields keep whatever they held.
        /// </summary>
        private void SetQcRecordingData(UploadRecordingBaseRequest req)
        {
            if (this._myTestInitParams != null)
            {
                req.qcUserName = this._myTestInitParams.qcUserName;
                req.qcFolderId = this._myTestInitParams.qcFolderPath;
                req.qcInstantTestFolderId = this._myTestInitParams.qcInstantTestFolderId;
                req.externalApplicationRunId = this._myTestInitParams.externalApplicationRunId;
            }
        }

        /// <summary>
        /// Async counterpart of UploadScenario. It opens no progress page, and the ticket and
        /// scenario ids reach only webSiteCallback. The usage report is sent even if queueing
        /// threw.
        /// </summary>
        public void UploadScenarioAsync(UploadMultiRecordingRequest req, IWebSiteCallback webSiteCallback)
        {
            try
            {
                _logger.Info("upload recording to site async");

                req.uid = this._uid;
                SetQcRecordingData(req);
                SendServerRequestAsync(req, webSiteCallback);
            }
            catch (Exception e)
            {
                _logger.ErrorException("cannot upload recording to " + CorporateFinals.CORPORATE_NAME + " site", e);
            }
            _logger.Info("After upload recording to site");
            WebSiteConnector.GetInstance().SendServerPlayerBIRequestAsync(BuildPlayerBIRequestString(req));
        }

        /// <summary>
        /// Every async send passes through here. The result is recorded only when there is an
        /// active runner that InitRunnerToAsyncResults has registered. Otherwise the handle is
        /// returned but the WaitFor methods will not wait on it.
        /// </summary>
        private IWebSiteAsyncResult SendServerRequestAsync(PlayerBaseRequest req, IWebSiteCallback webSiteCallback)
        {

            IWebSiteAsyncResult asyncResult = WebSiteConnector.GetInstance().SendServerRequestAsync(req, webSiteCallback);

            if (asyncResult != null && GuiRunner.ActiveRunner != null)
            {
                List<IAsyncResult> asyncResults = new List<IAsyncResult>();
                if (_runnerToAsyncResults.TryGetValue(GuiRunner.ActiveRunner, out asyncResults))
                {
                    // The list is locked because WaitForRunnerAsyncRequests may be waiting on or
                    // clearing the same list on another thread.
                    lock (asyncResults)
                    {
                        asyncResults.Add(asyncResult.AsyncResult);
                    }
                }
                else
                {
                    _logger.Warn("runnerToAsyncResults in PlayerWebSiteFacade is not initialized with active gui runner");
                }
            }
            return asyncResult;
        }

        /// <summary>
        /// Call this after the runner becomes active and before it sends anything async. TryAdd
        /// keeps an existing entry, so a repeated call keeps the earlier list. A null ActiveRunner
        /// makes the concurrent dictionary throw on the null key.
        /// </summary>
        public void InitRunnerToAsyncResults()
        {
            _runnerToAsyncResults.TryAdd(GuiRunner.ActiveRunner, new List<IAsyncResult>());
        }

        /**
         * request if recording was recorded to server so that requirement id in upload recording request won't be used
         */
        public bool RecoverScenarioUpload(UploadMultiRecordingRequest req)
        {
            UploadRecordingResponse response = (UploadRecordingResponse)SendServerRequest(req);
            WebSiteConnector.GetInstance().SendServerPlayerBIRequestAsync(BuildPlayerBIRequestString(req));
            return response != null && (response.scenarioId > 0 || response.testRunId > 0);
        }

        /// <summary>
        /// Returns {ticketId, id}. The id is testRunId for a CyvovelTMRecording in instant-test
        /// mode and scenarioId otherwise. The result is null when the response is null or something
        /// threw before the array was built.
        /// </summary>
        public int[] UploadScenario(UploadMultiRecordingRequest req, bool showProgressPage)
        {
            int[] executionDetails = null;

            // send result to server
            try
            {


                bool isTMProject = PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelTMRecording;

                _logger.Info("upload recording to site");
                // The progress page opens before the send, and only when the caller asks for it,
                // the launch came from the site and the recording is not a CyvovelTMRecording.
                if (showProgressPage &&
                    LaunchByHelper.IsSite(LaunchBy) &&
                    !isTMProject)
                {
                    OpenUploadScenarioProgressPage();
                }

                req.uid = this._uid;
                SetQcRecordingData(req);
                UploadRecordingResponse response = (UploadRecordingResponse)SendServerRequest(req);
                // Returns early with null, so neither the upload statistic nor the usage report
                // below is sent on this path.
                if (response == null)
                {
                    _logger.Error("Test scenario upload failed, got response=null");
                    return executionDetails;
                }

                executionDetails = new int[2];

                if (isTMProject)
                {
                    if (LaunchModeHelper.IsInstantTestMode(_launchMode))
                    {
                        // In instant-test mode the site hands back the uid for the next run, which
                        // is stored on the active runner's context.
                        GuiRunner.ActiveRunner.Context.NextUid = response.nextUid;
                        executionDetails = new int[] { response.ticketId, response.testRunId };
                    }
                    else
                    {
                        executionDetails = new int[] { response.ticketId, response.scenarioId };
                    }
                }
                else
                {
                    executionDetails = new int[] { response.ticketId, response.scenarioId };
                }

                int ticketId = executionDetails[0];
                int scenarioIdOrTestrunId = executionDetails[1];

                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateScenarioUploaded();
                // A zero or negative id is logged as a failure, but the array is still returned,
                // so callers must check element 1 themselves.
                if (scenarioIdOrTestrunId > 0)
                {
                    if (isTMProject)
                    {
                        _logger.Info("New TM Test run was uploaded successfully, testRunId=" + scenarioIdOrTestrunId + ", ticketId = " + ticketId);
                    }
                    else
                    {
                        _logger.Info("test senario was uploaded successfully, testScenarioId=" + scenarioIdOrTestrunId + ", ticketId = " + ticketId);
                    }
                }
                else
                {
                    _logger.Error("test scenario upload was failed. ticketId = " + ticketId);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("cannot upload recording to " + CorporateFinals.CORPORATE_NAME + " site", e);
            }
            _logger.Info("After upload recording to site");
            WebSiteConnector.GetInstance().SendServerPlayerBIRequestAsync(BuildPlayerBIRequestString(req));
            return executionDetails;
        }

        /// <summary>
        /// Builds the request, including the recorder engine's data and both log files, then hands
        /// it to the static send; the static method's bool is not used here.
        /// </summary>
        public void UploadLog(string logUid, string logFilePath, string playerLogicLogFilePath, IRecorderEngine recorderEngine, bool skipUpdateTerminated)
        {
            UploadLog(CreateUploadLogRequest(logUid, logFilePath, playerLogicLogFilePath, recorderEngine, skipUpdateTerminated));
        }

        /// <summary>
        /// Static so it can be called with a request built earlier by CreateUploadLogRequest,
        /// independent of the facade's stored uid.
        /// </summary>
        public static bool UploadLog(UploadLogRequest uploadLogRequest)
        {
            try
            {
                SendServerRequest(uploadLogRequest);
                return true;
            }
            catch (Exception e)
            {
                _logger.ErrorException("error while sending recorder-logs to cyvovel. only player log will be sent", e);
                return false;
            }
        }

        public static UploadLogRequest CreateUploadLogRequest(string logUid, string logFilePath, string playerLogicLogFilePath, IRecorderEngine recorderEngine, bool skipUpdateTerminated)
        {

            // The uid comes from logUid, not from _uid, so logs can be filed under a different
            // run.
            UploadLogRequest request = new UploadLogRequest() { uid = logUid, skipUpdateTerminated = skipUpdateTerminated };
            
            if (recorderEngine != null)
            {
                try
                {
                    // The recorder engine adds its own data first. If that fails, the error is
                    // logged and the request still carries the player logs.
                    recorderEngine.FillUploadLogRequest(request);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Error upload log from recorder engine.", ex);
                }
            }
            else
            {
                _logger.Info("Recorder engine was not initialized");
            }

            // Flushes the NLog targets so the log file read next includes the entries just
            // written, among them the messages above.
            _logger.Factory.Flush();
            request.logBase64 = IOUtil.convertFileToBase64(logFilePath);

            // The main log is read without an existence check. The logic log is read only if its
            // file exists and is otherwise sent as null.
            request.playerLogicLogBase64 = File.Exists(playerLogicLogFilePath) ? IOUtil.convertFileToBase64(playerLogicLogFilePath) : null;
            return request;
        }

        public void UploadPlayerStatistics(String statisticsUid, String statsXml)
        {
            try
            {
                UploadStatisticsRequest uploadStatisticsRequest = new UploadStatisticsRequest();
                uploadStatisticsRequest.uid = statisticsUid;
                uploadStatisticsRequest.statsXml = statsXml;
               
                _logger.Info("Before Sending Statistics");
              
                // Debug logging dumps the whole statistics xml with its length. Any exception from
                // building, logging or sending is logged and swallowed.
                if (_logger.IsDebugEnabled)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("- stats size: " + statsXml.Length);                    
                    sb.AppendLine(uploadStatisticsRequest.statsXml);
                    _logger.Debug(sb.ToString());
                }
                SendServerRequest(uploadStatisticsRequest);
                _logger.Info("After Sending Statistics");
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Error while sending player statistics", ex);
            }
        }

        /// <summary>
        /// Uploads one screenshot file into its group and returns its screenshot id, the name the
        /// site knows it by.
        /// </summary>
        public string UploadScreenshot(String fileName, String groupId, String screenshotId, String playerLaunchInfoUid)
        {
            UploadScreenshotRequest request = new UploadScreenshotRequest();
            request.uid = playerLaunchInfoUid;
            request.groupId = groupId;
            request.filename = screenshotId;
            request.fileContentBase64 = IOUtil.convertFileToBase64(fileName);
            SendServerRequest(request);
            return screenshotId;
        }

        public void CancelScreenshotUpload(String groupId, String playerLaunchInfoUid)
        {
            SendUpdateScreenshotsUploadFinishedRequest(groupId, true, playerLaunchInfoUid);
        }

        public void UpdateScreenshotsUploadFinished(String groupId, String playerLaunchInfoUid)
        {
            SendUpdateScreenshotsUploadFinishedRequest(groupId, false, playerLaunchInfoUid);
        }

        /// <summary>
        /// Shared by the cancel and finish calls, which differ only in uploadCanceled. Send errors
        /// are logged and not thrown.
        /// </summary>
        private void SendUpdateScreenshotsUploadFinishedRequest(String groupId, bool uploadCanceled, String playerLaunchInfoUid)
        {
            UpdateScreenshotsUploadFinishedRequest req = new UpdateScreenshotsUploadFinishedRequest();
            req.uid = playerLaunchInfoUid;
            req.groupId = groupId;
            req.uploadCanceled = uploadCanceled;

            try
            {
                SendServerRequest(req);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Exception while sending updateScreenshotsUploadFinished(groupID = " + groupId + ", uploadCanceled = " + uploadCanceled + ") request.", ex);
            }
        }

        /// <summary>
        /// Sent with a null callback, so nothing consumes the reply. The handle is still tracked
        /// under the active runner and waited on by the WaitFor methods.
        /// </summary>
        public void CancelTestRunAsync()
        {
            try
            {
                CancelTestRunRequest request = new CancelTestRunRequest();
                request.uid = _uid;
                SendServerRequestAsync(request, null);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Exception while sending cancel-test-run to server", e);
            }
        }

        /// <summary>
        /// Always returns a params object. Only the fields for the given mode are filled, and any
        /// other mode or any failure returns it empty.
        /// </summary>
        public SynchronizationParams RetrieveSynchronizationParams(LaunchMode launchMode)
        {
            SynchronizationParams synchParams = new SynchronizationParams();
            try
            {
                _logger.Info("retrieve synchronization params for " + launchMode);
                if (launchMode == LaunchMode.IMPORT_TRANSPORTS)
                {
                    string transportLastSynchDate = WebSiteConnector.GetInstance().SendHttpRequest("hotSynchServlet/",
                                "?action=getTransportsLastSynchDate&uid=" + _uid, false);
                    _logger.Info("Transports last synchronization date is " + transportLastSynchDate);
                    if (!string.IsNullOrEmpty(transportLastSynchDate))
                    {
                        // The deserializer is resolved from the IoC container at call time and
                        // turns the returned text into per-system dates.
                        synchParams.systemsAndLastSynchDates =
                    IocContainer.Container.Resolve<IImportTransportsUtil>().DeseializeSystemAndLastSynchDates(transportLastSynchDate);
                    }
                }
                else if (launchMode == LaunchMode.EXPORT_BLUEPRINTS)
                {
                    _logger.Info("Retrieve blue-prints data from " + CorporateFinals.CORPORATE_NAME + " web-site");
                    string blueprintsJson = WebSiteConnector.GetInstance().SendHttpRequest("hotSynchServlet/", "?action=exportBlueprints&uid=" + _uid, true);
                    if (!string.IsNullOrEmpty(blueprintsJson))
                    {
                        string blueprintsDataFilePath = PlayerDirectories.getInstance().SynchronizerExportFilePath;
                        // Written to SynchronizerExportFilePath, the same path the SYNC_ACC branch
                        // and change-request imports write to, so each run replaces the previous
                        // content.
                        File.WriteAllText(blueprintsDataFilePath, blueprintsJson);
                        _logger.Info("blue-prints data saved to file " + blueprintsDataFilePath);
                    }
                    else
                    {
                        _logger.Error("no blue-prints data was returned from web-site. cannot export the data to Solution-Manager");
                    }
                }
                else if (launchMode == LaunchMode.IMPORT_CHANGE_REQUESTS)
                {
                    string requirementsLastSynchDate = WebSiteConnector.GetInstance().SendHttpRequest("hotSynchServlet/",
                                "?action=getRequirementsLastSynchDate&uid=" + _uid, false);
                    _logger.Info("Change-Requests last synchronization date is " + requirementsLastSynchDate);
                    if (!string.IsNullOrEmpty(requirementsLastSynchDate))
                    {
                        synchParams.LastSynchDate = requirementsLastSynchDate;
                    }
                }
                else if (launchMode == LaunchMode.SYNC_ACC)
                {
                    _logger.Info("Retrieve updated ACC source code from " + CorporateFinals.CORPORATE_NAME + " web-site");
                    byte[] updatedAccSrcCode = WebSiteConnector.GetInstance().SendSyncAccHttpRequest("hotSynchServlet/", "?action=getSyncAccUpdatedSourceCode&uid=" + _uid);
                    // A null or zero-length payload is logged as an error and no file is written.
                    if (updatedAccSrcCode != null && updatedAccSrcCode.Length != 0)
                    {
                        string resultFilePath = PlayerDirectories.getInstance().SynchronizerExportFilePath;
                        File.WriteAllBytes(resultFilePath, updatedAccSrcCode);
                        _logger.Info("updated ACC data saved to file " + resultFilePath);
                    }
                    else
                    {
                        _logger.Error("No sync acc data was returned from web-site. Cannot export the data to SAP system");
                    }
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("error while retrieving synchronization params for launchMode=" + launchMode, e);
            }

            return synchParams;
        }
		/// <summary>
		/// Picks the servlet action and the file to upload from launchMode. IMPORT_CHANGE_REQUESTS
		/// chooses between the import file and the log file by synchParams.IsImport. A mode that is
		/// not listed leaves both null, so the query carries an empty action.
		/// </summary>
		public bool UploadSynchronizerData(LaunchMode launchMode, SynchronizationParams synchParams)
        {

            bool ret = false;
            try
            {

                string filePathToUpload = null;
                string action = null;

                if (launchMode == LaunchMode.IMPORT_TRANSPORTS)
                {
                    action = "importTransports";
                    filePathToUpload = PlayerDirectories.getInstance().SynchronizerImportFilePath;

                }
                else if (launchMode == LaunchMode.IMPORT_BLUEPRINTS)
                {
                    action = "importBlueprints";
                    filePathToUpload = PlayerDirectories.getInstance().SynchronizerImportFilePath;

                }
                else if (launchMode == LaunchMode.IMPORT_CHANGE_REQUESTS)
                {
                    if (synchParams.IsImport)
                    {
                        action = "importChrms";
                        filePathToUpload = PlayerDirectories.getInstance().SynchronizerImportFilePath;
                    }
                    else
                    {
                        action = "validateUpdateChrmsUrlResult";
                        filePathToUpload = PlayerDirectories.getInstance().SynchronizerABAPLogFilePath;
                    }
                }
                else if (launchMode == LaunchMode.EXPORT_BLUEPRINTS)
                {
                    action = "validateExportBlueprintsResult";
                    filePathToUpload = PlayerDirectories.getInstance().SynchronizerABAPLogFilePath;
                }
                else if(launchMode == LaunchMode.SYNC_ACC)
                {
                    action = "validateSyncAccResult";
                    filePathToUpload = PlayerDirectories.getInstance().SynchronizerABAPLogFilePath;
                }

                string parameters = "?uid=" + _uid + "&action=" + action;

                    string url = WebSiteConnector.GetInstance().GetSiteUrl() + "hotSynchServlet/" + parameters;
                byte[] response;
                // The SYNC_ACC file is posted through UploadFilePost, and every other mode through
                // UploadZipFilePost.
                if (launchMode == LaunchMode.SYNC_ACC)
                {
                    response = WebSiteConnector.GetInstance().UploadFilePost(filePathToUpload, url);
                }
                else
                {
                    response = WebSiteConnector.GetInstance().UploadZipFilePost(filePathToUpload, url);
                }
                
                if (response != null && response.Length != 0)
                {
                    // The first byte is a status that IsSuccessResponse checks. For a
                    // change-request import, the bytes from offset 1 on are decoded and written to
                    // the export file as JSON.
                    byte resultByte = response[0];
                    if (WebSiteConnector.GetInstance().IsSuccessResponse(resultByte, parameters))
                    {
                        if (launchMode == LaunchMode.IMPORT_CHANGE_REQUESTS && synchParams.IsImport)
                        {
                            string jsonData = IOUtil.decodeBytes(response, 1);
                            File.WriteAllText(PlayerDirectories.getInstance().SynchronizerExportFilePath, jsonData);
                        }
                        ret = true;
                        _logger.Info("upload was completed successfully");
                    }
                    else
                    {
                        _logger.Error("upload failed");
                    }
                }
                else
                {
                    _logger.Warn("recieve empty response from server, for upload synchronization data");
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("error while uploading synchronizer data", e);
            }
            return ret;
        }

        /// <summary>
        /// Returns true as soon as SendHttpRequest returns without throwing; the reply itself is
        /// not examined.
        /// </summary>
        public bool NotifySynchronizeStarted()
        {
            _logger.Info("notify synchronize started....");
            bool ret = false;
            try
            {
                string action = "notifySynchronizeStarted";
                string parameters = "?uid=" + _uid + "&action=" + action;
                string url = WebSiteConnector.GetInstance().GetSiteUrl() + "hotSynchServlet/" + parameters;
                WebSiteConnector.GetInstance().SendHttpRequest("hotSynchServlet/", parameters, false);
                _logger.Info("notify synchronize started was completed successfully");
                ret = true;
            }
            catch (Exception e)
            {
                _logger.ErrorException("error while notifying synchronize started", e);
            }
            return ret;
        }

        /// <summary>
        /// Passes the call through with a fixed remote images folder.
        /// </summary>
        public void DownloadIconsFromSite(string localIconsDir, List<string> iconPaths)
        {
            WebSiteConnector.GetInstance().DownloadIconsFromSite(localIconsDir, "recorder/app/images/", iconPaths);

        }

        /// <summary>
        /// Downloads a version text file and compares its trimmed text to
        /// Application.ProductVersion by exact string equality. Only when they differ is the site
        /// asked whether to upgrade, and the site's boolean is returned. Text equal to the local
        /// version after trimming gives false with no request.
        /// </summary>
        public bool CheckForPlayerOfflineUpgrade()
        {
            bool ret = false;
            try
            {
                WebClient client_get_file = new WebClient();
                string versionFileUrl = WebSiteConnector.GetInstance().GetSiteUrl() + "download/content/testPlayer/playerVersion.txt";
                _logger.Info("download file from " + versionFileUrl + " to: " + PlayerDirectories.getInstance().UpgradeVersionFile);
                // DownloadFile throws when the download fails; the catch below logs it and the
                // method returns false.
                client_get_file.DownloadFile(versionFileUrl, PlayerDirectories.getInstance().UpgradeVersionFile);
                if(File.Exists(PlayerDirectories.getInstance().UpgradeVersionFile))
                {
                    string serverVersion = File.ReadAllText(PlayerDirectories.getInstance().UpgradeVersionFile);
                    serverVersion = string.IsNullOrEmpty(serverVersion) ? "" : serverVersion.Trim();
                    string localVersion = Application.ProductVersion;
                    _logger.Info("current player version in " + CorporateFinals.CORPORATE_NAME + " server is: " + serverVersion + ", localVersion is " + localVersion);
                    if (!string.IsNullOrEmpty(serverVersion) && !serverVersion.Equals(localVersion))
                    {
                        CheckForOfflineUpgradeRequest req = new CheckForOfflineUpgradeRequest();
                        req.uid = _uid;
                        req.localVersion = localVersion;
                        req.serverVersion = serverVersion.Trim();

                        _logger.Info("check if to upgrade player version. localVersion = " + req.localVersion + ", serverVersion = " + req.serverVersion);
                        BooleanResultResponse booleanResultResponse = (BooleanResultResponse)SendServerRequest(req);
                        if (booleanResultResponse != null)
                        {
                            ret = booleanResultResponse.result;
                        }
                    }
                } else
                {
                    _logger.Warn("cannot download playerVersion file");
                }
                _logger.Info("check for upgrade result is: " + ret);
            }
            catch (Exception e)
            {
                _logger.ErrorException("error while checking for player offline upgrade.", e);
            }
            return ret;
        }

        /// <summary>
        /// Returns true when the installer file exists after DownloadFile. A failed download throws
        /// and ends in the catch with false.
        /// </summary>
        public bool DownloadPlayerOfflineUpgrade()
        {
            bool ret = false;
            try
            {
                WebClient client = new WebClient();
                string fileUrl = WebSiteConnector.GetInstance().GetSiteUrl() + "download/content/testPlayer/CyvovelTestPlayerSetup.msi";
                _logger.Info("download file from " + fileUrl + " to: " + PlayerDirectories.getInstance().UpgradeMsiFile);
                client.DownloadFile(fileUrl, PlayerDirectories.getInstance().UpgradeMsiFile);
                if (File.Exists(PlayerDirectories.getInstance().UpgradeMsiFile))
                {
                    ret = true;
                }
                else
                {
                    _logger.Warn("cannot download player MSI file ");

                }
                _logger.Info("downlaod upgrade result is: " + ret);
            }
            catch (Exception e)
            {
                _logger.ErrorException("error while checking for player offline upgrade.", e);
            }
            return ret;
        }

        /// <summary>
        /// Follows RetrieveRecordingData with different request and response types and no T3
        /// statistics marks. A non-null response still updates the init information.
        /// </summary>
        public DownloadOracleRecordingDataResponse RetrieveOracleRecordingData()
        {
            _logger.Info("Oracle Recorder - retrieve recording data from Cyvovel...");
            DownloadOracleRecordingDataRequest req = new DownloadOracleRecordingDataRequest();
            SetRequestUid(req);
            req.myTestInitParams = this._myTestInitParams;
            DownloadOracleRecordingDataResponse resp = (DownloadOracleRecordingDataResponse)SendServerRequest(req);
            if (resp != null)
            {
                SetInitInformation(resp);
            }
            _logger.Info("After retrieving recording data from Cyvovel.");
            return resp;
        }

        public void WaitForAllRunnersAsyncRequests()
        {
            // Takes a snapshot of the dictionary first, so iteration is not disturbed while each
            // wait removes its runner or new runners register.
            Dictionary<GuiRunner, List<IAsyncResult>> currentRunnersToAsyncs = new Dictionary<GuiRunner, List<IAsyncResult>>(_runnerToAsyncResults);

            foreach (var iter in currentRunnersToAsyncs)
            {
                GuiRunner runner = iter.Key;
                WaitForRunnerAsyncRequests(runner);
            }
        }

        public void WaitForRunnerAsyncRequests(GuiRunner guiRunner)
        {
            List<IAsyncResult> asyncResults;
            // Removes the entry before waiting, so later async sends for this runner find no list
            // and log a warning instead of adding to a list that is being drained. The lock still
            // covers senders that fetched the list before it was removed.
            if (guiRunner != null && _runnerToAsyncResults.TryRemove(guiRunner, out asyncResults))
            {
                lock (asyncResults)
                {
                    AsyncUtils.waitAsyncMethodsToComplete(asyncResults, "Player web site facade uid=" + guiRunner.Context.Uid);
                    asyncResults.Clear();
                }
            }
        }

        public void UpdateScreenshotFinished()
        {

            _logger.Info("Send UpdateScreenshotNeededRequest uid =" + _uid);
            // Sends only the stored uid and casts the reply to PlayerEmptyResponse.
            UpdateScreenshotNeededRequest request = new UpdateScreenshotNeededRequest();
            request.uid = _uid;
            PlayerEmptyResponse response = (PlayerEmptyResponse)SendServerRequest(request);
            if (response == PlayerEmptyResponse.VALID)
            {
                _logger.Warn("unable to update screenshotsFinished for uid=" + _uid);
            }
        }

        /// <summary>
        /// Builds a query string with the uid and at most one flag per recording system type, and
        /// stops early once both are found. For example, entries of web, web, ud give
        /// "?uid=X&amp;wasWebRecorded=true&amp;wasUdRecorded=true", and an empty list gives just
        /// "?uid=X".
        /// </summary>
        private string BuildPlayerBIRequestString(UploadMultiRecordingRequest req)
        {
            StringBuilder sb = new StringBuilder("?uid=" + req.uid);
            bool udRecorded = false;
            bool webRecorded = false;
            foreach (RecordingDataEntry recordingDataEntry in req.recordingDataList)
            {
                if (recordingDataEntry.recSysType == RecordingSystemType.UNIVERSAL_DOCUMENTER && !udRecorded)
                {
                    sb.Append("&wasUdRecorded=true");
                    udRecorded = true;
                }
                if (recordingDataEntry.recSysType == RecordingSystemType.WEB_RECORDER && !webRecorded)
                {
                    sb.Append("&wasWebRecorded=true");
                    webRecorded = true;
                }
                if (udRecorded && webRecorded)
                {
                    break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Always sets wasRecovered=true. The bool is formatted by string concatenation, so it
        /// appears as True or False.
        /// </summary>
        public string BuildPlayerBIRequestStringForRecovery(UploadMultiRecordingRequest req, bool wasRecoveredNow)
        {
            return "?uid=" + req.uid + "&wasRecovered=true&wasRecoveredNow=" + wasRecoveredNow;
        }

        public AppBaseResponse CheckIfScenarioExistsRequest(string uid)
        {
            CheckIfScenarioExistsRequest req = new CheckIfScenarioExistsRequest();
            req.uid = uid;
           
            return SendServerRequest(req);
        }

        /// <summary>
        /// Sends the password together with the stored uid and returns the raw response, or null
        /// when the send failed; this method does not inspect the result.
        /// </summary>
        public AppBaseResponse ValidateSignature(string password)
        {
            ValidateSignatureRequest request = new ValidateSignatureRequest()
            {
                password = password,
            };
            request.uid = _uid;
            return SendServerRequest(request);
        }
        #endregion

    }
}
