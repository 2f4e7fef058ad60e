using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cyvovel.Model;
using Cyvovel.UniversalDocumenter.Common;
using Cyvovel.UniversalDocumenter.UALogger;
using NLog;
using TelraVan.WebRecorder;
using WebRecorderUtils;
using WeltaRa.Utils.Image;
using WeltaRa.Utils.win;

namespace Cyvovel.UniversalDocumenter
{
    /// <summary>
    /// Records the user's mouse and keyboard actions in any desktop application through the
    /// low level Windows hooks, with a screenshot of the recorded screen before each action. When
    /// it stops, the actions are grouped into steps and handed to the report generator. The hooks
    /// only exist on Windows.
    /// </summary>
    public class UniversalRecorder
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const int WH_KEYBOARD_LL = 13;
        private const int WH_MOUSE_LL = 14;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const uint WM_QUIT = 0x0012;

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public uint vkCode;
            public uint scanCode;
            public uint flags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(POINT point);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll")]
        private static extern bool PostThreadMessage(uint threadId, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        public readonly UniversalRecorderSettings settings;

        private readonly Action<string, string, List<UserActionsGroup>> generateReport;
        private readonly UserActionsLogger userActionsLogger = new UserActionsLogger();
        private volatile bool isPaused;
        private string screenshotsFolder;
        private string recorderDir;
        private Thread hookThread;
        private uint hookThreadId;
        private HookProc mouseHookProc;
        private HookProc keyboardHookProc;
        private BlockingCollection<Action> pendingActions;
        private Thread actionsThread;

        /// <param name="generateReport">Called on Stop with the folder of the marked images, the
        /// recorder folder (for ud.xml) and the recorded steps.</param>
        public UniversalRecorder(Action<string, string, List<UserActionsGroup>> generateReport, UniversalRecorderSettings settings)
        {
            this.generateReport = generateReport;
            this.settings = settings;
        }

        /// <summary>
        /// While paused, the hooks stay installed but no action is recorded.
        /// </summary>
        public void SetIsPaused(bool isPaused)
        {
            this.isPaused = isPaused;
        }

        public void Start(string screenshotsFolder, string recorderDir, string workDir)
        {
            logger.Info("Start. screenshotsFolder=" + screenshotsFolder + " recorderDir=" + recorderDir + " workDir=" + workDir);
            this.screenshotsFolder = screenshotsFolder;
            this.recorderDir = recorderDir;
            Directory.CreateDirectory(screenshotsFolder);
            Directory.CreateDirectory(workDir);
            UserActionsLogger.LoadFolder = workDir;
            userActionsLogger.Clear();

            // Screenshots are saved away from the hook thread, so the hooks return quickly.
            pendingActions = new BlockingCollection<Action>();
            actionsThread = new Thread(() =>
            {
                foreach (Action action in pendingActions.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Failed to log a user action");
                    }
                }
            }) { IsBackground = true, Name = "UniversalRecorderActions" };
            actionsThread.Start();

            Exception hookException = null;
            var hooksInstalled = new ManualResetEvent(false);
            hookThread = new Thread(() =>
            {
                IntPtr mouseHook = IntPtr.Zero, keyboardHook = IntPtr.Zero;
                try
                {
                    hookThreadId = GetCurrentThreadId();
                    mouseHookProc = MouseHookCallback;
                    keyboardHookProc = KeyboardHookCallback;
                    IntPtr module = GetModuleHandle(null);
                    mouseHook = SetWindowsHookEx(WH_MOUSE_LL, mouseHookProc, module, 0);
                    keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, keyboardHookProc, module, 0);
                    if (mouseHook == IntPtr.Zero || keyboardHook == IntPtr.Zero)
                    {
                        throw new InvalidOperationException("Installing the mouse and keyboard hooks failed, error " + Marshal.GetLastWin32Error());
                    }
                }
                catch (Exception e)
                {
                    hookException = e;
                    hooksInstalled.Set();
                    return;
                }
                hooksInstalled.Set();
                // The low level hooks are called through this thread's message loop.
                Application.Run();
                UnhookWindowsHookEx(mouseHook);
                UnhookWindowsHookEx(keyboardHook);
            }) { IsBackground = true, Name = "UniversalRecorderHooks" };
            hookThread.SetApartmentState(ApartmentState.STA);
            hookThread.Start();
            hooksInstalled.WaitOne();
            if (hookException != null)
            {
                pendingActions.CompleteAdding();
                throw hookException;
            }
        }

        /// <summary>
        /// Removes the hooks. When keepRecord is set, the recorded actions outside the black list
        /// windows and the excluded processes are grouped and the report is generated.
        /// </summary>
        public void Stop(bool keepRecord, IList<WindowInfo> windowsBlackList, IList<int> excludedProcessIds)
        {
            logger.Info("Stop. keepRecord=" + keepRecord);
            if (hookThread != null)
            {
                PostThreadMessage(hookThreadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
                hookThread.Join(5000);
                hookThread = null;
            }
            if (pendingActions != null)
            {
                pendingActions.CompleteAdding();
                actionsThread.Join();
            }
            if (keepRecord)
            {
                List<UserActionsGroup> groups = userActionsLogger.GetActionsGroups(windowsBlackList, excludedProcessIds);
                if (groups.Count > 0)
                {
                    generateReport(screenshotsFolder, recorderDir, groups);
                }
            }
        }

        public bool wasSomethingRecorded(IList<WindowInfo> windowsBlackList, IList<int> excludedProcessIds)
        {
            return userActionsLogger.RawActions.Any(a => !userActionsLogger.IsFiltered(a, windowsBlackList, excludedProcessIds));
        }

        public string GetRawActionsAsXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(List<AbstractUserAction>)).Serialize(writer, userActionsLogger.RawActions);
                return writer.ToString();
            }
        }

        private IntPtr MouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0 && !isPaused)
            {
                MouseActionTypeEnum? actionType = null;
                switch ((MouseMessages)(int)wParam)
                {
                    case MouseMessages.WM_LBUTTONDOWN: actionType = MouseActionTypeEnum.LeftButtonDown; break;
                    case MouseMessages.WM_LBUTTONUP: actionType = MouseActionTypeEnum.LeftButtonUp; break;
                    case MouseMessages.WM_RBUTTONUP: actionType = MouseActionTypeEnum.RightClick; break;
                }
                if (actionType != null)
                {
                    var hookStruct = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                    IntPtr hwnd = WindowFromPoint(hookStruct.pt);
                    RecordAction(new MouseUserAction { EMouseUserActionType = actionType.Value }, hwnd,
                        ((MouseMessages)(int)wParam).ToString(), 0, hookStruct.pt.x, hookStruct.pt.y);
                }
            }
            return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        private IntPtr KeyboardHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0 && !isPaused && ((int)wParam == WM_KEYDOWN || (int)wParam == WM_SYSKEYDOWN))
            {
                var hookStruct = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                Keys key = (Keys)hookStruct.vkCode;
                if (!IsModifierKey(key))
                {
                    var keyAction = new SingleKeyUserAction
                    {
                        KeyCode = key,
                        ModifierKeysState = Control.ModifierKeys,
                        Value = GetKeyValue(key, Control.ModifierKeys)
                    };
                    RecordAction(keyAction, GetForegroundWindow(), "WM_KEYDOWN", (int)hookStruct.vkCode, int.MinValue, int.MinValue);
                }
            }
            return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        /// <summary>
        /// Takes the screenshot now (before the application reacts) and logs the action on the
        /// actions thread. Points are made relative to the recorded screen.
        /// </summary>
        private void RecordAction(AbstractUserAction userAction, IntPtr hwnd, string eventName, int vkCode, int x, int y)
        {
            WindowInfo windowInfo = WindowInfo.GetWindowInfo(hwnd);
            if (!ShouldRecordProcess(windowInfo.WindowProcessName))
            {
                return;
            }
            uint processId;
            GetWindowThreadProcessId(hwnd, out processId);
            Screen screen = settings.RecordedScreen ?? Screen.PrimaryScreen;
            var details = new RawEventDetails { EventName = eventName, VkCode = vkCode, X = x, Y = y, WindowHandle = hwnd.ToInt64(), ProcessId = (int)processId };
            if (userAction is MouseUserAction)
            {
                ((MouseUserAction)userAction).RawEventDetails = details;
            }
            else
            {
                ((SingleKeyUserAction)userAction).RawEventDetails = details;
            }
            userAction.X = x == int.MinValue ? x : x - screen.Bounds.X;
            userAction.Y = y == int.MinValue ? y : y - screen.Bounds.Y;
            userAction.TimeStamp = DateTime.Now;
            userAction.WindowInfo = windowInfo;
            userAction.IsEnabled = true;
            Bitmap beforeScreenshot = ImageHelper.CaptureWholeScreen(screen);
            pendingActions.Add(() =>
            {
                userActionsLogger.LogAction(userAction, beforeScreenshot);
                beforeScreenshot.Dispose();
            });
        }

        /// <summary>
        /// Internet Explorer and Chrome windows are left to the web recorder unless the settings
        /// ask for them.
        /// </summary>
        private bool ShouldRecordProcess(string processName)
        {
            if (string.Equals(processName, "iexplore", StringComparison.OrdinalIgnoreCase))
            {
                return settings.ShouldRecordIE;
            }
            if (string.Equals(processName, "chrome", StringComparison.OrdinalIgnoreCase))
            {
                return settings.ShouldRecordChrome;
            }
            return true;
        }

        private static bool IsModifierKey(Keys key)
        {
            return key == Keys.ShiftKey || key == Keys.LShiftKey || key == Keys.RShiftKey ||
                   key == Keys.ControlKey || key == Keys.LControlKey || key == Keys.RControlKey ||
                   key == Keys.Menu || key == Keys.LMenu || key == Keys.RMenu || key == Keys.LWin || key == Keys.RWin;
        }

        /// <summary>
        /// The typed character for letters, digits and space; the key's name for other keys.
        /// </summary>
        private static string GetKeyValue(Keys key, Keys modifiers)
        {
            bool shift = (modifiers & Keys.Shift) == Keys.Shift;
            if (key >= Keys.A && key <= Keys.Z)
            {
                string letter = key.ToString();
                return shift ? letter : letter.ToLowerInvariant();
            }
            if (key >= Keys.D0 && key <= Keys.D9)
            {
                return ((char)('0' + (key - Keys.D0))).ToString();
            }
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
            {
                return ((char)('0' + (key - Keys.NumPad0))).ToString();
            }
            if (key == Keys.Space)
            {
                return " ";
            }
            return key.ToString();
        }
    }
}
