/*
 * Firefox-specific IBrowserHandler: openBrowser starts firefox.exe with -new-window placed before
 * the URL, and the default-size and upload-progress opens simply call it. Task and scenario pages
 * are closed by looking for "(id)" in the main window title of each firefox process and asking the
 * first match to close, with open and close-page errors logged rather than thrown.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using NLog;

namespace WeltaRa.Browser.Impl {
	public class FirefoxBrowserHandler : IBrowserHandler {
		public static Logger logger = LogManager.GetCurrentClassLogger();
		public void openBrowser(string url) {
			
			try {
				Process p = new Process();
				string[] pStart = getBrowserProcessCommandLine(url);
				p.StartInfo.FileName = pStart[0];
				p.StartInfo.Arguments = pStart[1];
				p.Start();
				logger.Info("browser firefox with opened with url" + url);
			} catch (Exception exc) {
				logger.ErrorException("error while opening browser firefox for url " + url, exc);
			}
			
		}

		public void openDefaultSizeBrowser(string url) {
			openBrowser(url);
		}

		public void closeBrowser(string pageId) {
			Process[] localByName = Process.GetProcessesByName(getBrowserProcessName());
			foreach (Process p in localByName) {
				// CloseMainWindow requests a normal window close; only the first matching process
				// is handled.
				if ((!p.MainWindowHandle.Equals(0)) && p.MainWindowTitle.Contains(pageId)) {
					p.CloseMainWindow();
					logger.Info("closing firefox for task-page with id: " + pageId);
					return;
				}
			}
		}

		public string getBrowserProcessName() {
			return "firefox";
		}

		public string[] getBrowserProcessCommandLine(string url) {
			return new string[] { "firefox.exe", "-new-window " + url }; 
		}

		public void closeTaskPage(int taskId) {

			try {
				string taskPageTitle  = getTaskPageTitle(taskId);
				closeBrowser(taskPageTitle);

			} catch (Exception exc) {
				logger.ErrorException("error while closing task page for task " + taskId, exc);
			}
		}
		/// <summary>
		/// Task 7 gives "(7)", which does not match a title containing "(70)".
		/// </summary>
		public string getTaskPageTitle(int taskId) {
			return "("+taskId+")";
		}


		public void closeCallingScenarioPage(int appendingScenarioAppId) {
			string scenarioPageTitle = null;
			try {
				scenarioPageTitle = getScenarioPageTitle(appendingScenarioAppId);
				closeBrowser(scenarioPageTitle);

			} catch (Exception exc) {
				logger.ErrorException("error while closing scenario page. url=" + scenarioPageTitle, exc);
			}
		}

		public string getScenarioPageTitle(int scenarioId) {
			return "("+scenarioId+")";
		}

		public void openUploadScenarioProgressPage(string url) {
			openBrowser(url);
		}
	}
}
