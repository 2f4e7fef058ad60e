using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using NLog;

namespace WeltaRa.Utils.win
{
    /// <summary>
    /// Names of a desktop window and of the process that owns it, read from Windows (user32).
    /// </summary>
    public class WindowInfo
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const uint GA_ROOT = 2;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hWnd, uint flags);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        /// <summary>
        /// The text of the window itself.
        /// </summary>
        public string WindowName { get; set; }

        /// <summary>
        /// The caption of the top-level window the window belongs to.
        /// </summary>
        public string WindowTitle { get; set; }

        public string WindowProcessName { get; set; }

        /// <summary>
        /// The file description of the process's program, e.g. "Internet Explorer".
        /// </summary>
        public string WindowProcessDescription { get; set; }

        public static WindowInfo GetWindowInfo(IntPtr hwnd)
        {
            var windowInfo = new WindowInfo();
            windowInfo.WindowName = GetText(hwnd);
            windowInfo.WindowTitle = GetText(GetAncestor(hwnd, GA_ROOT));
            uint processId;
            GetWindowThreadProcessId(hwnd, out processId);
            try
            {
                Process process = Process.GetProcessById((int)processId);
                windowInfo.WindowProcessName = process.ProcessName;
                windowInfo.WindowProcessDescription = process.MainModule.FileVersionInfo.FileDescription;
            }
            catch (Exception ex)
            {
                Logger.Warn("could not read the process of window " + hwnd + ": " + ex.Message);
            }
            return windowInfo;
        }

        private static string GetText(IntPtr hwnd)
        {
            var text = new StringBuilder(512);
            GetWindowText(hwnd, text, text.Capacity);
            return text.ToString();
        }
    }
}
