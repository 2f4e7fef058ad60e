using System;
using TelraVan.WebRecorder;

namespace PlatformConnector
{
    /// <summary>
    /// What is under the mouse when an event happens: the browser type (Unknown outside a
    /// browser), the window holding the page's DOM, the browser's top window and whether the
    /// click changed the browser tab.
    /// </summary>
    public class GuiThreadInfo
    {
        public WebRecorderBrowserType BrowserType { get; set; }
        public IntPtr DomBrowserHwnd { get; set; }
        public IntPtr ForegroundBrowserHwnd { get; set; }
        public bool IsTabChanged { get; set; }
    }
}
