/*
 * Process-wide singleton that turns requests to open or close task, scenario, test, defect, help
 * and other pages into calls on a browser-specific IBrowserHandler. Callers must first pick the
 * handler with initBrowserType, which can detect the default browser from the registry, and set
 * UrlBuilder. initServerUrl and initRequirementTaskId fill state read later by openProjectHomePage
 * and openRequirementPage. Most URLs are built by the ISiteUrlBuilder on the caller's thread,
 * while handler calls run on thread-pool threads through AsyncInvocationDelegate.BeginInvoke, so
 * open and close return at once and handler failures are only logged.
 */
using NLog;
using Microsoft.Win32;
using WeltaRa.Browser.Impl;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using System;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WeltaRa.VB;
using WeltaRa.Utils;
using WeltaRa.Utils.win;

namespace WeltaRa.Browser {
	public class BrowserConnector {
		public static string CyvovelSetupGuideRelativePath;

		private BrowserType browserType;

		/// <summary>
		/// Null until initBrowserType runs; a queued call made before then fails and is only
		/// logged. The field is read when each queued open or close actually runs, so a handler
		/// replaced in between is the one used.
		/// </summary>
		private IBrowserHandler browserHandler;

		private LaunchMode launchMode;

		/// <summary>
		/// Set only by initServerUrl and read only by openProjectHomePage, which appends the
		/// servlet path directly to it.
		/// </summary>
		private string siteUrl;

		/// <summary>
		/// Task id whose page openRequirementPage opens; zero until initRequirementTaskId sets it.
		/// </summary>
		private int requirementTaskId;

		/// <summary>
		/// Must be set through UrlBuilder before any URL is built; otherwise a synchronous build
		/// throws NullReferenceException to the caller and a build inside a queued delegate is only
		/// logged.
		/// </summary>
		private ISiteUrlBuilder urlBuilder;

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Created eagerly through the private constructor, so getInstance always returns this one
		/// object and every field below is shared by all callers.
		/// </summary>
		private static readonly Browser.BrowserConnector instance = new Browser.BrowserConnector();
		public static Browser.BrowserConnector getInstance() {
			return instance;
		}

		private BrowserConnector() {}
		
		public ISiteUrlBuilder UrlBuilder {
			set { this.urlBuilder = value; }
		}

		/// <summary>
		/// Registry detection never throws; when nothing matches it yields UNKNOWN, which is handed
		/// to the factory as it is.
		/// </summary>
		public void initBrowserType() {
			initBrowserType(getDefaultBrowserType());
		}
		public void initBrowserType(WeltaRa.Data.Enums.BrowserType browserType) {
			this.browserType = browserType;
			this.browserHandler = BrowserHandlerFactory.Instance.createBrowserHandler(browserType);
			logger.Info("init browser connector, set browser type to: " + browserType);
		}

		/// <summary>
		/// The per-user choice wins, and the system-wide HTTP command is consulted only when that
		/// gives UNKNOWN, including when reading it threw. Errors at either step are logged and
		/// turned into UNKNOWN.
		/// </summary>
		private BrowserType getDefaultBrowserType() {
			BrowserType t;
			try {
				t = getUserDefaultBrowserType();
			} catch (Exception e) {
				logger.ErrorException("error getting user default browser type from registry.", e);
				t = BrowserType.UNKNOWN;
			}
			if (t == BrowserType.UNKNOWN) {
				try {
					t = getSystemDefaultBrowserType();

				} catch (Exception e) {
					logger.ErrorException("error getting system default browser type from registry.", e);
					t = BrowserType.UNKNOWN;
				}
			}

			return t;
		}

		/// <summary>
		/// Reads the default value of HKEY_CLASSES_ROOT\HTTP\shell\open\command and
		/// substring-matches the lowercased command, checking iexplore, then chrome, then firefox;
		/// a command containing "chrome.exe" gives CHROME, while a command with none of the three,
		/// a missing key or a missing value gives UNKNOWN.
		/// </summary>
		private BrowserType getSystemDefaultBrowserType() {
			BrowserType t;
			using (RegistryKey systemChoiceKey = Registry.ClassesRoot.OpenSubKey("HTTP\\shell\\open\\command")) {
				if (systemChoiceKey != null) {
					object systemChoiceValue = systemChoiceKey.GetValue("");
					if (systemChoiceValue != null) {
						String defaultBrowserCommand = systemChoiceValue.ToString().ToLower();

						logger.Info("defaultBrowserCommand = " + defaultBrowserCommand);

						if (defaultBrowserCommand.Contains("iexplore")) {
							t = BrowserType.IE;
						} else if (defaultBrowserCommand.Contains("chrome")) {
							t = BrowserType.CHROME;
						} else if (defaultBrowserCommand.Contains("firefox")) {
							t = BrowserType.FIREFOX;
						} else {
							t = BrowserType.UNKNOWN;
						}
					} else {
						logger.Info("defaultBrowserCommand is null.");
						t = BrowserType.UNKNOWN;
					}

				} else {
					logger.Info("systemChoiceKey is null.");
					t = BrowserType.UNKNOWN;
				}
			}
			return t;
		}

		/// <summary>
		/// Compares the ProgId under the current user's http UserChoice key exactly after
		/// lowercasing it, so "ChromeHTML" becomes CHROME; any ProgId that differs from the three
		/// cases even by a suffix, or a missing key or value, gives UNKNOWN.
		/// </summary>
		private BrowserType getUserDefaultBrowserType() {
			BrowserType t;
			using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\http\\UserChoice")) {
				if (userChoiceKey != null) {
					object userChoiceKeyProgId = userChoiceKey.GetValue("Progid");
					if (userChoiceKeyProgId != null) {
						string progId = userChoiceKeyProgId.ToString().ToLower();

						logger.Info("progId = " + progId);

						switch (progId) {
							case "ie.http":
								t = BrowserType.IE;
								break;
							case "firefoxurl":
								t = BrowserType.FIREFOX;
								break;
							case "chromehtml":
								t = BrowserType.CHROME;
								break;
							default:
								t = BrowserType.UNKNOWN;
								break;
						}
					} else {
						logger.Info("userChoiceKey is null.");
						t = BrowserType.UNKNOWN;
					}

				} else {
					logger.Info("progId is null.");
					t = BrowserType.UNKNOWN;
				}
			}
			return t;
		}

		public void initLaunchMode(LaunchMode launchMode) {
			this.launchMode = launchMode;
		}

		public void initServerUrl(string serverUrl) {
			if (!string.IsNullOrEmpty(serverUrl)) {
				this.siteUrl = serverUrl;
				this.siteUrl = this.siteUrl.Replace(":443", "");
				logger.Info("init browser connector, set site url to: " + siteUrl);
			}
		}

		public void initRequirementTaskId(int requirementTaskId) {
			this.requirementTaskId = requirementTaskId;
			logger.Info("init browser connector requirementTaskId to:" + requirementTaskId);
		}

		#region open/close task page

		public void openViewTaskPage(int projectId, int taskId) {
			this.openBrowser(urlBuilder.BuildTaskPageUrl(projectId, taskId));
		}

		public void openViewTaskPage(int taskId) {
			this.openBrowser(urlBuilder.BuildTaskPageUrl(taskId));
		}

		/// <summary>
		/// Both this delegate and openBrowser queue work, so the page opens after a second
		/// thread-pool hop; this catch only sees errors from building the URL, such as an unset
		/// UrlBuilder.
		/// </summary>
		public void openTaskPage(int testTaskId) {
			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.openViewTaskPage(testTaskId);
				} catch (Exception exc) {
					logger.ErrorException("error while open task page for testTaskId=" + testTaskId, exc);
				}
			});
			// BeginInvoke with no callback runs the lambda on the thread pool and returns at once;
			// EndInvoke is never called, so exceptions are caught inside the lambda instead of
			// waiting to surface there.
			openBrowserDelegate.BeginInvoke(null, null);
		}


		/// <summary>
		/// The handler decides how to find the page: the title-based handlers look for "(taskId)"
		/// in window titles, while IEBrowserHandler rebuilds the task URL through getTaskPageUrl.
		/// </summary>
		public void closeTaskPage(int taskId) {
			AsyncInvocationDelegate closeBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.browserHandler.closeTaskPage(taskId);
				} catch (Exception exc) {
					logger.ErrorException("error while close task page for taskId=" + taskId, exc);
				}
			});
			closeBrowserDelegate.BeginInvoke(null, null);
		}
		/// <summary>
		/// IEBrowserHandler uses this to find the window to close, so it has to give the same URL
		/// that openViewTaskPage(taskId) opened.
		/// </summary>
		public string getTaskPageUrl(int taskId) {
			return urlBuilder.BuildTaskPageUrl(taskId);
		}
		#endregion open/close task page
		#region TM Attachment
		public string getTmAttachmentDownloadUrl(string guid, int projectId) {
			return urlBuilder.BuildTmAttachmentDownloadUrl(guid, projectId);
		}
		#endregion TM Attachment

		#region open/close scenario page
		public void openViewScenarioPage(int projectId, int scenarioId) {
			this.openBrowser(urlBuilder.BuildScenarioPageUrl(projectId, scenarioId));
		}
		public void openViewScenarioPage(int scenarioId) {
			this.openBrowser(urlBuilder.BuildScenarioPageUrl(scenarioId));
		}
		public void openViewScenarioPageOnDatasetTab(int scenarioId) {
			this.openBrowser(urlBuilder.BuildScenarioPageOnDatasetTabUrl(scenarioId));
		}
		public void openCallingScenarioPage(int appendingScenarioAppId) {
			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.openViewScenarioPage(appendingScenarioAppId);
				} catch (Exception exc) {
					logger.ErrorException("error while open calling scenario page for appendingScenarioAppId =" + appendingScenarioAppId, exc);
				}
			});
			openBrowserDelegate.BeginInvoke(null, null);
		}

		public void closeCallingScenarioPage(int appendingScenarioAppId) {
			AsyncInvocationDelegate closeBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.browserHandler.closeCallingScenarioPage(appendingScenarioAppId);
				} catch (Exception exc) {
					logger.ErrorException("error while cloase calling scenario page for appendingScenarioAppId =" + appendingScenarioAppId, exc);
				}
			});
			closeBrowserDelegate.BeginInvoke(null, null);
		}

		public string getCallingScenarioPageUrl(int testScenarioId) {
			return urlBuilder.BuildScenarioPageUrl(testScenarioId);
		}

		#endregion open/close scenario page

		#region open requirement page
		/// <summary>
		/// Calls the handler directly inside one queued delegate instead of going through
		/// openBrowser, so unlike that path a null URL is not filtered out here.
		/// </summary>
		public void openRequirementPage() {

			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					string url = null;
					url = getRequirementPageUrl();

					browserHandler.openBrowser(url);
				} catch (Exception exc) {
					logger.ErrorException("error while open requirement page", exc);
				}
			});
			openBrowserDelegate.BeginInvoke(null, null);
		}
		private string getRequirementPageUrl() {
			return urlBuilder.BuildTaskPageUrl(requirementTaskId);
		}
		#endregion open requirement page

		#region upload scenario
		/// <summary>
		/// IEBrowserHandler gives this page its own window size; the other handlers open it like
		/// any other URL.
		/// </summary>
		public void openUploadScenarioProgressPage(string uploadScenarioProgressUrl) {
			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.browserHandler.openUploadScenarioProgressPage(uploadScenarioProgressUrl);
				} catch (Exception exc) {
					logger.ErrorException("error while open upload scenario prgress page uploadScenarioProgressUrl=" + uploadScenarioProgressUrl, exc);
				}
			});
			openBrowserDelegate.BeginInvoke(null, null);
		}
		#endregion upload scenario

		#region browser from popupmessageform
		/// <summary>
		/// The URL is built before the try, so an exception from the builder reaches the caller;
		/// the try covers only queueing the open, whose own failures are logged inside openBrowser.
		/// </summary>
		public void openBrowserFromPopupMsgForm(string relativePath) {
			string url = urlBuilder.BuildUrlFromRelativePath(relativePath);
			try {
				this.openBrowser(url);
			} catch (Exception exc) {
				logger.ErrorException("error while opening setup guide document. url is: " + url, exc);
			}
		}
		public void openBrowserFromPopupMsgFormNonRelative(string url) {
			try {
				this.openBrowser(url);
			} catch (Exception exc) {
				logger.ErrorException("error while opening cyvovel success center. url is: " + url, exc);
			}
		}
        #endregion browser from popupmessageform

        #region open browser
		public void openBrowserWithRelativePath(string relativePath) {
			string url = urlBuilder.BuildUrlFromRelativePath(relativePath);
			try {
				this.openBrowser(url);
			} catch (Exception exc) {
				logger.ErrorException("error while opening url. url is: " + url, exc);
			}
		}

		/// <summary>
		/// Shared open path: a null URL is skipped without logging, and any handler error is logged
		/// together with the URL.
		/// </summary>
		public void openBrowser(string url) {
			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					if (url != null) {
						browserHandler.openBrowser(url);
					}
				} catch (Exception exc) {
					logger.ErrorException("error while open browser url=" + url, exc);
				}
			});
			openBrowserDelegate.BeginInvoke(null, null);
		}

		/// <summary>
		/// Only IEBrowserHandler handles a default-size open differently; the other handlers call
		/// their normal open.
		/// </summary>
		public void openDefaultSizeBrowser(string url) {
			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					if (url != null) {
						browserHandler.openDefaultSizeBrowser(url);
					}
				} catch (Exception exc) {
					logger.ErrorException("error while open browser in default size. url=" + url, exc);
				}
			});
			openBrowserDelegate.BeginInvoke(null, null);
		}
		#endregion open browser

		public void closeBrowser(string pageId) {
			AsyncInvocationDelegate closeBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.browserHandler.closeBrowser(pageId);
				} catch (Exception exc) {
					logger.ErrorException("error while close browser pageId=" + pageId, exc);
				}
			});

			closeBrowserDelegate.BeginInvoke(null, null);
		}

		#region open defect
		public void openCreateDefectPage() {
			this.openBrowser(this.urlBuilder.BuildCreateDefectPageUrl());
		}

		/// <summary>
		/// The builder's base URL is followed by the suffix from EncodeDefectDataUrl, with
		/// launchFrom fixed to "cyvovel"; the launchMode argument is used, not the field set by
		/// initLaunchMode.
		/// </summary>
		public void openCreateDefectPage(DefectData defectData, LaunchMode launchMode) {
			var defectUrlBuilder = new StringBuilder(urlBuilder.BuildCreateDefectPageUrl(defectData));
			defectUrlBuilder.Append(EncodeDefectDataUrl(defectData, "cyvovel", launchMode));
			this.openBrowser(defectUrlBuilder.ToString());
		}
        #endregion open defect

        /// <summary>
        /// Builds the query suffix for a new-defect form, e.g.
        /// "&amp;defect=true&amp;defectText=a+b&amp;defectDesc=...&amp;uid=...&amp;screenshotName=&amp;launchFrom=cyvovel&amp;launchMode=...&amp;tempDefectId=...&amp;txn=...".
        /// Text, description and transaction are UTF-8 url-encoded, but the other values are
        /// appended as they are.
        /// </summary>
        public static string EncodeDefectDataUrl(DefectData defect, string launchedFrom, LaunchMode launchMode) {
			// The leading '&' means the suffix is meant to follow a URL that already has a query
			// part.
			StringBuilder url = new StringBuilder("&defect=true");
			var defectText = HttpUtility.UrlEncode(defect.Text, Encoding.UTF8);
			var defectDesc = HttpUtility.UrlEncode(defect.Description, Encoding.UTF8);
			// Left out when CallingTaskId is 0 or negative.
			if (defect.CallingTaskId > 0)
				url.Append("&callingDefectTaskId=").Append(defect.CallingTaskId);
			url.Append("&defectText=").Append(defectText);
			url.Append("&defectDesc=").Append(defectDesc);
			url.Append("&uid=").Append(defect.Uid);
			// tmCycleId is added only when IsFromNTM is true and the id is not null.
			if(defect.IsFromNTM){
				if (defect.tmCycleId != null) { 
					url.Append("&tmCycleId=").Append(defect.tmCycleId);
				}
			}
			// A null screenshot name still writes the key with an empty value, as in
			// "&screenshotName=&launchFrom=...".
			string screenshot = defect.ScreenshotName ?? "";
			url.Append("&screenshotName=").Append(screenshot);
			url.Append("&launchFrom=").Append(launchedFrom);
			url.Append("&launchMode=").Append(launchMode);
			url.Append("&tempDefectId=").Append(defect.TempDefectId);
			// stepOrder is written only together with tmTestId.
			if (defect.TmTestId != null) {
				url.Append("&tmTestId=").Append(defect.TmTestId);
				url.Append("&stepOrder=").Append(defect.StepOrder);
			}
			// HttpUtility.UrlEncode returns null for a null transaction and appending null adds
			// nothing, so the suffix then ends with "&txn=".
			string codedTxn = HttpUtility.UrlEncode(defect.Transaction, Encoding.UTF8);
			url.Append("&txn=").Append(codedTxn);
			return url.ToString();
		}

		public void openProjectHomePage(int projectId, string uid) {
			this.openDefaultSizeBrowser(this.siteUrl + "MyTestCyvovelServlet?action=VIEWPROJECTHOMEBYID&uid=" + uid + "&ProjectId=" + projectId);
		}

		public void openUserGuidePage() {
			this.openDefaultSizeBrowser(urlBuilder.BuildUserGuideUrl());
		}

		public void openTrainingCenterPage() {
			this.openDefaultSizeBrowser(urlBuilder.BuildTrainingCenterPage());
		}

		public void openScreenshotPage(string fileName, string groupId) {
			this.openBrowser(urlBuilder.BuildScreenshotPageUrl(fileName, groupId));
		}

		#region open/close tm page
		public void openViewTmTestPage(int tmTestId) {
			this.openBrowser(urlBuilder.BuildTmTestPageUrl(tmTestId));
		}

		public void openTmTestPage(int tmTestId) {
			AsyncInvocationDelegate openBrowserDelegate = new AsyncInvocationDelegate(() => {
				try {
					this.openViewTmTestPage(tmTestId);
				} catch (Exception exc) {
					logger.ErrorException("error while open tm page for tmTestId=" + tmTestId, exc);
				}
			});
			openBrowserDelegate.BeginInvoke(null, null);
		}
		#endregion open/close tm page

		#region open/close tm page
		public void openViewEvidenceForTestExecutionPage(int testExecutionId) {
			this.openBrowser(urlBuilder.BuildTestExecutionEvidencePageUrl(testExecutionId));
		}

		#endregion open/close tm page

		public BrowserType getBrowserType() {
			return this.browserType;
		}

		#region BrowserOpenedEventArgs
		public class BrowserOpenedEventArgs : global::System.EventArgs {
			public WindowInfo WindowInfo { get; set; }
		}
		#endregion BrowserOpenedEventArgs

		/// <summary>
		/// Parameterless delegate whose BeginInvoke runs the handler calls off the caller's thread.
		/// </summary>
		private delegate void AsyncInvocationDelegate();
	}
}
