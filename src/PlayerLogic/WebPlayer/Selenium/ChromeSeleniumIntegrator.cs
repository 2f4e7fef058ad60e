/*
 * Starts Chrome under Selenium for the web player, filling in the Chrome-specific hooks of the
 * Chromium base integrator. Driver folder, extension state and extension path come from the
 * current web context, and user-data folders come from the Chrome recorder extension utilities.
 * InitWebDriver first fills the shared options object, including the user-data directory, and only
 * then starts ChromeDriver through a default driver service.
 */
using System.Diagnostics;
using OpenQA.Selenium.Chrome;
using TelraVan.Interfaces.Player;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using PlayerLogic.Interfaces.WebPlayer;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class ChromeSeleniumIntegrator : ChromiumSeleniumIntegrator, IChromeWebAutomationIntegrator
    {
        /// <summary>
        /// One options instance per integrator, written by both CreateChromeOptions and
        /// AddUserDataDirToOptions, so every argument must be added before InitWebDriver passes it
        /// to ChromeDriver.
        /// </summary>
        ChromeOptions options = new ChromeOptions();

        public ChromeSeleniumIntegrator(IPlayerSettingsProvider playerSettingsProvider)
            : base(playerSettingsProvider)
        {
        }

        protected override void SetBrowserType()
        {
            browserType = "chrome";
        }

        protected override string GetDriverDirectoryPath()
        {
            return WebContext.CurrentContext.ChromeDriverDirectoryPath;
        }

        protected override bool IsExtensionUnpacked()
        {
            return WebContext.CurrentContext.IsChromeExtensionUnpacked;
        }

        protected override void InitWebDriver()
        {
            CreateChromeOptions();
            ChromeDriverService service = ChromeDriverService.CreateDefaultService(WebContext.CurrentContext.ChromeDriverDirectoryPath);
            // Hides the driver's console window when the service starts.
            service.HideCommandPromptWindow = true;
            // The driver is built from the options as they stand at this point; arguments added
            // afterwards do not reach this browser session.
            WebDriver = new ChromeDriver(service, options);
        }

        protected override bool IsExtensionInstalled()
        {
            return WebContext.CurrentContext.IsChromeExtensionInstalled;
        }

        protected override void AddUserDataDirToOptions(string userDataDir)
        {
            // Writes into the same shared options, so it only takes effect if it runs before the
            // ChromeDriver is created.
            options.AddArguments("user-data-dir=" + userDataDir);
        }

        protected override string GetUserDataFolder()
        {
            return ChromeWebRecorderExtensionUtils.GetChromeUserDataFolder();
        }

        protected override void CreateCyvovelUserDataDir(string cyvovelUserDataPath)
        {
            ChromeWebRecorderExtensionUtils.CreateCyvovelUserDataDir(cyvovelUserDataPath);
        }

        void CreateChromeOptions()
        {
            options.AddArgument("disable-infobars");
            options.AddArgument("high-dpi-support=1");
            options.AddArgument("force-device-scale-factor=1");
            options.AddArgument("start-maximized");

            if (WebContext.CurrentContext.IsChromeExtensionUnpacked)
            {
                // An unpacked extension is loaded from its folder at startup; otherwise no
                // extension argument is added.
                options.AddArgument("load-extension=" + WebContext.CurrentContext.ChromeExtensionPath);
            }

            // Passes this process's id to the browser as an argument, for example "scriptpid-4312"
            // for process 4312.
            options.AddArgument("scriptpid-" + Process.GetCurrentProcess().Id);

            // Taken from the player settings on every call, so a changed setting applies to the
            // next driver started.
            options.LeaveBrowserRunning = PlayerSettingsProvider.GetSettings().WebPlayerLeaveBrowserRunning;
            AddUserDataDirectoryToOptions();
        }
    }
}
