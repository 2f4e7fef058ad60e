/*
 * Supplies the Edge-specific parts of the Chromium base: the process name, the driver folder, the
 * extension flags from WebContext, and the switches the browser is launched with. The base Start
 * calls SetBrowserType and then InitWebDriver. InitWebDriver builds the switch list through
 * CreateEdgeOptions, which calls back into the base profile logic. That logic then returns here
 * through GetUserDataFolder, CreateCyvovelUserDataDir and AddUserDataDirToOptions.
 */
using OpenQA.Selenium.Edge;
using TelraVan.Interfaces.Player;
using TelraVan.WebRecorder.Context;
using System.Collections.Generic;
using System.Diagnostics;
using TelraVan.WebRecorder;
using TelraVan;
using PlayerLogic.Interfaces.WebPlayer;
using NLog;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class EdgeSeleniumIntegrator : ChromiumSeleniumIntegrator, IEdgeWebAutomationIntegrator
    {
        public EdgeSeleniumIntegrator(IPlayerSettingsProvider playerSettingsProvider)
            : base(playerSettingsProvider)
        {
        }

        /// <summary>
        /// Filled by CreateEdgeOptions. AddUserDataDirToOptions writes into it, so it has to be
        /// called only after that.
        /// </summary>
        List<string> args;

        protected override void SetBrowserType()
        {
            // The base class matches running processes by this name, so it is the executable name
            // without the .exe extension.
            this.browserType = "msedge";
        }

        protected override string GetDriverDirectoryPath()
        {
            return WebContext.CurrentContext.EdgeDriverDirectoryPath;
        }

        protected override bool IsExtensionUnpacked()
        {
            return WebContext.CurrentContext.IsEdgeExtensionUnpacked;
        }

        protected override void InitWebDriver()
        {
            EdgeOptions options = CreateEdgeOptions();

            var service = EdgeDriverService.CreateDefaultService(WebContext.CurrentContext.EdgeDriverDirectoryPath);
            // Stops the driver executable from opening its own console window next to the browser.
            service.HideCommandPromptWindow = true;
            WebDriver = new EdgeDriver(service, options);
        }

        protected override bool IsExtensionInstalled()
        {
            // Either the Edge extension or the Chrome extension installed on Edge is enough to get
            // a dedicated profile folder.
            return WebContext.CurrentContext.IsEdgeExtensionInstalled || WebContext.CurrentContext.IsChromeExtensionInstalledOnEdge;
        }

        protected override void AddUserDataDirToOptions(string userDataDir)
        {
           // Written without leading dashes, like every other switch in args.
           args.Add("user-data-dir=" + userDataDir);
        }

        protected override string GetUserDataFolder()
        {
            return EdgeWebRecorderExtensionUtils.GetEdgeUserDataFolder();
        }

        protected override void CreateCyvovelUserDataDir(string cyvovelUserDataPath)
        {
            EdgeWebRecorderExtensionUtils.CreateCyvovelUserDataDir(cyvovelUserDataPath);
        }
        
        private EdgeOptions CreateEdgeOptions()
        {
            var options = new EdgeOptions();

            args = new List<string>();

            args.Add("start-maximized");
            args.Add("disable-infobars");
            // The marker FindWindowByOptionsAttribute searches for to find this browser's window.
            args.Add("scriptpid-" + Process.GetCurrentProcess().Id);

            // Only an unpacked extension is loaded from a path; an installed one comes with the
            // profile.
            if (WebContext.CurrentContext.IsEdgeExtensionUnpacked)
                args.Add("load-extension=" + WebContext.CurrentContext.EdgeExtensionPath);

            // Must come after args is created, since it may add user-data-dir to it.
            AddUserDataDirectoryToOptions();

            Dictionary<string, object> chromeOptions = new Dictionary<string, object>();
            chromeOptions.Add("args", args);
            // Edge reads Chromium switches from the ms:edgeOptions capability, given without
            // leading dashes.
            options.AddArguments(args);

            return options;
        }
    }
}
