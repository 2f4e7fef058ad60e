/*
 * Drives a browser through Selenium WebDriver for web playback and is shared by browser-specific
 * subclasses. A subclass creates WebDriver and then calls Init, which sets the page-load timeout,
 * the 1-second wait used by FindElement and FindElements, and JsExecuter. Any element or script
 * call must therefore come after Init. SwitchToWindow maps recorded DOM window keys to Selenium
 * window handles and refreshes CurrentBrowserHwnd. SwitchToFrame descends through a recorded frame
 * path one entry at a time. When several iframes match an entry, it picks one by checking that the
 * instruction's element can be found inside. Click, key, select and highlight actions act only on
 * SeleniumElementWrapper instances and do nothing for other wrappers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using WeltaRa.Utils;
using TelraVan.Player.PlayableScript;
using TelraVan.Utils;
using TelraVan.WebRecorder.Context;
using PlayerLogic.Interfaces.WebPlayer;
using WebRecorder.Utils;
using OpenQA.Selenium.Support.Extensions;
using EventListener.Common;
using NLog;
using OpenQA.Selenium.Remote;
using TelraVan.Interfaces.Player;
using PlayerLogic.WebPlayer.WebSelectors;



namespace PlayerLogic.WebPlayer.Selenium
{
    public abstract class SeleniumIntegrator
    {
        /// <summary>
        /// Static and protected, so subclasses such as the IE integrator log through the same
        /// logger.
        /// </summary>
        protected static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Border colours that HighlightElement applies for a successful or a failed step.
        /// </summary>
        private const string SuccessColor = "#53D628";

        private const string FailColor = "#FA1C1C";


        private const string FailedToFindWindowErrorMessage = "Failed to find a window because it was already closed.";
        private const string FailedToHighlightBorder = "Failed to highlight element.";

        /// <summary>
        /// Used by GetWindowOwnerProcess to map a native window handle to the id of the process
        /// that owns it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
        
        [DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Null until Init runs; FindElement and FindElements depend on it.
        /// </summary>
        private WebDriverWait waitForElementDriver;
        /// <summary>
        /// The key of the window that SwitchToWindow switched to most recently; a repeated call
        /// with the same key does nothing.
        /// </summary>
        private string lastPlaybackDomBrowserHwnd;

        /// <summary>
        /// Set to false once the first GoToUrl call returns; if that call throws, the next Navigate
        /// is still treated as the first one.
        /// </summary>
        private bool firstNavigation = true;

        /// <summary>
        /// Maps a recorded DOM browser key to the Selenium window handle assigned to it; this class
        /// only adds entries and never removes them.
        /// </summary>
        private readonly Dictionary<string, string> domHwndToSeleniumWindow;

        protected readonly IPlayerSettingsProvider PlayerSettingsProvider;

        protected IWebDriver WebDriver { get; set; }
        protected IJavaScriptExecutor JsExecuter { get; set; }

        public IntPtr CurrentBrowserHwnd { get; private set; }

        /// <summary>
        /// Must be set before SwitchToWindow changes windows, because it is passed to
        /// CurrentWindowManager to compute CurrentBrowserHwnd.
        /// </summary>
        public IntPtr WebDriverBrowserHwnd { get; set; } //HWND of current browser that the web driver opened

        public int WebDriverBrowserPID = -1; //PID of current browser that the web driver opened


        protected SeleniumIntegrator(IPlayerSettingsProvider playerSettingsProvider)
        {
            PlayerSettingsProvider = playerSettingsProvider;
            domHwndToSeleniumWindow = new Dictionary<string, string>();
        }

        /// <summary>
        /// Subclasses call this only after assigning WebDriver; every later step reads the fields
        /// it sets.
        /// </summary>
        protected void Init()
        {
            WebDriver.Manage().Window.Maximize();
            WebDriver.Manage().Timeouts().PageLoad = TimeSpan.FromSeconds(20);
            // FindElement retries for up to one second while Selenium reports not-found, then
            // throws WebDriverTimeoutException. FindElements returns at the first poll, even with
            // an empty list, because the wait accepts any non-null result.
            waitForElementDriver = new WebDriverWait(WebDriver, TimeSpan.FromSeconds(1));
            JsExecuter = (IJavaScriptExecutor) WebDriver;
        }

        /// <summary>
        /// Kills the whole process trees for these two driver names only.
        /// </summary>
        public static void KillOldWindows()
        {
            ProcessUtilities.KillProcessTree("chromedriver");

            ProcessUtilities.KillProcessTree("MicrosoftWebDriver");
        }

        /// <summary>
        /// Kills only the first process whose name matches exactly; any failure while listing or
        /// killing is logged as a warning and swallowed.
        /// </summary>
        public static void StartForUnpackedExtension()
        {
            try
            {
                Logger.Info("getting list");
                var matches = Process.GetProcesses().Where(p => p.ProcessName.Equals("CyvovelWebRecorderForChrome")).ToArray();
                if (matches.Length > 0)
                    matches[0].Kill();
            }
            catch (Exception ex)
            {
                Logger.Warn(@"failed to kill host", ex);
                return;
            }
        }

        public void LaunchHostForUnpackedExtension()
        {
            WebDriver.Url = "http://startwebhost";
            WebDriver.Navigate();
        }

        /// <summary>
        /// Quits the driver and ends its session; subclasses may skip this call.
        /// </summary>
        public virtual void Stop()
        {
            WebDriver.Quit();
        }

        /// <summary>
        /// Any exception, including the timeout of the first-load wait, is logged and swallowed, so
        /// playback continues on whatever page is loaded.
        /// </summary>
        public virtual void Navigate(string actionUrl)
        {
            try
            {
                WebDriver.Navigate().GoToUrl(actionUrl);
                if (firstNavigation)
                {
                    firstNavigation = false;
                    // The URLs must match exactly; a redirect or a normalised form such as an
                    // added trailing slash keeps the condition false until the 10-second timeout.
                    new WebDriverWait(WebDriver, TimeSpan.FromSeconds(10)).Until(driver => driver.Url == actionUrl);
                }
                else
                {
                    // The implicit wait applies to every later FindElement call on this driver,
                    // including those polled by waitForElementDriver.
                    WebDriver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(5);
                }
            }
            catch (Exception exception)
            {
                Logger.WarnException("Could not navigate to url in selenium web driver, continuing without navigating", exception);
            }
           
        }

        /// <summary>
        /// Returns null when no running process has the id the API returned, such as after the
        /// window's process has exited.
        /// </summary>
        public Process GetWindowOwnerProcess(IntPtr windowHandle)
        {
            uint processId;
            GetWindowThreadProcessId(windowHandle, out processId);
            return Process.GetProcesses().FirstOrDefault(x=> x.Id == processId);
        }

        /// <summary>
        /// There are three cases for a non-empty key. A new key takes the newest Selenium window,
        /// maximizes it and focuses it, then records the mapping. A known key that differs from the
        /// last one switches to its mapped handle. The same key as last time leaves everything
        /// unchanged.
        /// </summary>
        public void SwitchToWindow(string playbackDomBrowserHwnd)
        {
            if (!string.IsNullOrEmpty(playbackDomBrowserHwnd))
            {
                try
                {
                    Logger.Info("playbackDomBrowserHwnd" + playbackDomBrowserHwnd);
                }
                catch (NullReferenceException ex)
                {
                    Logger.Error(ex);
                }

                if (!this.domHwndToSeleniumWindow.ContainsKey(playbackDomBrowserHwnd))
                {
                    Logger.Info("domHwndToSeleniumWindow does not contain playbackDomBrowserHwnd");
                    // The last entry of WindowHandles is treated as the window for this new key,
                    // on the assumption that the new key belongs to the most recently opened
                    // window.
                    var windowHandle = this.WebDriver.WindowHandles.LastOrDefault();
                    this.WebDriver.SwitchTo().Window(windowHandle);
                    this.WebDriver.Manage().Window.Maximize();
                    this.JsExecuter.ExecuteScript("window.focus();", new object[0]);
                    // The mapping is added only after the switch succeeds, so if Window throws,
                    // the key stays unknown and the next call tries again.
                    this.domHwndToSeleniumWindow.Add(playbackDomBrowserHwnd, windowHandle);
                    this.lastPlaybackDomBrowserHwnd = playbackDomBrowserHwnd;
                    // Depends on WebDriverBrowserHwnd having been set by the caller beforehand.
                    CurrentBrowserHwnd = CurrentWindowManager.Instance.GetCurrentBrowserDomHwnd(WebDriverBrowserHwnd);
                    try
                    {
                        Logger.Info("SwitchToWindow, set CurrentBrowserHwnd to:" + CurrentBrowserHwnd.ToString());
                    }
                    catch (NullReferenceException ex)
                    {
                        Logger.Error(ex);
                    }
                }
                else if (this.lastPlaybackDomBrowserHwnd != playbackDomBrowserHwnd)
                {
                    try
                    {
                        Logger.Info("domHwndToSeleniumWindow contains playbackDomBrowserHwnd and lastPlaybackDomBrowserHwnd = "+ lastPlaybackDomBrowserHwnd);
                    }
                    catch (NullReferenceException ex)
                    {
                        Logger.Error(ex);
                    }

                    WebDriver.SwitchTo().Window(domHwndToSeleniumWindow[playbackDomBrowserHwnd]);
                    this.lastPlaybackDomBrowserHwnd = playbackDomBrowserHwnd;
                    CurrentBrowserHwnd = CurrentWindowManager.Instance.GetCurrentBrowserDomHwnd(WebDriverBrowserHwnd);
                    try
                    {
                        Logger.Info("SwitchToWindow, set CurrentBrowserHwnd to:" + CurrentBrowserHwnd.ToString());
                    }
                    catch (NullReferenceException ex)
                    {
                        Logger.Error(ex);
                    }
                }
                else
                {
                    Logger.Info("domHwndToSeleniumWindow contains playbackDomBrowserHwnd and lastPlaybackDomBrowserHwnd = playbackDomBrowserHwnd not changing CurrentBrowserHwnd");
                }

            }
            else
            {
                Logger.Info("playbackDomBrowserHwnd is null so  not changing CurrentBrowserHwnd" );
                
            }

        }

        /// <summary>
        /// Returns to the top-level document; a closed window is logged, not thrown.
        /// </summary>
        public void SwitchToDefaultContent()
        {
            try
            {
                WebDriver.SwitchTo().DefaultContent();
            }
            catch (NoSuchWindowException e)
            {
                Logger.ErrorException(FailedToFindWindowErrorMessage, e);
            }
        }

        /// <summary>
        /// Splits on ';' and, for each key, takes the first part that contains that key anywhere
        /// and keeps everything after its first colon. For "id:main;name:top;index:2" the result is
        /// id "main", name "top" and index "2", with title and class empty. "name:a:b" gives the
        /// name "a:b".
        /// </summary>
        private FrameProperties GetFrameProperties(string frameList)
        {
            var frameProperties = new FrameProperties();
            if (!string.IsNullOrEmpty(frameList))
            {
                var frameParts = frameList.Split(';');
                var id = frameParts.Where(x => x.Contains("id:")).FirstOrDefault();
                frameProperties.id = !string.IsNullOrEmpty(id)
                    ? id.Substring(id.IndexOf(":") + 1, id.Length - id.IndexOf(":") - 1)
                    : string.Empty;
                var name = frameParts.Where(x => x.Contains("name:")).FirstOrDefault();
                frameProperties.name = !string.IsNullOrEmpty(name)
                    ? name.Substring(name.IndexOf(":") + 1, name.Length - name.IndexOf(":") - 1)
                    : string.Empty;
                var title = frameParts.Where(x => x.Contains("title:")).FirstOrDefault();
                frameProperties.title = !string.IsNullOrEmpty(title)
                    ? title.Substring(title.IndexOf(":") + 1, title.Length - title.IndexOf(":") - 1)
                    : string.Empty;
                var fclass = frameParts.Where(x => x.Contains("class:")).FirstOrDefault();
                frameProperties.className = !string.IsNullOrEmpty(fclass)
                    ? fclass.Substring(fclass.IndexOf(":") + 1, fclass.Length - fclass.IndexOf(":") - 1)
                    : string.Empty;
                var index = frameParts.Where(x => x.Contains("index:")).FirstOrDefault();
                frameProperties.index = !string.IsNullOrEmpty(index)
                    ? index.Substring(index.IndexOf(":") + 1, index.Length - index.IndexOf(":") - 1)
                    : string.Empty;
            }
            return frameProperties;
        }

        /// <summary>
        /// Chooses which iframe to enter. It switches at once when exactly one candidate has a
        /// non-(0,0) location, or when exactly one candidate exists at all. With several
        /// candidates, it enters each in turn until the instruction's element is found inside.
        /// </summary>
        private bool CheckForCorrectFrame(ReadOnlyCollection<IWebElement> matchingIframeElements, PlayableScriptWebInstruction webInstruction, IWebAutomationIntegrator webAutomationIntegrator, IElementFinder elementFinder)
        {
            if (matchingIframeElements == null || matchingIframeElements.Count <= 0)
                return false;
            // Point.IsEmpty means X and Y are both 0, so with two candidates where one sits at
            // (0,0), the other is entered without checking its content.
            var validMatchingIframeElements = matchingIframeElements.Where(x => !x.Location.IsEmpty);
            if (validMatchingIframeElements !=null && validMatchingIframeElements.Count() == 1)
            {
                WebDriver.SwitchTo().Frame(validMatchingIframeElements.FirstOrDefault());
                return true;
            }
            else if (matchingIframeElements != null && matchingIframeElements.Count() == 1)
            {
                WebDriver.SwitchTo().Frame(matchingIframeElements.FirstOrDefault());
                return true;
            }
            else if (matchingIframeElements != null && matchingIframeElements.Count() > 1)
            {
                // Each failed attempt is undone by CheckElementInsideIframe returning to the
                // parent frame, so after false the driver is back where it started.
                foreach (var frame in matchingIframeElements)
                {
                    WebDriver.SwitchTo().Frame(frame);

                    if (CheckElementInsideIframe(webInstruction, webAutomationIntegrator, elementFinder))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Succeeds, leaving the driver inside the frame, only when the finder returns an element
        /// with a non-(0,0) location; a found element at (0,0) counts as missing.
        /// </summary>
        private bool CheckElementInsideIframe(PlayableScriptWebInstruction webInstruction, IWebAutomationIntegrator webAutomationIntegrator, IElementFinder elementFinder)
        {
            //Get the current element that we want to interact with.
            var actualElementInsideFrame = elementFinder.Find(webInstruction, webAutomationIntegrator);
            if (actualElementInsideFrame != null)
            {
                actualElementInsideFrame.GetLocation();

                if (!actualElementInsideFrame.GetLocation().IsEmpty)
                    return true;
            }

            // Undoes the caller's switch into this frame, so the next candidate is searched from
            // the same parent.
            WebDriver.SwitchTo().ParentFrame();

            return false;
        }

        /// <summary>
        /// Each successful entry leaves the driver inside the frame it chose, so the next entry is
        /// looked up within it and the list is walked from outer to inner. An entry that matches
        /// nothing leaves the context unchanged, and the loop moves on.
        /// </summary>
        public void SwitchToFrame(string[] framesList, PlayableScriptWebInstruction webInstruction, IWebAutomationIntegrator webAutomationIntegrator, IElementFinder elementFinder)
        {
            if (framesList != null && framesList.Any())
            {
                try
                {
                    foreach (var iframe in framesList)
                    {
                        // A structured entry needs both a ';' and a known key. "id:main" without a
                        // ';' is handled below as a plain frame name.
                        if (!string.IsNullOrEmpty(iframe) && iframe.Contains(";")
                            && (new string[] { "id:", "name:", "title:", "class:", "index:" }).Any(x => iframe.Contains(x)))
                        {
                            var frameProperties = GetFrameProperties(iframe);

                            // Tries id, then name, title and class; the first success skips to the
                            // next entry.
                            if (!string.IsNullOrEmpty(frameProperties.id))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.Id(frameProperties.id)), webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            if (!string.IsNullOrEmpty(frameProperties.name))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.Name(frameProperties.name)), webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            if (!string.IsNullOrEmpty(frameProperties.title))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.CssSelector(string.Format("iframe[title=\"{0}\"]", frameProperties.title)))
                                        , webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            if (!string.IsNullOrEmpty(frameProperties.className))
                            {
                                if (CheckForCorrectFrame(
                                        WebDriver.FindElements(By.CssSelector((string.Format("iframe[class=\"{0}\"]", frameProperties.className))))
                                        , webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            // A numeric index switches by position without checking the content,
                            // and the lookups below then run inside the frame just entered; text
                            // that is not a number is ignored.
                            if (!string.IsNullOrEmpty(frameProperties.index))
                            {
                                int index = 0;
                                if (int.TryParse(frameProperties.index, out index))
                                {
                                    WebDriver.SwitchTo().Frame(index);
                                }
                            }

                            //for iFRAMES
                            if (!string.IsNullOrEmpty(frameProperties.id))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.XPath(string.Format("//iframe[@id={0}]", XPathLiteral.Of(frameProperties.id)))), webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            if (!string.IsNullOrEmpty(frameProperties.name))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.XPath(string.Format("//iframe[@name='{0}']", frameProperties.name))), webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            if (!string.IsNullOrEmpty(frameProperties.title))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.XPath(string.Format("//iframe[@title='{0}']", frameProperties.title))), webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                            if (!string.IsNullOrEmpty(frameProperties.className))
                            {
                                if (CheckForCorrectFrame(WebDriver.FindElements(By.XPath(string.Format("//iframe[@class='{0}']", frameProperties.className)))
                                        , webInstruction,
                                        webAutomationIntegrator, elementFinder))
                                    continue;
                            }
                        }
                        else
                        {
                            // A plain entry is first tried as an exact frame name.
                            if (CheckForCorrectFrame(WebDriver.FindElements(By.Name(iframe)), webInstruction,
                                webAutomationIntegrator, elementFinder)) continue;
                            var namePrefix = "";
                            // When a '-' appears after the first character, frames whose name
                            // starts with the text up to and including it are tried. "frame-123"
                            // gives the prefix "frame-". The result is not checked, so the loop
                            // continues either way.
                            var index = iframe.IndexOf("-", System.StringComparison.Ordinal);
                            if (index > 0)
                            {
                                namePrefix = iframe.Substring(0, index + 1);
                                var nameList = WebDriver.FindElements(By.XPath("//*[starts-with(@name, '" + namePrefix + "')]"));
                                CheckForCorrectFrame(nameList, webInstruction, webAutomationIntegrator, elementFinder);
                            }
                        }
                    }
                }
                catch (NoSuchFrameException e)
                {
                    // Only NoSuchFrameException is wrapped, with the entries joined by spaces;
                    // other exceptions reach the caller unchanged.
                    var framesListString = string.Join(" ", framesList);
                    throw new Exception(string.Format("No frame found, frames: {0}", framesListString), e);
                }
            }
        }

        
        /// <summary>
        /// Moves the pointer to the element and performs a single click through Actions; wrappers
        /// of other types are ignored.
        /// </summary>
        public virtual void ClickElement(IElementWrapper elementWrapper, bool doubleclick, string sendKeys,bool runByJs )
        {
            var actions = new Actions(WebDriver);
            var seleniumWrapper = elementWrapper as SeleniumElementWrapper;
            if (seleniumWrapper != null)
                actions.MoveToElement(seleniumWrapper.SeleniumElement).Click().Build().Perform();
        }

        /// <summary>
        /// Sends Return without clearing the field first, so the existing value is kept.
        /// </summary>
        public void PressEnter(IElementWrapper elementWrapper)
        {
            PressKey(elementWrapper, Keys.Return, false);
        }

        /// <summary>
        /// By default the field is cleared before typing. If the element is not visible or the
        /// driver raises InvalidOperationException, the element is scrolled into view by script and
        /// the keys are sent once more; a second failure propagates. Any other exception is
        /// rethrown.
        /// </summary>
        public void PressKey(IElementWrapper elementWrapper, string  textValue, bool shouldClearValue= true)
        {
            var seleniumElementWrapper = elementWrapper as SeleniumElementWrapper;
            if (seleniumElementWrapper != null)
            {
                try
                {
                    SendKeys(seleniumElementWrapper, textValue, shouldClearValue);
                }
                catch (Exception exception)
                {
                    if (exception is ElementNotVisibleException || exception is InvalidOperationException)
                    {
                        ExecuteScrollIntoElementWithJavaScript(seleniumElementWrapper);
                        SendKeys(seleniumElementWrapper, textValue, shouldClearValue);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        private void SendKeys(SeleniumElementWrapper seleniumElementWrapper, string textValue,bool shouldClearValue)
        {

            var element = seleniumElementWrapper.SeleniumElement;
            if (shouldClearValue)
            {
                // Clearing first makes the typed text replace the current value instead of being
                // appended to it.
                element.Clear();
            }
            new Actions(WebDriver).MoveToElement(element);
            element.SendKeys(textValue);

        }

        protected void ExecuteScrollIntoElementWithJavaScript(SeleniumElementWrapper seleniumElementWrapper)
        {
            Logger.Info("scroll into element by JS");
            // Passing true aligns the element's top edge with the top of the visible area.
            JsExecuter.ExecuteScript("arguments[0].scrollIntoView(true);", new object[] {seleniumElementWrapper.SeleniumElement});
        }

        /// <summary>
        /// Adds a 1.5px solid border in the success or failure colour. The script's status string
        /// is only printed, and any exception is printed and then rethrown to the caller.
        /// </summary>
        public void HighlightElement(IElementWrapper elementWrapper, bool success)
        {
            var wrapper = elementWrapper as SeleniumElementWrapper;
            if (wrapper != null)
            {
                var color = success ? SuccessColor : FailColor;
                try
                {
                    var script = @"
                        if (arguments[0] && arguments[0].style) {
                            arguments[0].style.border = '1.5px solid ' + arguments[1];
                            return 'Success';
                        } else {
                            return 'Element or style is undefined';
                        }";

                    var result = JsExecuter.ExecuteScript(script, wrapper.Element, color);
                    Console.WriteLine("JavaScript HighlightElement execution result: " + result);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("JavaScript HighlightElement execution failed: " + ex.Message);
                    throw;
                }
            }
        }

        public ReadOnlyCollection<IWebElement> FindElements(By by)
        {
            return waitForElementDriver.Until(driver => driver.FindElements(by));
        }

        public IWebElement FindElement(By by)
        {
            return waitForElementDriver.Until(driver => driver.FindElement(by));
        }

        /// <summary>
        /// The base ratio is 1; the IE subclass overrides it with a value derived from the page's
        /// DPI.
        /// </summary>
        public virtual double GetScreenRatio()
        {
            return 1;
        }

        /// <summary>
        /// Matches visible text ignoring case, then selects by that option's exact text. Asking for
        /// "blue" with options "Red" and "Blue" selects "Blue". With no text match, selectedValue
        /// is passed as text, and if that throws NoSuchElementException it is tried as the value
        /// attribute.
        /// </summary>
        public void SelectElement(IElementWrapper elementWrapper, string selectedValue)
        {
            var wrapper = elementWrapper as SeleniumElementWrapper;
            if (wrapper != null)
            {
                try {
                    var selectElement = new SelectElement(wrapper.SeleniumElement);
                    var matchedOption = selectElement.Options.FirstOrDefault(op => op.Text.ToLower() == selectedValue.ToLower());
                    selectElement.SelectByText(matchedOption?.Text ?? selectedValue);
                }
                catch (NoSuchElementException)
                {
                    var selectElement = new SelectElement(wrapper.SeleniumElement);
                    selectElement.SelectByValue(selectedValue);
                }
            }
        }

        /// <summary>
        /// The script builds an object that maps each attribute name to its value; any exception is
        /// logged and the method returns an empty string.
        /// </summary>
        public string getAttributesOfElement(IWebElement webElement)
        {
            try
            {
                return
                    (string)
                        JsExecuter.ExecuteScript(
                            "var items = {}; for (index = 0; index < arguments[0].attributes.length; ++index) { items[arguments[0].attributes[index].name] = arguments[0].attributes[index].value }; return items;",
                            webElement);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return "";
            }
        }
    }
}
