/*
 * Chrome-specific IBrowserHandler: each open variant ends in openBrowser, which starts chrome.exe
 * with the URL followed by --new-window, and start failures are only logged. Closing looks for a
 * page by text in a window title: task and scenario ids are wrapped as "(id)", and closeBrowser
 * closes the first chrome process whose main window title contains that text.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using NLog;
using WeltaRa.Utils.win;
using WeltaRa.VB;

namespace WeltaRa.Browser.Impl {
	public class ChromeBrowserHandler : IBrowserHandler {
		public static Logger logger = LogManager.GetCurrentClassLogger();

		public void openBrowser(string url) {
			try {
                Process p = new Process();
                string[] pStart = getBrowserProcessCommandLine(url);
                p.StartInfo.FileName = pStart[0];
                p.StartInfo.Arguments = pStart[1];
                p.Start();

                logger.Info("browser chrome opened with url" + url);
			} catch (Exception exc) {
                logger.ErrorException("error while opening browser chrome for url " + url, exc);
			}
		}

		public void openDefaultSizeBrowser(string url) {
			openBrowser(url);
		}

		public void closeBrowser(string pageId) {
			Process[] localByName = Process.GetProcessesByName(getBrowserProcessName());
			foreach (Process p in localByName) {
				// Only each process's main window title is checked; CloseMainWindow asks that
				// window to close rather than ending the process, and the loop stops after the
				// first match.
				if ((!p.MainWindowHandle.Equals(0)) && p.MainWindowTitle.Contains(pageId)) {
					p.CloseMainWindow();
					logger.Info("closing chrome for task-page with id: " + pageId);
					return;
				}
			}
		}

		public string getBrowserProcessName() {
			return "chrome";
		}

		public string[] getBrowserProcessCommandLine(string url) {

			return new string[] { "chrome.exe", url + " --new-window" };

		}

		public void closeTaskPage(int taskId) {

			try {
				string taskPageTitle  = getTaskPageTitle(taskId);
				closeBrowser(taskPageTitle);

			} catch (Exception exc) {
				logger.ErrorException("error while closing task page for task " + taskId, exc);
			}
		}
		public string getTaskPageTitle(int taskId) {
			// The parentheses keep ids apart: "(42)" is found in a title containing "(42)" but not
			// in one containing "(420)".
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
