/*
 * Internet Explorer IBrowserHandler that opens and closes windows through IEExplorerUtils instead
 * of starting a process itself. The normal open sizes the window to the primary screen's working
 * area, the upload-progress page uses a fixed 1090 by 800 window, and the default-size open leaves
 * sizing to IEExplorerUtils. Unlike the title-based handlers, closing identifies a page by its
 * full URL, rebuilt through the BrowserConnector singleton, so that connector's UrlBuilder must
 * already be set.
 */
using System;
using Microsoft.Win32;
using NLog;
using WeltaRa.VB;

namespace WeltaRa.Browser.Impl
{
    public class IEBrowserHandler : IBrowserHandler
    {

        public static Logger logger = LogManager.GetCurrentClassLogger();

        private const int IE_EXPLORER_WIDTH = 1031;
        private const int IE_EXPLORER_UPLOAD_SCENARIO_WIDTH = 1090;
        private const int IE_EXPLORER_HEIGHT = 800;

        public void openBrowser(string url)
        {
            try
            {
                // WorkingArea leaves out the taskbar, so a 1920x1080 screen with a 40-pixel
                // taskbar at the bottom gives a 1920 by 1040 window.
                IEExplorerUtils.OpenExplorer(url, global::System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, global::System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                logger.Info("browser internet explorer opened with url " + url);
            }
            catch (Exception exc)
            {
                logger.ErrorException("error while opening internet explorer for url " + url, exc);
            }
        }

        public string[] getBrowserProcessCommandLine(string url)
        {
            return new string[] { "iexplore.exe", url + " --new-window" };
        }


        public void openDefaultSizeBrowser(string url)
        {
            try
            {
                IEExplorerUtils.OpenDefaultSizeExplorer(url);
                logger.Info("browser internet explorer opened in default size with url " + url);
            }
            catch (Exception exc)
            {
                logger.ErrorException("error while opening internet explorer in default size for url " + url, exc);
            }
        }

        public void openUploadScenarioProgressPage(string url)
        {
            try
            {
                IEExplorerUtils.OpenExplorer(url, IE_EXPLORER_UPLOAD_SCENARIO_WIDTH, IE_EXPLORER_HEIGHT);
                logger.Info("browser internet explorer opened with url " + url);
            }
            catch (Exception exc)
            {
                logger.ErrorException("cannot open upload scenario page. url is: " + url, exc);
            }
        }

        public void closeTaskPage(int taskId)
        {
            try
            {
                // Built with the same BuildTaskPageUrl(taskId) call that openViewTaskPage(taskId)
                // uses, so it matches a page opened that way.
                string taskPageUrl = BrowserConnector.getInstance().getTaskPageUrl(taskId);
                closeBrowser(taskPageUrl);

            }
            catch (Exception exc)
            {
                logger.ErrorException("error while closing task page for task " + taskId, exc);
            }
        }

        public void closeCallingScenarioPage(int appendingScenarioAppId)
        {
            string scenarioPageUrl = null;
            try
            {
                scenarioPageUrl = BrowserConnector.getInstance().getCallingScenarioPageUrl(appendingScenarioAppId);
                closeBrowser(scenarioPageUrl);

            }
            catch (Exception exc)
            {
                logger.ErrorException("error while closing scenario page. url=" + scenarioPageUrl, exc);
            }
        }

        public void closeBrowser(string pageId)
        {
            // pageId here is a URL; the count of windows IEExplorerUtils reports as closed is only
            // logged, so no match is not treated as an error.
            int count = IEExplorerUtils.CloseExplorer(pageId);
            logger.Info("closing ie-explorer for task-page with url: " + pageId + ", number of closed explorers is " + count);

        }
    }
}
