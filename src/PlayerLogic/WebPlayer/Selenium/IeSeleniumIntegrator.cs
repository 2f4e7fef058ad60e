/*
 * Runs playback in Internet Explorer through Selenium, using the base class's shared driver logic.
 * Start works only when the web context has a driver directory. It enables the protected-mode
 * registry setting for all sites, creates a driver service with a hidden console from that
 * directory, creates the driver, calls Init and then sets IsStarted. Stop always resets protected
 * mode, but it quits the driver only when the settings do not ask to leave the browser running.
 * GetScreenRatio divides the page's horizontal DPI by 96.
 */
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.IE;
using TelraVan.Interfaces.Player;
using TelraVan.WebRecorder.Context;
using PlayerLogic.Interfaces.WebPlayer;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class IeSeleniumIntegrator : SeleniumIntegrator, IIeWebAutomationIntegrator
    {
        /// <summary>
        /// Shared by Start, which enables the protection mode setting, and Stop, which resets it,
        /// so the two calls should come in pairs.
        /// </summary>
        private readonly ProtectionModeChangerForIeSelenium protectionModeChangerForIeSelenium;

        public IeSeleniumIntegrator(IPlayerSettingsProvider playerSettingsProvider,
            ProtectionModeChangerForIeSelenium protectionModeChangerForIeSelenium)
            : base(playerSettingsProvider)
        {
            this.protectionModeChangerForIeSelenium = protectionModeChangerForIeSelenium;
        }

        /// <summary>
        /// Set to true only after the driver is built and Init returns; if the driver constructor
        /// throws, the flag keeps its old value.
        /// </summary>
        public bool IsStarted { get; set; }

        public void Start()
        {
            // With no driver directory the driver is never created, and IsStarted stays false.
            if (string.IsNullOrEmpty(WebContext.CurrentContext.IEDriverDirectoryPath))
            {
                Logger.Error("No IE selenium driver was found. Can't run the Web Player on IE");
            }
            else
            {
                // Applied before the driver launches the browser; Stop undoes it through
                // ResetIeBrowserProtectionMode.
                protectionModeChangerForIeSelenium.EnableProtectionModeRegistryForAllSites();

                var options = new InternetExplorerOptions
                {
                    IntroduceInstabilityByIgnoringProtectedModeSettings = true,
                    EnableNativeEvents = false,
                    EnablePersistentHover = false,
                    IgnoreZoomLevel = true,

                };
                var ieDriverService = InternetExplorerDriverService.CreateDefaultService(WebContext.CurrentContext.IEDriverDirectoryPath);
                ieDriverService.HideCommandPromptWindow = true;
                WebDriver = new InternetExplorerDriver(ieDriverService, options);
                // Must follow the WebDriver assignment, because Init maximizes that driver and
                // casts it to IJavaScriptExecutor for JsExecuter.
                Init();
                IsStarted = true;
            }
        }

        public override void Stop()
        {
            // Runs even when the browser is left running, so the registry change is undone in both
            // branches.
            protectionModeChangerForIeSelenium.ResetIeBrowserProtectionMode();

            if (!PlayerSettingsProvider.GetSettings().WebPlayerLeaveBrowserRunning)
            {
                base.Stop();
            }
        }

        /// <summary>
        /// A deviceXDPI of 144 gives 144 / 96.0 = 1.5, and 96 gives 1.0; the script result is
        /// unboxed as long, so a non-integer result would throw InvalidCastException.
        /// </summary>
        public override double GetScreenRatio()
        {
            return
                (long)JsExecuter.ExecuteScript("return window.screen.deviceXDPI", new object[] { })
                / 96.0;
        }

        public IntPtr FocusOnWebDriverWindowAndSetZoomTo100()
        {

            return IntPtr.Zero;
        }

        public void SetFocusToHwnd(IntPtr hwnd)
        {

        }

        public bool didLastInstructionHadSendKeys()
        {
            return false;
        }
    }
}
