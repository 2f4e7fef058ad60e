/*
 * Drives a Chromium-family browser through Selenium for web playback, with subclasses supplying
 * the browser type, driver path, options and extension handling through the abstract members.
 * Start runs setup in a fixed order and then finds the browser's native window by matching a
 * command-line marker against this process id, storing the PID and window handle that the focus
 * and zoom code later use. Clicks go to a Selenium click, typed text, or a scripted mouse-event
 * sequence depending on zoom, settings and the caller's flag. Win32 calls bring the browser window
 * to the front and maximize it, and SendKeys resets page zoom when devicePixelRatio is not 1. A
 * named pipe request fetches the id of the tab Selenium controls so the recorder can be told about
 * it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EventListener.Common;
using NLog;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using TelraVan;
using TelraVan.Interfaces.Player;
using WeltaRa.IoC;
using TelraVan.WebRecorder;
using PlatformConnector.Chrome;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.WebPlayer;
using TelraVan.WebRecorder.Context;
using OpenQA.Selenium.Support.UI;

namespace PlayerLogic.WebPlayer.Selenium
{
    public abstract class ChromiumSeleniumIntegrator : SeleniumIntegrator, IWebAutomationIntegrator
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Reset to false at the start of every ClickElement and set to true only when that click
        /// also typed text; read back through didLastInstructionHadSendKeys.
        /// </summary>
        public bool lastInstructionHadSendKeys = false;

        /// <summary>
        /// Runs in the page with the target element as arguments[0]; it dispatches mouseover,
        /// mousedown, mouseup and click in that order, each created as bubbling and cancelable, so
        /// handlers for any of those events fire much as for a real click, and logs each event to
        /// the browser console.
        /// </summary>
        private const string MouseClickJs = @"triggerMouseEvent(arguments[0], ""mouseover"");
            triggerMouseEvent(arguments[0], ""mousedown"");
            triggerMouseEvent(arguments[0], ""mouseup"");
            triggerMouseEvent(arguments[0], ""click"");

            function triggerMouseEvent(node, eventType) {
                var clickEvent = document.createEvent('MouseEvents');
                clickEvent.initEvent(eventType, true, true);
                node.dispatchEvent(clickEvent);
                console.log('***** run click using script, event type:'+eventType+' the affected node: '+ node.outerHTML);
            }";


        protected ChromiumSeleniumIntegrator(IPlayerSettingsProvider playerSettingsProvider)
            : base(playerSettingsProvider)
        {
        }

        public bool IsStarted { get; set; }

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        public const int SW_SHOW = 2;

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Copies at most nMaxCount characters of a window's title, counting the terminating null,
        /// into the builder.
        /// </summary>
        [DllImport("User32", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr windowHandle, StringBuilder stringBuilder, int nMaxCount);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetWindowTextLength(IntPtr hwnd);
        /// <summary>
        /// Used both in log text and as the process name searched for when looking up browser
        /// windows, so it must be set before any lookup; Start sets it first.
        /// </summary>
        protected string browserType { get; set; }

        public void Start()
        {
            SetBrowserType();
            KillOldWindows();
            // A null or empty driver path stops the start here: no driver is created and IsStarted
            // keeps its prior value.
            if (string.IsNullOrEmpty(GetDriverDirectoryPath()))
            {
                Logger.Error("No " + browserType + " selenium driver was found. Can't run the Web Player on " + browserType);
            }
            else
            {
                // The unpacked-extension steps run after the driver exists but before Init, and
                // the window lookup runs last, once the browser process is up.
                InitWebDriver();
                if (IsExtensionUnpacked())
                {
                    StartForUnpackedExtension();
                    LaunchHostForUnpackedExtension();
                }
                Init();
                FindWindowByOptionsAttribute();
                IsStarted = true;
            }

        }

        protected abstract void SetBrowserType();
        protected abstract string GetDriverDirectoryPath();

        protected abstract void InitWebDriver();

        protected abstract bool IsExtensionUnpacked();
        protected abstract bool IsExtensionInstalled();

        protected void AddUserDataDirectoryToOptions()
        {
            // A profile directory is added only when the extension is installed; a failure to
            // create it is logged as a warning and, like an empty path, leaves the options without
            // a user data directory.
            if (!IsExtensionInstalled())
            {
                return;
            }

            string userDataDir = string.Empty;
            try
            {
                userDataDir = GetUserDataDir();
            }
            catch (Exception e)
            {
                Logger.WarnException("Could not create " + browserType + " Cyvovel user data directory. Will use temp profile and will not record (No cyvovel " + browserType + " extension will be installed on that profile).", e);
            }

            if (!string.IsNullOrEmpty(userDataDir))
                AddUserDataDirToOptions(userDataDir);
            else
            {
                Logger.Error("No " + browserType + " user data directory detected");
            }
        }

        protected abstract void AddUserDataDirToOptions(string userDataDir);

        protected abstract string GetUserDataFolder();

        protected abstract void CreateCyvovelUserDataDir(string cyvovelUserDataPath);

        protected const string CyvovelUserDataDirName = "Cyvovel User Data";

        private string GetUserDataDir()
        {
            // The profile sits next to the browser's own user data folder, e.g. a folder of
            // C:\Browser\User Data gives C:\Browser\Cyvovel User Data. GetDirectoryName yields
            // null for a root or null path, and then an empty string is returned and nothing is
            // created.
            var browserProfileFolderPath = Path.GetDirectoryName(GetUserDataFolder());
            if (browserProfileFolderPath != null)
            {
                string cyvovelUserDataPath = Path.Combine(browserProfileFolderPath, CyvovelUserDataDirName);

                CreateCyvovelUserDataDir(cyvovelUserDataPath);
                return cyvovelUserDataPath;
            }

            return string.Empty;
        }

        public bool didLastInstructionHadSendKeys()
        {
            return this.lastInstructionHadSendKeys;
        }

        private string GetTabIdOfSeleniumControlledTab()
        {
            Logger.Info("In GetTabIdOfSeleniumControlledTab");
            PipeClient pipe = new PipeClient(EventListenerConsts.CHROME_REQUEST_PIPE_NAME);
            // Sends the JSON {"type": "getTabControledByWebDriver"} over the request pipe; the raw
            // reply is returned as is and may be null.
            string request = string.Format(@"{{""type"": ""{0}""}}", "getTabControledByWebDriver");
            string response = pipe.RequestDataFromServer(request);
            if (response != null)
            {
                Logger.Info("GetTabIdOfSeleniumControlledTab, result - " + response);
            }
            return response;
        }


        public IntPtr FocusOnWebDriverWindowAndSetZoomTo100()
        {
            // A devicePixelRatio of exactly 1.0 is taken as 100% zoom; any other value triggers a
            // reset below.
            double screenRatio = GetScreenRatio();

            double zoom = screenRatio;
            Logger.Info("initial zoom: " + screenRatio.ToString());

            // The window in front before focusing is remembered so it can be returned at the end.
            IntPtr originalWindowHandle = GetForegroundWindow();
            Process originalProcessObj = GetWindowOwnerProcess(originalWindowHandle);

            // SendKeys goes to whatever window is in the foreground, so the browser window is
            // focused before the zoom key is sent.
            if (!this.WebDriverBrowserHwnd.Equals(System.IntPtr.Zero))
            {
                this.SetFocusToHwnd(this.WebDriverBrowserHwnd);
            }

            // now lets zoom out to 100%
            string zoomString = "^{0}";

            // SendKeys reads ^ as Ctrl, so this sends Ctrl+0, the Chromium shortcut that resets
            // page zoom; the ratio is then read again to log the result.
            if (screenRatio != 1.0d)
            {
                SendKeys.SendWait(zoomString);
                zoom = this.GetScreenRatio();
                Logger.Info(" zoom after trying to set to 100%: " + zoom.ToString());
            }


            // When the window handle was never found, the browser's top-level windows are matched
            // by title against the page title from WebDriver, and a matching window is adopted,
            // focused and reset.
            if (this.WebDriverBrowserHwnd.Equals(System.IntPtr.Zero))
            {
                Logger.Info("Trying by name " + zoom.ToString());

                string title = WebDriver.Title;

                string titleFromProcess = "";

                var browserProcesses = Process.GetProcessesByName(browserType).Where(p => p.MainWindowHandle != IntPtr.Zero).ToArray();

                for (var i = 0; i < browserProcesses.Length; i++)
                {
                    var handle = browserProcesses[i].MainWindowHandle;

                    // Windows are examined only while zoom is still not 1.0, so once a match's
                    // reset succeeds later windows are skipped; if it does not succeed, a later
                    // match replaces the handle.
                    if (handle != IntPtr.Zero && zoom != 1.0d)
                    {
                        // The extra 1 leaves room for the terminating null the API writes.
                        StringBuilder stringBuilder = new StringBuilder(GetWindowTextLength(handle) + 1);
                        GetWindowText(handle, stringBuilder, stringBuilder.Capacity);
                        titleFromProcess = stringBuilder.ToString();

                        Logger.Info("titleFromProcess: " + titleFromProcess);
                        Logger.Info("titleFromWebDriver: " + title);

                        // A window matches when its title contains the page title anywhere, so an
                        // empty page title matches the first window examined.
                        if (titleFromProcess.Contains(title))
                        {
                            this.WebDriverBrowserHwnd = browserProcesses[i].MainWindowHandle;
                            this.SetFocusToHwnd(this.WebDriverBrowserHwnd);


                            if (screenRatio != 1.0d)
                            {
                                SendKeys.SendWait(zoomString);
                                zoom = this.GetScreenRatio();
                                Logger.Info(" zoom after trying to set to 100%: " + zoom.ToString());
                            }
                        }
                    }
                }
            }
            // The check is case-sensitive: an owning process named "webplayer" returns the
            // original handle, while "WebPlayer" or any other name gives IntPtr.Zero.
            if (originalProcessObj.ProcessName.Contains("player"))
            {
                return originalWindowHandle;
            }
            else
            {
                return IntPtr.Zero;
            }

        }


        public void SetFocusToHwnd(IntPtr hwnd)
        {
            SetForegroundWindow(hwnd);
            // SW_MAXIMIZE, not the SW_SHOW constant declared above.
            ShowWindow(hwnd, (int)WebRecorderUtils.ExternalImports.ShowWindowCommands.Maximize);
        }

        /// <summary>
        /// Each visible browser process is queried through WMI for its command line, and the number
        /// after "--scriptpid-" (up to the next space) is compared with this process's id; the
        /// first match sets WebDriverBrowserPID and WebDriverBrowserHwnd and ends the search.
        /// </summary>
        protected void FindWindowByOptionsAttribute()
        {
            try
            {
                Logger.Info("getting list");

                var browserProcesses =
                    Process.GetProcesses().Where(p => p.MainWindowHandle != IntPtr.Zero).Where(p => p.ProcessName.Equals(browserType)).ToArray();

                if (browserProcesses.Length < 10) //we opened more than 10 chrome. this is a clear indicator that this user has chrome open a lot last time.
                {
                    // With ten or more windows nothing is searched, which leaves the PID and
                    // handle unchanged.
                    for (var i = 0; i < browserProcesses.Length; i++)
                    {
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + browserProcesses[i].Id);
                        String commandPromtParameters = "";
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            // A query by ProcessId yields at most one row, so this is that
                            // process's command line, or empty when none is returned.
                            commandPromtParameters = commandPromtParameters + managementObject["CommandLine"];
                        }
                        // Groups[1].Value is empty when the marker is absent, so such processes
                        // are skipped; a captured value that is not a number makes Convert.ToInt32
                        // throw, which the catch below logs and which ends the whole search.
                        var result = new Regex("--scriptpid-(.+?) ").Match(commandPromtParameters).Groups[1].Value;
                        Logger.Info("Before Found");
                        if (!result.Equals(""))
                        {
                            if (Convert.ToInt32(result).Equals(Process.GetCurrentProcess().Id))
                            {
                                Logger.Info("Found something");
                                WebDriverBrowserPID = browserProcesses[i].Id;
                                WebDriverBrowserHwnd = browserProcesses[i].MainWindowHandle;
                                Logger.Info("Found process ID " + browserProcesses[i].Id);
                                Logger.Info("Found " + browserProcesses[i].ProcessName);
                                Logger.Info("Found " + WebDriverBrowserPID);
                                Logger.Info("Found " + WebDriverBrowserHwnd);
                                break;
                            }
                        }
                    }
                }
                Logger.Info("FinishedLoop");
                Logger.Info(WebDriverBrowserPID);
            }
            catch (Exception e)
            {

                Logger.Info("Exception in FindWindowByOptionsAttribute for" + browserType);

            }

        }

        public override void Navigate(string actionUrl)
        {
            base.Navigate(actionUrl);
            IRecorderLogic recorderLogic = IocContainer.Container.Resolve<IRecorderLogic>();
            // Only a tab id that is exactly empty triggers the pipe request; a null id or one
            // already set is left alone, and the reply is stored unless it is null or the text
            // "null".
            if (recorderLogic.GetWebDriverTabId() != null && recorderLogic.GetWebDriverTabId() == "")
            {
                string tabId = GetTabIdOfSeleniumControlledTab();
                if (tabId != null && tabId != "null")
                {
                    recorderLogic.SetWebDriverTabId(tabId);
                }
            }
        }

        public override void Stop()
        {
            // With WebPlayerLeaveBrowserRunning on, the base Stop is never called and the browser
            // is left open.
            if (!PlayerSettingsProvider.GetSettings().WebPlayerLeaveBrowserRunning)
            {
                base.Stop();
            }
        }

        public override void ClickElement(IElementWrapper elementWrapper, bool doubleclick, string sendKeys, bool runByJs)
        {
            lastInstructionHadSendKeys = false;
            // Read before clicking; a ratio other than 1 later forces the scripted click.
            double screenRatio = GetScreenRatio();

            // Wrappers that are not SeleniumElementWrapper are ignored entirely, with no click and
            // no error.
            SeleniumElementWrapper seleniumElementWrapper = elementWrapper as SeleniumElementWrapper;
            if (seleniumElementWrapper != null)
            {
                if (elementWrapper.Element != null)
                {
                    if (elementWrapper.Element != null && elementWrapper.Element is WebElement)
                    {
                        WebElement element = (WebElement)elementWrapper.Element;
                        Logger.Warn("try to click Element: \n" +
                            " tag : " + element.TagName + "\n" +
                            " Location : " + element.Location.X.ToString() + " , " + element.Location.Y.ToString()
                            );
                    }
                }
 
                // The pointer is always moved onto the element first, and a double-click is done
                // here within the same action chain; the branches below then choose how typing or
                // the single click is done.
                Actions builder = new Actions(WebDriver).MoveToElement(seleniumElementWrapper.SeleniumElement); ;
                if (doubleclick)
                    builder.DoubleClick(seleniumElementWrapper.SeleniumElement);
                builder.Build();
                builder.Perform();


                // Typing takes priority: the element receives the text followed by Return, and no
                // click is sent beyond the move and any double-click above.
                if (sendKeys != null && sendKeys != "")
                {
                    lastInstructionHadSendKeys = true;
                        
                    ExecuteSendKeyWithSelenium(seleniumElementWrapper, sendKeys);
                }
                else if (doubleclick)
                {
                    // The double-click performed above already clicked the element.
                }
                else if (runByJs || // If swi is forkLifed run by ja script
                       !screenRatio.Equals(1) || // If zoom is not 100% run by js script
                       PlayerSettingsProvider.GetSettings().IsRunJsScriptOnClick) // if enabled forcly run by mouse simulation
                {
                    // The logged reason names the first condition that held, in the order checked;
                    // e.g. runByJs false with a ratio of 1.25 logs "zoom < 1".
                    string reason;
                    if (runByJs)
                        reason = "rule.runByJs = true";
                    else if (!screenRatio.Equals(1))
                        reason = "zoom < 1";
                    else
                        reason = "IsRunJsScriptOnClick = true";
                    ExecuteClickWithJavaScript(seleniumElementWrapper, reason);
                }
                else
                {
                    // A native click that fails with InvalidOperationException is retried once
                    // after scrolling the element into view; a second failure propagates to the
                    // caller.
                    try
                    {
                        ExecuteClickWithSelenium(seleniumElementWrapper);
                    }
                    catch (InvalidOperationException invalidOperationException)
                    {
                        ExecuteScrollIntoElementWithJavaScript(seleniumElementWrapper);
                        ExecuteClickWithSelenium(seleniumElementWrapper);
                    }
                }
            }
        }

        private void ExecuteClickWithSelenium(SeleniumElementWrapper seleniumElementWrapper)
        {
            seleniumElementWrapper.SeleniumElement.Click();
        }

        private void ExecuteSendKeyWithSelenium(SeleniumElementWrapper seleniumElementWrapper, string sendKeys)
        {
            seleniumElementWrapper.SeleniumElement.SendKeys(sendKeys);
            // Return is sent after the text, so typing also submits or confirms the field.
            seleniumElementWrapper.SeleniumElement.SendKeys(OpenQA.Selenium.Keys.Return);
        }

        private void ExecuteClickWithJavaScript(SeleniumElementWrapper seleniumElementWrapper, string reason)
        {
            Logger.Info("try to click on element by JS, the reason is " + reason);
            // The element becomes arguments[0] inside MouseClickJs.
            JsExecuter.ExecuteScript(MouseClickJs, seleniumElementWrapper.SeleniumElement);
        }

        public override double GetScreenRatio()
        {
            // devicePixelRatio reflects both browser zoom and display scaling, so at 100% zoom it
            // can still differ from 1 on a scaled display.
            object value = JsExecuter.ExecuteScript("return window.devicePixelRatio");
            return Convert.ToDouble(value);
        }
    }
}
