using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace WeltaRa.Utils.win
{
    public class WinUtils
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Stands for the Internet Explorer windows, which the web documenter records.
        /// </summary>
        public static readonly WindowInfo IeWindowInfo = new WindowInfo { WindowProcessName = "iexplore", WindowProcessDescription = "Internet Explorer" };

        /// <summary>
        /// Brings the main window of the first running process with this name to the front.
        /// </summary>
        public static Task FocusOnMainWindowOfApplication(string processName)
        {
            return Task.Run(() =>
            {
                foreach (Process process in Process.GetProcessesByName(processName))
                {
                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        SetForegroundWindow(process.MainWindowHandle);
                        return;
                    }
                }
            });
        }
    }
}
