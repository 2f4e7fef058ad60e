using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using NLog;
using WeltaRa.PlayerData;

namespace Cyvovel.Player.Screenshot
{
    /// <summary>
    /// Window captures and the print-screen hot key through the Windows API (user32, gdi32).
    /// Windows only: on other systems the calls fail where they are reached.
    /// </summary>
    public class CaptureViaWDll : CaptureBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static readonly CaptureViaWDll Instance = new CaptureViaWDll();

        /// <summary>
        /// A capture with more black pixels than this percentage is taken again.
        /// </summary>
        public const double BLACK_PIXEL_PRECENT_FOR_TRY_AGAIN = 90;

        /// <summary>
        /// Milliseconds to wait before a capture is taken again.
        /// </summary>
        public const int DELAY_PRINTSCREEN = 500;

        private const uint PW_RENDERFULLCONTENT = 2;
        private const int WM_GETICON = 0x7F;
        private const int ICON_SMALL2 = 2;
        private const int GCL_HICONSM = -34;

        private CaptureConfig captureConfig;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetClassLong")]
        private static extern uint GetClassLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "RegisterHotKey")]
        private static extern bool RegisterHotKeyNative(IntPtr hWnd, int id, uint modifiers, uint key);

        [DllImport("user32.dll", EntryPoint = "UnregisterHotKey")]
        private static extern bool UnregisterHotKeyNative(IntPtr hWnd, int id);

        /// <summary>
        /// The capture settings the site sent with the init information.
        /// </summary>
        public void Configure(CaptureConfig captureConfig)
        {
            this.captureConfig = captureConfig;
        }

        /// <summary>
        /// Captures the application window; the Player's own window (me) is not captured in its
        /// place when it is the foreground one.
        /// </summary>
        public Bitmap CaptureAppWindow(IntPtr hWnd, IntPtr me)
        {
            return CaptureWindow(hWnd == me ? GetForegroundWindow() : hWnd, false);
        }

        /// <summary>
        /// Captures a window; with fromScreen the pixels are copied from the screen, else the
        /// window draws itself (PrintWindow), which also works when it is covered.
        /// </summary>
        public Bitmap CaptureWindow(IntPtr hWnd, bool fromScreen)
        {
            RECT rect;
            GetWindowRect(hWnd, out rect);
            var bitmap = new Bitmap(Math.Max(1, rect.Right - rect.Left), Math.Max(1, rect.Bottom - rect.Top));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                if (fromScreen)
                {
                    graphics.CopyFromScreen(rect.Left, rect.Top, 0, 0, bitmap.Size);
                }
                else
                {
                    IntPtr hdc = graphics.GetHdc();
                    try
                    {
                        PrintWindow(hWnd, hdc, PW_RENDERFULLCONTENT);
                    }
                    finally
                    {
                        graphics.ReleaseHdc(hdc);
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// The visible windows with a title, by "title" (the same title twice keeps the first).
        /// </summary>
        public Dictionary<string, IntPtr> GetActiveWindows()
        {
            var windows = new Dictionary<string, IntPtr>();
            EnumWindows((hWnd, lParam) =>
            {
                if (IsWindowVisible(hWnd))
                {
                    string title = GetWindowTitle(hWnd);
                    if (title.Length > 0 && !windows.ContainsKey(title))
                    {
                        windows.Add(title, hWnd);
                    }
                }
                return true;
            }, IntPtr.Zero);
            return windows;
        }

        /// <summary>
        /// The small icon of the window, or null when it has none.
        /// </summary>
        public Image GetAppIcon(IntPtr hWnd)
        {
            IntPtr icon = SendMessage(hWnd, WM_GETICON, new IntPtr(ICON_SMALL2), IntPtr.Zero);
            if (icon == IntPtr.Zero)
            {
                icon = new IntPtr(GetClassLong(hWnd, GCL_HICONSM));
            }
            return icon == IntPtr.Zero ? null : Icon.FromHandle(icon).ToBitmap();
        }

        /// <summary>
        /// The foreground window and the name of its application (the process description, else
        /// the process name); an empty name when it cannot be read.
        /// </summary>
        public IntPtr GetForegroundWindowData(out string appName)
        {
            IntPtr hWnd = GetForegroundWindow();
            appName = string.Empty;
            try
            {
                uint processId;
                GetWindowThreadProcessId(hWnd, out processId);
                Process process = Process.GetProcessById((int)processId);
                appName = string.IsNullOrEmpty(process.MainModule.FileVersionInfo.FileDescription)
                    ? process.ProcessName
                    : process.MainModule.FileVersionInfo.FileDescription;
            }
            catch (Exception e)
            {
                logger.ErrorException("cannot read the application of the foreground window", e);
            }
            return hWnd;
        }

        public bool RegisterHotKey(IntPtr hWnd, int id, int modifiers, int key)
        {
            return RegisterHotKeyNative(hWnd, id, (uint)modifiers, (uint)key);
        }

        public bool UnRegisterHotKey(IntPtr hWnd, int id)
        {
            return UnregisterHotKeyNative(hWnd, id);
        }

        private static string GetWindowTitle(IntPtr hWnd)
        {
            var text = new StringBuilder(256);
            GetWindowText(hWnd, text, text.Capacity);
            return text.ToString();
        }
    }
}
