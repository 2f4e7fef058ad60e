using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Automation;
using NLog;
using PlatformConnector;
using TelraVan.WebRecorder;

namespace WebRecorder.Utils
{
    /// <summary>
    /// Reads the state of the browser window the user works in: the browser under a mouse down,
    /// the URL shown in its address bar and the child window that renders its page. Windows only:
    /// the user32 calls and UI Automation fail where they are reached on other systems.
    /// </summary>
    public class CurrentWindowManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Window classes of the child window that holds the page: Chrome and Edge, then Internet
        /// Explorer.
        /// </summary>
        private static readonly string[] DomWindowClassNames = { "Chrome_RenderWidgetHostHWND", "Internet Explorer_Server" };

        private const uint GA_ROOT = 2;

        private static readonly Lazy<CurrentWindowManager> instance = new Lazy<CurrentWindowManager>(() => new CurrentWindowManager());

        public static CurrentWindowManager Instance
        {
            get { return instance.Value; }
        }

        private CurrentWindowManager()
        {
        }

        /// <summary>
        /// Returns the text of the first edit field of the foreground window, which in Chrome and
        /// Edge is the address bar, or null when there is none. The browser may show the URL
        /// without its scheme.
        /// </summary>
        public string GetUrlFromAddressBar()
        {
            IntPtr foregroundHwnd = GetForegroundWindow();
            if (foregroundHwnd == IntPtr.Zero)
            {
                return null;
            }

            AutomationElement window = AutomationElement.FromHandle(foregroundHwnd);
            AutomationElement addressBar = window.FindFirst(TreeScope.Descendants,
                new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Edit));
            if (addressBar == null)
            {
                return null;
            }

            object valuePattern;
            if (!addressBar.TryGetCurrentPattern(ValuePattern.Pattern, out valuePattern))
            {
                return null;
            }
            string url = ((ValuePattern)valuePattern).Current.Value;
            Logger.Debug("GetUrlFromAddressBar: " + url);
            return url;
        }

        /// <summary>
        /// Returns the child window of the browser window that renders the page, or the browser
        /// window itself when it has no such child.
        /// </summary>
        public IntPtr GetCurrentBrowserDomHwnd(IntPtr browserHwnd)
        {
            IntPtr domHwnd = IntPtr.Zero;
            EnumChildWindows(browserHwnd, (hwnd, lParam) =>
            {
                if (IsWindowVisible(hwnd) && Array.IndexOf(DomWindowClassNames, GetWindowClassName(hwnd)) >= 0)
                {
                    domHwnd = hwnd;
                    // Stops the enumeration at the first page window.
                    return false;
                }
                return true;
            }, IntPtr.Zero);

            return domHwnd != IntPtr.Zero ? domHwnd : browserHwnd;
        }

        /// <summary>
        /// Describes the window a mouse down hit: the browser type (Unknown outside a browser), the
        /// browser's top window and its page window. A mouse down in the browser but outside its
        /// page, such as on the tab strip, counts as a tab change. A click the player simulates is
        /// aimed at the foreground window, which may lie under the player's own window at the point.
        /// </summary>
        public GuiThreadInfo GetCurrentGuiThreadInfoOnMouseDown(Point clickPoint, bool isPlayerSimulatedEvent)
        {
            IntPtr hwndAtPoint = isPlayerSimulatedEvent ? IntPtr.Zero : WindowFromPoint(clickPoint);
            IntPtr browserHwnd = isPlayerSimulatedEvent ? GetForegroundWindow() : GetAncestor(hwndAtPoint, GA_ROOT);
            GuiThreadInfo guiThreadInfo = new GuiThreadInfo
            {
                BrowserType = GetBrowserType(browserHwnd),
                ForegroundBrowserHwnd = browserHwnd,
                DomBrowserHwnd = IntPtr.Zero
            };
            if (guiThreadInfo.BrowserType == WebRecorderBrowserType.Unknown)
            {
                return guiThreadInfo;
            }

            bool isOnPage = !isPlayerSimulatedEvent && Array.IndexOf(DomWindowClassNames, GetWindowClassName(hwndAtPoint)) >= 0;
            IntPtr domHwnd = isOnPage ? hwndAtPoint : GetCurrentBrowserDomHwnd(browserHwnd);
            guiThreadInfo.DomBrowserHwnd = domHwnd != browserHwnd ? domHwnd : IntPtr.Zero;
            guiThreadInfo.IsTabChanged = !isOnPage && !isPlayerSimulatedEvent;
            Logger.Debug("GetCurrentGuiThreadInfoOnMouseDown: browser " + guiThreadInfo.BrowserType + ", window " + browserHwnd +
                ", page window " + guiThreadInfo.DomBrowserHwnd + ", tab change " + guiThreadInfo.IsTabChanged);
            return guiThreadInfo;
        }

        /// <summary>
        /// Chrome and Edge share their window class with other Chromium programs, so the process
        /// tells them apart. Edge pages are handled as Chrome pages: the event handler factory and
        /// the select handling know Chrome, Firefox and IE only.
        /// </summary>
        private static WebRecorderBrowserType GetBrowserType(IntPtr browserHwnd)
        {
            if (browserHwnd == IntPtr.Zero)
            {
                return WebRecorderBrowserType.Unknown;
            }
            switch (GetWindowClassName(browserHwnd))
            {
                case "IEFrame":
                    return WebRecorderBrowserType.IE;
                case "MozillaWindowClass":
                    return WebRecorderBrowserType.FireFox;
                case "Chrome_WidgetWin_1":
                    uint processId;
                    GetWindowThreadProcessId(browserHwnd, out processId);
                    string processName = Process.GetProcessById((int)processId).ProcessName;
                    return processName.Equals("chrome", StringComparison.OrdinalIgnoreCase) || processName.Equals("msedge", StringComparison.OrdinalIgnoreCase)
                        ? WebRecorderBrowserType.Chrome : WebRecorderBrowserType.Unknown;
                default:
                    return WebRecorderBrowserType.Unknown;
            }
        }

        private static string GetWindowClassName(IntPtr hwnd)
        {
            StringBuilder className = new StringBuilder(256);
            GetClassName(hwnd, className, className.Capacity);
            return className.ToString();
        }

        #region Windows imports

        private delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumChildWindows(IntPtr hwndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWindowVisible(IntPtr hwnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetClassName(IntPtr hwnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(Point point);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint lpdwProcessId);

        #endregion
    }
}
