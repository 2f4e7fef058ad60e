/*
 * Opens URLs in a browser at a chosen or default size, and closes pages by page id, task id or
 * appending scenario id.
 */
using System;

namespace WeltaRa.Browser
{
    public interface IBrowserHandler
    {
        void openBrowser(String url);
        void openDefaultSizeBrowser(String url);
        void closeBrowser(String pageId);
        void closeTaskPage(int taskId);
        void closeCallingScenarioPage(Int32 appendingScenarioAppId);
        void openUploadScenarioProgressPage(String url);
    }
}
