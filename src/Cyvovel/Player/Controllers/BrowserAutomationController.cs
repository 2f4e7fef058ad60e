/*
 * Exposes HTTP endpoints that let the player UI prepare and inspect the web browser used for
 * playback. A browser name arrives as a query string; a named browser is checked against installed
 * browsers, then stored through the settings provider, which reports the resolved name back.
 * Selenium driver deployment follows only when the resolved playback engine is not Playwright.
 * Most read endpoints ask the integrators repository whether a browser session is running before
 * fetching an integrator, and return an empty or false result otherwise. Two endpoints build the
 * same per-browser profile folder under the user profile: one launches the browser into it and the
 * other only tests for it.
 */
using Microsoft.AspNetCore.Mvc;
using WeltaRa.Log;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebAutomation.Helpers;
using PlayerLogic.WebPlayer.Selenium;
using PlayerLogic.WebPlayer.Selenium.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OpenQA.Selenium;
using WeltaRa.Interfaces;
using OpenQA.Selenium.Chrome;

namespace Cyvovel.Player.Controllers
{
    public class BrowserAutomationController : CyvovelControllerBase
    {
        private readonly IPlayRunner _playRunner;
        /// <summary>
        /// Source of the per-browser integrators that the inspection endpoints read. It is asked
        /// for a Chrome or Edge integrator, for one by browser name, or only for the started flag.
        /// </summary>
        private readonly IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
        private readonly IChromeForTestingDownloader _chromeForTestingDownloader;
        private readonly ISeleniumWebDriversDeployer _seleniumWebDriversDeployer;
        private readonly IPlaybackEngineResolver _playbackEngineResolver;
        private readonly IPlayerSettingsProvider _playerSettingsProvider;

        public BrowserAutomationController(IPlayRunner playRunner, IWebAutomationIntegratorsRepository webAutomationIntegratorsRepository, IChromeForTestingDownloader chromeForTestingDownloader, ISeleniumWebDriversDeployer seleniumWebDriversDeployer, IPlaybackEngineResolver playbackEngineResolver, IPlayerSettingsProvider playerSettingsProvider)
        {
            _playRunner = playRunner;
            _webAutomationIntegratorsRepository = webAutomationIntegratorsRepository;
            _chromeForTestingDownloader = chromeForTestingDownloader;
            _seleniumWebDriversDeployer = seleniumWebDriversDeployer;
            _playbackEngineResolver = playbackEngineResolver;
            _playerSettingsProvider = playerSettingsProvider;
        }

        /// <summary>
        /// Returns the browser name as the settings hold it after the update, not the raw query
        /// value. The UI gets 409 "BrowserNotSupported" for a missing named browser and a generic
        /// 400 for any thrown exception.
        /// </summary>
        [HttpGet("initSeleniumDriver")]
        public async Task<ActionResult<string>> InitSeleniumDriver([FromQuery] string browser = null)
        {
            try
            {
                Logger.Info(LogCyvovelContext.Player, $"InitSeleniumDriver called with browser: {browser ?? "null"}");

                // If the user picked a non-OS-default browser that is not installed,
                // surface it to the UI as a 409 so it can block and prompt.
                if (!string.IsNullOrEmpty(browser)
                    && !browser.Equals("OS default", StringComparison.OrdinalIgnoreCase))
                {
                    // A null browser, an empty one and any casing of "OS default" all skip this
                    // check. Every other value is passed to the installed check, including names
                    // the driver switch below does not know.
                    if (!_playerSettingsProvider.IsBrowserInstalled(browser))
                    {
                        Logger.Warn(LogCyvovelContext.Player, $"Requested browser '{browser}' is not installed on this machine");
                        return StatusCode(409, "BrowserNotSupported");
                    }
                }

                // Persist the (already-validated) browser to settings before resolving it.
                _playerSettingsProvider.UpdateWebPlayerBrowser(browser);
                
                // If frontend says "OS default", resolve to actual OS default browser so we know which driver to init
                string resolvedBrowser = _playerSettingsProvider.GetSettings().WebPlayerBrowser;

                // When Playwright is the active playback engine, skip the Selenium driver deployment.
                if (_playbackEngineResolver.Resolve() == PlaybackEngineKind.Playwright)
                {
                    // The settings update has already happened here, so Playwright runs still
                    // store the chosen browser and report it back; only the driver deployment is
                    // skipped.
                    Logger.Info(LogCyvovelContext.Player, "[PlaybackEngine] Playwright is the engine; skipping Selenium driver deployment.");
                    return Ok(resolvedBrowser);
                }
                
                // Use deployer to download and deploy driver for the specified/resolved browser
                if (string.IsNullOrEmpty(browser) || browser.Equals("OS default", StringComparison.OrdinalIgnoreCase))
                {
                    // OS default - init both Chrome and Edge drivers
                    Logger.Info(LogCyvovelContext.Player, "Initializing both Chrome and Edge drivers");
                    // The two deployments run one after the other, with no live cancellation
                    // token. If the Chrome one throws, Edge is not attempted and the catch returns
                    // 400.
                    await _seleniumWebDriversDeployer.InitSeleniumChromeDriver(CancellationToken.None);
                    await _seleniumWebDriversDeployer.InitSeleniumEdgeDriver(CancellationToken.None);
                }
                else if (browser.Equals("Chrome", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Info(LogCyvovelContext.Player, "Initializing Chrome driver only");
                    await _seleniumWebDriversDeployer.InitSeleniumChromeDriver(CancellationToken.None);
                }
                else if (browser.Equals("Edge", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Info(LogCyvovelContext.Player, "Initializing Edge driver only");
                    await _seleniumWebDriversDeployer.InitSeleniumEdgeDriver(CancellationToken.None);
                }
                else
                {
                    // Unknown browser - default to both (backward compatibility)
                    Logger.Warn(LogCyvovelContext.Player, $"Unknown browser type: {browser}, initializing both drivers");
                    // Reaching this branch means the installed check above returned true for a
                    // name other than Chrome or Edge.
                    await _seleniumWebDriversDeployer.InitSeleniumChromeDriver(CancellationToken.None);
                    await _seleniumWebDriversDeployer.InitSeleniumEdgeDriver(CancellationToken.None);
                }
                
                // The value returned is the WebPlayerBrowser setting as it was read before
                // deployment. For example, browser=chrome returns whatever that setting held after
                // the update.
                return Ok(resolvedBrowser);
            }
            catch (Exception ex)
            {
                // Any failure is logged as fatal and turned into the same 400 body, with no
                // exception detail, including failures from the settings provider or the engine
                // resolver.
                Logger.Fatal(ex, LogCyvovelContext.PlayerExtended, $"Failed to InitSeleniumDriver");
                return BadRequest($"Failed to Init Selenium Driver");
            }
        }

        [HttpGet("isChromeWindowOpened")]
        public ActionResult<bool> IsChromeWindowOpened()
        {
            // The repository's started flag is returned as is; no integrator is fetched here.
            var chromeIntegrator = _webAutomationIntegratorsRepository.IsWebBrowserStarted();

            return Ok(chromeIntegrator);
        }

        [HttpGet("getBrowserInfo")]
        public async Task<ActionResult<BrowserInfo>> GetBrowserInfoAsync()
        {
            // The info object is taken before the started check, so a stopped browser still gets
            // it back. When a browser is running, only its Url is replaced with the integrator's
            // current page address.
            var browserInfo = _webAutomationIntegratorsRepository.GetBrowserInfo();

            // If browser not opened, return the regular object
            if (!_webAutomationIntegratorsRepository.IsWebBrowserStarted())
            {
                return Ok(browserInfo);
            }

            var integrator = await _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegrator(true);
            browserInfo.Url = integrator.GetCurrentUrl();

            return Ok(browserInfo);
        }

        [HttpGet("getCurrentDOM")]
        public async Task<ActionResult<Dictionary<string, string>>> GetCurrentDOM()
        {
            // An empty dictionary is the answer when no browser is running, so the early return
            // never hands back null.
            Dictionary<string, string> Doms = new Dictionary<string, string>();

            bool isBrowserStarted = _webAutomationIntegratorsRepository.IsWebBrowserStarted();
            if (!isBrowserStarted)
            {
                return Doms;
            }

            var integrator = await _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegrator(true);
            Doms = integrator.GetAllDOMs(true);

            return Doms;
        }

        [HttpGet("getWebCurrentScreenshot")]
        public async Task<ActionResult<string>> GetWebCurrentScreenshot()
        {
            // An empty string means no screenshot both when the browser is closed and when any
            // exception is thrown, so the two cases look the same in the response body and differ
            // only in the log.
            try
            {
                Logger.Info(LogCyvovelContext.PlayerExtended, "Start to take screenshot in getWebCurrentScreenshot");
                var isBrowserStarted = _webAutomationIntegratorsRepository.IsWebBrowserStarted();
                if (!isBrowserStarted)
                {
                    Logger.Info(LogCyvovelContext.PlayerExtended, "Chrome Window is closed");
                    return string.Empty;
                }

                Logger.Info(LogCyvovelContext.PlayerExtended, "Chrome Window is Opened");
                var integrator = await _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegrator(true);
                var screenshot = await integrator.GetScreenshot();
                return screenshot;
            }
            catch
            {
                // The bare catch discards the exception, so the log records only that the capture
                // failed, and at Info level.
                Logger.Info(LogCyvovelContext.PlayerExtended, "Failed to take screenshot in getWebCurrentScreenshot");
                return string.Empty;
            }
        }

        [HttpPost("getCookie")]
        public async Task<ActionResult<Cookie>> GetCookie([FromBody] CookieDetails cookieDetails)
        {
            // The integrator is requested without a started check, unlike the GET inspection
            // endpoints. The existence check comes first, so a missing cookie becomes a 404 naming
            // it; only a found cookie is read and returned with 200.
            var integrator = await _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegrator(true);
            bool cookieExists = integrator.VerifyCookieExists(cookieDetails.CookieName, cookieDetails.CookieDomain);
            if (!cookieExists)
            {
                return NotFound($"Cookie '{cookieDetails.CookieName}' not found");
            }
            var cookie = integrator.GetCookie(cookieDetails.CookieName, cookieDetails.CookieDomain);
            return Ok(cookie);
            
        }

        [HttpGet("isChromeForTestingAvailable")]
        public ActionResult<bool> IsChromeForTestingAvailable()
        {
            // Reports availability only; the download itself happens in DownloadChromeForTesting.
            var isAvailable = _chromeForTestingDownloader.IsChromeForTestingAvailable();
            return Ok(isAvailable);
        }

        [HttpGet("hasChromeExtensionBlocklistCondition")]
        public ActionResult<bool> HasChromeExtensionBlocklistCondition()
        {
            // Uses the Chrome integrator; reports false if it is not present.
            var integrator = _webAutomationIntegratorsRepository.GetIntegratorByBrowserType("Chrome");
            // The lookup is always for Chrome by name. There is no browser parameter here, unlike
            // HasBlockAllExtensionPolicy.
            if (integrator is null)
            {
                return Ok(false);
            }

            return Ok(integrator.UserHasExtensionInstallBlocklist());
        }

        [HttpGet("hasBlockAllExtensionPolicy")]
        public ActionResult<bool> HasBlockAllExtensionPolicy([FromQuery] string browser = null)
        {
            // With a browser name, only that integrator is consulted. With no name, the
            // Chrome-or-Edge lookup is used. Whenever either lookup returns null, the endpoint
            // answers false instead of failing.
            var integrator = !string.IsNullOrEmpty(browser)
                ? _webAutomationIntegratorsRepository.GetIntegratorByBrowserType(browser)
                : _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegratorWithoutStarting();

            if (integrator is null)
            {
                return Ok(false);
            }

            return Ok(integrator.HasBlockAllExtensionPolicy());
        }

        [HttpGet("resolveDefaultBrowser")]
        public ActionResult<string> ResolveDefaultBrowser()
        {
            // Writes "OS default" to settings, which overwrites any browser chosen earlier, then
            // reads back the name stored for it. InitSeleniumDriver uses the same read-back to
            // learn its resolved browser.
            _playerSettingsProvider.UpdateWebPlayerBrowser("OS default");
            string resolved = _playerSettingsProvider.GetSettings().WebPlayerBrowser;
            return Ok(resolved);
        }

        // Per-browser checks. A null/empty browser falls back to the Chrome or Edge
        // integrator without starting a browser.
        [HttpGet("isExtensionInstalledInCyvovelDir")]
        public ActionResult<bool> IsExtensionInstalledInCyvovelDir([FromQuery] string browser = null)
        {
            var integrator = !string.IsNullOrEmpty(browser)
                ? _webAutomationIntegratorsRepository.GetIntegratorByBrowserType(browser)
                : _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegratorWithoutStarting();

            if (integrator is null)
            {
                return Ok(false);
            }

            // Reached only with a non-null integrator, so the result is that integrator's own
            // answer.
            return Ok(integrator.IsExtensionInstalledInCyvovelDir());
        }

        [HttpGet("hasForceInstalledExtension")]
        public ActionResult<bool> HasForceInstalledExtension([FromQuery] string browser = null)
        {
            // Same lookup and null-to-false rule as IsExtensionInstalledInCyvovelDir; only the
            // integrator query differs.
            var integrator = !string.IsNullOrEmpty(browser)
                ? _webAutomationIntegratorsRepository.GetIntegratorByBrowserType(browser)
                : _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegratorWithoutStarting();

            if (integrator is null)
            {
                return Ok(false);
            }

            return Ok(integrator.HasForceInstalledExtension());
        }

        [HttpGet("hasAllowlistExtension")]
        public ActionResult<bool> HasAllowlistExtension([FromQuery] string browser = null)
        {
            // Same lookup and null-to-false rule as the other per-browser checks, here asking
            // about an allowlist.
            var integrator = !string.IsNullOrEmpty(browser)
                ? _webAutomationIntegratorsRepository.GetIntegratorByBrowserType(browser)
                : _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegratorWithoutStarting();

            if (integrator is null)
            {
                return Ok(false);
            }

            return Ok(integrator.HasAllowlistExtension());
        }

        // Reports whether either supported browser has been forced into a signed-in state,
        // so the UI can surface a status indicator next to the browser dropdown.
        [HttpGet("isBrowserSigninForced")]
        public ActionResult<bool> IsBrowserSigninForced()
        {
            // Safe retrieval: does not start the integrators.
            var chromeIntegrator = _webAutomationIntegratorsRepository.GetIntegratorByBrowserType("Chrome");
            // Both lookups and both checks run even when Chrome already reports forced. A missing
            // integrator counts as not forced, so the result is true when at least one present
            // integrator reports it.
            var edgeIntegrator = _webAutomationIntegratorsRepository.GetIntegratorByBrowserType("Edge");

            bool chromeForced = chromeIntegrator is not null && chromeIntegrator.IsBrowserSigninForced();
            bool edgeForced = edgeIntegrator is not null && edgeIntegrator.IsBrowserSigninForced();

            return Ok(chromeForced || edgeForced);
        }

        [HttpPost("downloadChromeForTesting")]
        public async Task<ActionResult<bool>> DownloadChromeForTesting()
        {
            try
            {
                // The caller gets the availability re-check, not the download's own result, so a
                // download that finishes without leaving a usable install still yields false. A
                // thrown error also yields false, with status 200 rather than an error status.
                await _chromeForTestingDownloader.DownloadLatestChromeForTesting(CancellationToken.None);
                var isAvailable = _chromeForTestingDownloader.IsChromeForTestingAvailable();
                return Ok(isAvailable);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.Player, "Failed to download Chrome for Testing");
                return Ok(false);
            }
        }

        [HttpPost("createCyvovelUserDataDir")]
        public ActionResult<CreateCyvovelUserDataDirResponse> CreateCyvovelUserDataDir([FromQuery] string browser)
        {
            try
            {
                // Profile folders are built under the user profile with backslash segments, giving
                // paths like <profile>\AppData\Local\Google\Chrome\Cyvovel.
                string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string browserPath;
                string cyvovelUserDataDir;

                // A null browser throws here and ends up in the catch, which reports ex.Message.
                // The same null in CyvovelUserDataDirExists throws with no handler.
                if (browser.Equals("Edge", StringComparison.OrdinalIgnoreCase))
                {
                    // The executable path comes from the integrator's static helper. An empty
                    // result is handled below as "not installed" rather than as an invalid browser
                    // name.
                    browserPath = EdgeSeleniumIntegrator.GetEdgePath();
                    cyvovelUserDataDir = Path.Combine(userProfile, @"AppData\Local\Microsoft\Edge", "Cyvovel");
                }
                else if (browser.Equals("Chrome", StringComparison.OrdinalIgnoreCase))
                {
                    browserPath = ChromeSeleniumIntegrator.GetChromePath();
                    cyvovelUserDataDir = Path.Combine(userProfile, @"AppData\Local\Google\Chrome", "Cyvovel");
                }
                else
                {
                    return BadRequest("Invalid browser. Use 'Edge' or 'Chrome'.");
                }

                if (string.IsNullOrEmpty(browserPath))
                {
                    // This case still returns 200 with Success false, so the UI must read the
                    // body; only an unrecognised browser name gets a 400.
                    Logger.Error(LogCyvovelContext.Player, $"{browser} executable not found.");
                    return Ok(new CreateCyvovelUserDataDirResponse
                    {
                        Success = false,
                        Error = $"{browser} is not installed on this machine."
                    });
                }

                // The profile counts as existing only once its "Default" subfolder is there, not
                // just the "Cyvovel" folder. Launching the browser below is what creates that
                // subfolder. This check must stay the same as the one in
                // CyvovelUserDataDirExists, or the two endpoints will disagree.
                bool alreadyExisted = Directory.Exists(Path.Combine(cyvovelUserDataDir, "Default"));

                // When browser sign-in is forced, navigate to about:blank instead of the
                // extension store page; about:blank still initializes the user data dir.
                var sessionIntegrator = _webAutomationIntegratorsRepository.GetIntegratorByBrowserType(browser);
                // A missing integrator counts as not forced, so the extension store page is
                // opened.
                bool signinForced = sessionIntegrator is not null && sessionIntegrator.IsBrowserSigninForced();

                string startUrl;
                if (signinForced)
                {
                    startUrl = "about:blank";
                }
                else if (browser.Equals("Edge", StringComparison.OrdinalIgnoreCase))
                {
                    // The store address is passed as the last command-line argument, so the
                    // launched browser opens it in the new profile.
                    startUrl = "https://microsoftedge.microsoft.com/addons/detail/cyvovel-test-automation/bbejbghccebkkldiblfnmaoojikndnib?hl=en-US";
                }
                else
                {
                    startUrl = "https://chromewebstore.google.com/detail/cyvovel-test-automation/bhbpajbdlmemfiimcpbemelcoijoiikb?hl=en-US";
                }

                Logger.Info(LogCyvovelContext.Player, $"Launching {browser} to initialize Cyvovel user data dir at '{cyvovelUserDataDir}' (already exists: {alreadyExisted}, browserSignin=2: {signinForced}, startUrl: {startUrl})");

                // The user data dir is quoted because the profile path may contain spaces. The
                // three flags suppress first-run and default-browser prompts and default apps in
                // the new profile, and UseShellExecute false starts the executable at browserPath
                // directly.
                var startInfo = new ProcessStartInfo
                {
                    FileName = browserPath,
                    Arguments = $"--user-data-dir=\"{cyvovelUserDataDir}\" --no-first-run --no-default-browser-check --disable-default-apps \"{startUrl}\"",
                    UseShellExecute = false
                };

                // The controller neither waits for nor keeps the process; only its id is returned.
                // The Default subfolder may therefore not exist yet when this request responds.
                var process = Process.Start(startInfo);

                if (process is null)
                {
                    return Ok(new CreateCyvovelUserDataDirResponse
                    {
                        Success = false,
                        Error = $"Failed to launch {browser}."
                    });
                }

                // AlreadyExisted reflects the state before the launch, so a first call reports
                // false even though this launch is what creates the profile.
                return Ok(new CreateCyvovelUserDataDirResponse
                {
                    Success = true,
                    ProcessId = process.Id,
                    CyvovelUserDataDir = cyvovelUserDataDir,
                    AlreadyExisted = alreadyExisted
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.Player, "Failed to create Cyvovel user data dir");
                // Exceptions still return 200, with Success false and the exception message in
                // Error, the same shape as the not-installed and launch-failure replies.
                return Ok(new CreateCyvovelUserDataDirResponse
                {
                    Success = false,
                    Error = ex.Message
                });
            }
        }

        [HttpGet("cyvovelUserDataDirExists")]
        public ActionResult<bool> CyvovelUserDataDirExists([FromQuery] string browser)
        {
            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string cyvovelUserDataDir;

            // The folder paths here must match those in CreateCyvovelUserDataDir so that both
            // endpoints check the same profile.
            if (browser.Equals("Edge", StringComparison.OrdinalIgnoreCase))
            {
                cyvovelUserDataDir = Path.Combine(userProfile, @"AppData\Local\Microsoft\Edge", "Cyvovel");
            }
            else if (browser.Equals("Chrome", StringComparison.OrdinalIgnoreCase))
            {
                cyvovelUserDataDir = Path.Combine(userProfile, @"AppData\Local\Google\Chrome", "Cyvovel");
            }
            else
            {
                return BadRequest("Invalid browser. Use 'Edge' or 'Chrome'.");
            }

            // A Cyvovel folder with no Default subfolder reports false, for example right after a
            // launch whose browser has not written it yet.
            bool exists = Directory.Exists(Path.Combine(cyvovelUserDataDir, "Default"));
            return Ok(exists);
        }
    }

    /// <summary>
    /// Response body for CreateCyvovelUserDataDir. ProcessId, CyvovelUserDataDir and
    /// AlreadyExisted are set only when Success is true. Error is set only when it is false.
    /// </summary>
    public class CreateCyvovelUserDataDirResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// Stays 0 unless Success is true, since only the success path sets it.
        /// </summary>
        public int ProcessId { get; set; }
        public string CyvovelUserDataDir { get; set; }
        /// <summary>
        /// Stays false on every failure reply, because only the success path sets it; on success it
        /// is the pre-launch check result.
        /// </summary>
        public bool AlreadyExisted { get; set; }
        public string Error { get; set; }
    }
}
