/*
 * Edge-specific IBrowserHandler that first tries to start msedge.exe and, if that throws, falls
 * back to activating the app identified by OldEdgeName through ApplicationActivationManager with
 * the URL as its argument. The default-size and upload-progress opens go through openBrowser as
 * well. Closing uses the same title matching as the other title-based handlers, wrapping ids as
 * "(id)" and scanning the processes named by OldEdgeProcessName.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using NLog;
using WeltaRa.Utils.win;
using WeltaRa.VB;

namespace WeltaRa.Browser.Impl
{
    public class EdgeBrowserHandler : IBrowserHandler
    {

        public static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// App user model ID passed to ActivateApplication in the fallback path, not a process
        /// name.
        /// </summary>
        private readonly string OldEdgeName = "Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge";
        /// <summary>
        /// Name that closeBrowser hands to Process.GetProcessesByName, which takes a process name
        /// without the .exe extension.
        /// </summary>
        private readonly string OldEdgeProcessName = "MicrosoftEdge";

        public void openBrowser(string url)
        {
            try
            {
                Process p = new Process();
                string[] pStart = getBrowserProcessCommandLine(url);
                p.StartInfo.FileName = pStart[0];
                p.StartInfo.Arguments = pStart[1];
                p.Start();

                logger.Info("browser edge opened with url" + url);

            }
            catch (Exception exc)
            {
                logger.ErrorException("error while opening browser new edge for url " + url, exc);

                // Reached only when starting msedge.exe threw, for example when the executable
                // cannot be started; a failure here is logged as well, so errors from either
                // attempt stay inside openBrowser.
                try
                {

                    ApplicationActivationManager activationManager = new ApplicationActivationManager();
                    uint pid;
                    activationManager.ActivateApplication(
                            OldEdgeName,
                            url,
                            ActivateOptions.None,
                            out pid);

                    logger.Info("browser old edge opened with url " + url);

                }
                catch (Exception exc2)
                {
                    logger.ErrorException("error while opening old edge for url " + url, exc2);
                }
            }
        }

        public string[] getBrowserProcessCommandLine(string url)
        {
            // The URL comes first and --new-window after it, in one argument string, as in the
            // Chrome handler.
            return new string[] { "msedge.exe", url + " --new-window" };
        }

        public void openDefaultSizeBrowser(string url)
        {
            openBrowser(url);
        }

        public void closeBrowser(string pageId)
        {
            Process[] localByName = Process.GetProcessesByName(OldEdgeProcessName);
            foreach (Process p in localByName)
            {
                // Only the first process whose main window title contains pageId is asked to
                // close.
                if ((!p.MainWindowHandle.Equals(0)) && p.MainWindowTitle.Contains(pageId))
                {
                    p.CloseMainWindow();
                    logger.Info("closing chrome for task-page with id: " + pageId);
                    return;
                }
            }
        }

        public void closeTaskPage(int taskId)
        {
            try
            {
                string taskPageTitle = GetTaskPageTitle(taskId);
                closeBrowser(taskPageTitle);

            }
            catch (Exception exc)
            {
                logger.ErrorException("error while closing task page for task " + taskId, exc);
            }
        }
        public string GetTaskPageTitle(int taskId)
        {
            // Task 42 gives "(42)", the text closeBrowser looks for inside window titles.
            return "(" + taskId + ")";
        }


        public void closeCallingScenarioPage(int appendingScenarioAppId)
        {
            string scenarioPageTitle = null;
            try
            {
                scenarioPageTitle = getScenarioPageTitle(appendingScenarioAppId);
                closeBrowser(scenarioPageTitle);

            }
            catch (Exception exc)
            {
                logger.ErrorException("error while closing scenario page. url=" + scenarioPageTitle, exc);
            }
        }

        public string getScenarioPageTitle(int scenarioId)
        {
            return "(" + scenarioId + ")";
        }

        public void openUploadScenarioProgressPage(string url)
        {
            openBrowser(url);
        }
    }
}
