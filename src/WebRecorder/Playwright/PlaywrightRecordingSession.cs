/*
 * Records user actions in browser pages driven through Playwright and turns them into recording
 * steps handed to a router. StartAsync gets a context from a shared browser provider, registers
 * every page as a numbered tab and has the provider forward each record bundle message to
 * RouteEventAsync. RouteEventAsync adds a screenshot, the tab id, cached SAP transaction data and
 * the tab a click opened before dispatching by message type. Per page, a CDP session watches
 * main-frame navigations to re-inject the bundle and report GoToUrl steps, while a 300 ms poll
 * loop keeps the bundle and capture mode in every frame. Tab, navigation and click state lives in
 * shared fields, and DisposeAsync stops the loop and detaches the handlers and sessions.
 */
using NLog;
using TelraVan.WebRecorder;
using Cyvovel;
using WeltaRa.Config;
using WeltaRa.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace WebRecorder.Playwright
{
    using System.Text.Json;
    using EventListener.Common.ChromeExtension;
    using global::WebRecorder.Playwright;
    using Microsoft.Playwright;
    using Newtonsoft.Json.Linq;
    using TelraVan.Player.Requests;
    using WeltaRa.Interfaces;
    using PlayerLogic.WebPlayer.Playwright;

    /// <summary>
    /// Playwright recording session that owns no browser itself - acquires a context on the
    /// shared <see cref="PlaywrightBrowserProvider"/> browser instead, so the recorder can
    /// hand off to the player (or pause and resume) without closing the browser.
    /// </summary>
    public class PlaywrightRecordingSession : IAsyncDisposable
    {
        /// <summary>
        /// Receives every finished step (clicks, tab switches and closes, GoToUrl) built by this
        /// session.
        /// </summary>
        private readonly PlaywrightRecordingEventRouter _router;
        private readonly IPlayerSettingsProvider _playerSettingsProvider;
        private readonly PlaywrightBrowserProvider _browserProvider;
        /// <summary>
        /// Context obtained from the provider in StartAsync; it stays null until then, which
        /// DisposeAsync checks before unsubscribing.
        /// </summary>
        private IBrowserContext _context;
        /// <summary>
        /// Page used when no tracked active tab resolves: the last open page found at start, or a
        /// new page if none was open.
        /// </summary>
        private IPage _page;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The record bundle, loaded once from an embedded resource and injected into every page and frame.
        /// </summary>
        private static readonly string RecordBundleScript = LoadRecordBundleScript();

        /// <summary>
        /// Screenshot taken on a PrepareScreenshot message and held for the next routed event that
        /// has no screenshot of its own; RouteEventAsync clears it once it is used.
        /// </summary>
        private string _pendingClickScreenshotBase64;

        /// <summary>
        /// Polling backstop for the record bundle - re-injects it into every registered page's
        /// <b>main frame and all child frames</b> every <see cref="BundlePollInterval"/> while
        /// recording is active. A frame detached between enumeration and evaluation is benign.
        /// </summary>
        private CancellationTokenSource _bundlePollCts;
        /// <summary>
        /// Started by StartAsync and awaited for at most 2 seconds by DisposeAsync after
        /// _bundlePollCts is cancelled.
        /// </summary>
        private Task _bundlePollTask;

        /// <summary>
        /// In-memory capture of the pages' <c>console.*</c>/page error output, flushed to the
        /// service worker log file with a one-time header.
        /// </summary>
        private readonly ConcurrentQueue<string> _bundleLog = new ConcurrentQueue<string>();
        /// <summary>
        /// Set by the first successful FlushBundleLog write, so the header appears once per session
        /// instance however many flushes follow.
        /// </summary>
        private bool _bundleLogHeaderWritten;
        /// <summary>
        /// AppendBundleLog drops the oldest lines beyond this count, which bounds memory while the
        /// log path is not yet set.
        /// </summary>
        private const int MaxBufferedBundleLogLines = 5000;

        /// <summary>
        /// The CDP session used to observe each page's main-frame navigations, keyed by page,
        /// so <see cref="DisposeAsync"/> can detach each one.
        /// </summary>
        private readonly Dictionary<IPage, ICDPSession> _navigationCdpSessionByPage = new Dictionary<IPage, ICDPSession>();

        /// <summary>
        /// The managed <see cref="IPage.FrameNavigated"/> handler attached to each page, keyed by page,
        /// so <see cref="DisposeAsync"/> can unsubscribe each one - detaching the CDP session does not
        /// remove these separate subscriptions.
        /// </summary>
        private readonly Dictionary<IPage, EventHandler<IFrame>> _frameNavigatedHandlerByPage = new Dictionary<IPage, EventHandler<IFrame>>();
        /// <summary>
        /// Kept in a field so DisposeAsync can remove the exact delegate it added to the context's
        /// Page event.
        /// </summary>
        private EventHandler<IPage> _contextPageHandler;

        /// <summary>
        /// Tab id for each registered page; concurrent because the poll loop enumerates the keys
        /// while pages are being added and removed.
        /// </summary>
        private readonly ConcurrentDictionary<IPage, int> _tabIdByPage = new ConcurrentDictionary<IPage, int>();
        /// <summary>
        /// Registration time per tab, read by EnsureActiveTabAsync to tell a brand-new tab's first
        /// activity from a real switch.
        /// </summary>
        private readonly Dictionary<int, DateTime> _tabCreatedAtUtc = new Dictionary<int, DateTime>();
        /// <summary>
        /// Interlocked.Increment returns the incremented value, so the first registered page gets
        /// id 2, not 1; tab id 0 never belongs to a page.
        /// </summary>
        private int _nextTabId = 1;
        /// <summary>
        /// Tab the last reported event came from; null until the first page is registered.
        /// </summary>
        private int? _activeTabId;
        /// <summary>
        /// Time of the last PrepareScreenshot message, compared against ClickReplayNewTabWindow
        /// when a new tab registers.
        /// </summary>
        private DateTime? _lastPrepareScreenshotUtc;
        /// <summary>
        /// Tab opened shortly after a click was prepared; RouteEventAsync attaches it as
        /// openedTabId to the next ElementClicked or OptionSelected event, then clears it.
        /// </summary>
        private int? _pendingClickOpenedTabId;

        /// <summary>
        /// Transaction code and application type per tab, from the URL or from the page probe;
        /// either part may be null.
        /// </summary>
        private readonly Dictionary<int, (string tcode, string appType)> _sapTcodeByTabId = new Dictionary<int, (string tcode, string appType)>();
        /// <summary>
        /// Tabs whose current main-frame URL looks like an SAP app; RouteEventAsync adds the cached
        /// tcode only for tabs in this set.
        /// </summary>
        private readonly HashSet<int> _sapSessionTabIds = new HashSet<int>();

        /// <summary>
        /// Newly opened tabs whose first navigation has not been reported yet; that navigation is
        /// reported as opening the tab.
        /// </summary>
        private readonly HashSet<int> _tabsAwaitingFirstNavigation = new HashSet<int>();

        /// <summary>
        /// Set when a user-initiated main-frame navigation is requested, so the matching
        /// <c>Page.frameNavigated</c> event is not reported as its own GoToUrl step. Expires after
        /// <see cref="PendingSuppressionExpiry"/>, checked when it is consumed.
        /// </summary>
        private string _pendingSuppressedNavigationUrl;
        /// <summary>
        /// Arm time for the pending suppression; a frameNavigated more than 10 seconds later no
        /// longer counts as suppressed.
        /// </summary>
        private DateTime? _pendingSuppressedNavigationArmedAtUtc;

        /// <summary>
        /// CDP <c>Page.frameRequestedNavigation</c> <c>reason</c> values that mean the navigation
        /// was initiated by the page itself (a click, a form submission or a script), which the
        /// record bundle already records.
        /// </summary>
        private static readonly HashSet<string> SuppressGoToUrlReasons = new HashSet<string>
        {
            "anchorClick",
            "formSubmissionGet",
            "formSubmissionPost",
            "scriptInitiated",
        };

        /// <summary>
        /// See <see cref="_pendingSuppressedNavigationUrl"/>.
        /// </summary>
        private static readonly TimeSpan PendingSuppressionExpiry = TimeSpan.FromSeconds(10);

        /// <summary>
        /// See <see cref="_bundlePollTask"/>.
        /// </summary>
        private static readonly TimeSpan BundlePollInterval = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// A tab activated within this window after its creation is made active without reporting a tab switch.
        /// </summary>
        private static readonly TimeSpan NewTabActivationSuppressWindow = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// A tab opened within this window after a click's screenshot was prepared is attributed to that click.
        /// </summary>
        private static readonly TimeSpan ClickReplayNewTabWindow = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Captures the value after a "~transaction=" parameter that follows ?, &amp; or #,
        /// stopping at &amp;, ~ or whitespace; matching ignores case.
        /// </summary>
        private static readonly Regex SapTcodeUrlPattern = new Regex("[?&#]~transaction=([^&~\\s]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Marker file read by TryGetOrphanedBrowserProcessId; the file holds
        /// "processId,startTimeTicks".
        /// </summary>
        private static readonly string BrowserProcessMarkerPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Cyvovel",
            "PlaywrightRecordingProfile.lock");

        /// <summary>
        /// Set true by StartAsync and false when the context closes or the session is disposed.
        /// </summary>
        public bool IsActive { get; private set; }
        /// <summary>
        /// Read by GetSetCaptureModeScript on every poll tick, so changing it takes effect in all
        /// live frames within one interval even if an explicit apply failed.
        /// </summary>
        private bool _captureModeEnabled;
        private bool _captureModeIsValidateExistType;
        /// <summary>
        /// Guards the context Close subscription so a second StartAsync on the same session does
        /// not add another handler.
        /// </summary>
        private bool _contextCloseHandlerRegistered;

        public PlaywrightRecordingSession(
            PlaywrightRecordingEventRouter router,
            IPlayerSettingsProvider playerSettingsProvider,
            PlaywrightBrowserProvider browserProvider)
        {
            // The constructor only stores dependencies; no browser, context or page exists until
            // StartAsync.
            _router = router;
            _playerSettingsProvider = playerSettingsProvider;
            _browserProvider = browserProvider;
        }

        /// <summary>
        /// Obtains a BrowserContext/Page from the shared <see cref="PlaywrightBrowserProvider"/>
        /// (which owns the actual Browser process - this session must not close it), injects the
        /// record bundle, and begins turning bundle events and navigation events into recording
        /// events via <see cref="_router"/>.
        /// </summary>
        public async Task StartAsync(string startingUrl, bool shouldNavigateToStartingUrl)
        {
            // The browser type comes from the provider's configuration and is passed back to it to
            // get or create the matching shared context.
            var selectedBrowser = _browserProvider.GetConfiguredBrowserType();

            _logger.Info(CyvovelContext.WebRecorder, $"[PlaywrightRecording] StartAsync using shared browser for {selectedBrowser}");
            _context = await _browserProvider.EnsureContextAsync(selectedBrowser);
            // Marked active before the handlers are wired, so a context that closes during setup
            // is reflected by the Close handler below.
            IsActive = true;

            if (!_contextCloseHandlerRegistered)
            {
                // The context's Close event flips IsActive, letting callers see that the shared
                // browser was closed under the session.
                _context.Close += (_, _) => IsActive = false;
                _contextCloseHandlerRegistered = true;
            }

            // The provider installs the bundle script (presumably as a context init script);
            // RegisterPageAsync and the poll loop also evaluate it directly for documents already
            // loaded.
            await _browserProvider.EnsureRecordBundleAsync(RecordBundleScript);

            // Every bundle message first updates the active tab, so a tab switch step is reported
            // before the step of the event that revealed it.
            _browserProvider.OnRecordEvent = async (source, json) =>
            {
                await EnsureActiveTabAsync(source.Page);

                JObject envelope = JObject.Parse(json);
                var messageType = envelope["messageType"]?.ToString();
                // PrepareScreenshot is sent before a click is reported; the screenshot is stored
                // for that click and the time is kept for new-tab attribution, and nothing is
                // routed.
                if (messageType == "PrepareScreenshot")
                {
                    _pendingClickScreenshotBase64 = await CaptureScreenshotBase64Async(source.Page);
                    _lastPrepareScreenshotUtc = DateTime.UtcNow;
                    return;
                }

                // RouteEventAsync parses the JSON again; any parse or routing failure is logged
                // there, not thrown back to the provider.
                await RouteEventAsync(source.Page, json);
            };
            // Bundle log lines from the provider go into the same buffer as console and page-error
            // output, tagged with the page URL when known.
            _browserProvider.OnRecordLog = (source, line) => AppendBundleLog(line, source.Page?.Url);
            await _browserProvider.SetRecordingActiveAsync(true);

            _context.Console += OnConsoleMessage;
            _context.WebError += OnWebError;
            _context.Dialog += (_, _) => { }; // dialogs are intentionally left unhandled

            // Pages already open in the shared context, for example after a hand-off from the
            // player, are adopted as tabs instead of opening a new one.
            var existingOpenPages = _context.Pages.Where(p => !p.IsClosed).ToList();
            _logger.Debug(CyvovelContext.WebRecorder, $"[PlaywrightRecording] StartAsync: found {existingOpenPages.Count} existing open page(s) in the shared context: {string.Join(", ", existingOpenPages.Select(p => "url=" + SafeUrl(p)))}");
            if (existingOpenPages.Count > 0)
            {
                // The last open page becomes the fallback page; each existing page is registered
                // as not newly opened, so none of them is reported as a tab open.
                _page = existingOpenPages[^1];
                foreach (var existingPage in existingOpenPages)
                {
                    if (!_tabIdByPage.ContainsKey(existingPage))
                    {
                        await RegisterPageAsync(existingPage, isNewlyOpenedTab: false);
                    }
                }
            }
            else
            {
                _page = await _context.NewPageAsync();
                await RegisterPageAsync(_page, isNewlyOpenedTab: false);
            }
            // Pages opened after start are registered as newly opened tabs; errors are logged
            // because an exception from an async event handler would otherwise go unobserved.
            _contextPageHandler = async (_, newPage) =>
            {
                try
                {
                    await RegisterPageAsync(newPage, isNewlyOpenedTab: true);
                }
                catch (Exception exc)
                {
                    _logger.Error(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to register a newly opened page - this tab may not record correctly");
                }
            };
            _context.Page += _contextPageHandler;

            // The poll loop starts only after the existing pages are registered, and runs until
            // DisposeAsync cancels this source.
            _bundlePollCts = new CancellationTokenSource();
            _bundlePollTask = RunBundlePollLoopAsync(_bundlePollCts.Token);

            if (shouldNavigateToStartingUrl && !string.IsNullOrEmpty(startingUrl))
            {
                // This navigation goes through frameNavigated like any other and, with no
                // suppression armed, is reported as a GoToUrl step.
                await _page.GotoAsync(startingUrl);
            }
        }

        /// <summary>
        /// Re-activates recording on the already started session: turns the shared provider's
        /// recording flag back on, brings the active page to the front and optionally navigates
        /// it to the starting URL.
        /// </summary>
        public async Task ResumeAsync(string startingUrl, bool shouldNavigateToStartingUrl)
        {
            // Only the recording flag and focus are restored here; pages, handlers and the poll
            // loop set up by StartAsync are reused as they are.
            await _browserProvider.SetRecordingActiveAsync(true);

            var pageToFocus = GetActivePageOrFallback();
            if (pageToFocus != null)
            {
                try
                {
                    await pageToFocus.BringToFrontAsync();
                }
                catch (Exception exc)
                {
                    _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to bring the recording page to the front on resume");
                }
            }

            // Navigation needs a page to focus; a failed bring-to-front does not stop it, and a
            // failed navigation is only logged.
            if (shouldNavigateToStartingUrl && !string.IsNullOrEmpty(startingUrl) && pageToFocus != null)
            {
                try
                {
                    await pageToFocus.GotoAsync(startingUrl);
                }
                catch (Exception exc)
                {
                    _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to navigate to the starting URL on resume");
                }
            }
        }

        /// <summary>
        /// Returns the session page corresponding to the tracked active tab id, falling back to
        /// <see cref="_page"/> when no active tab id is tracked or the tracked page is no longer
        /// in <see cref="_tabIdByPage"/>.
        /// </summary>
        private IPage GetActivePageOrFallback()
        {
            // Looks up the page by value because _tabIdByPage is keyed by page; a closed tab is
            // removed from it, so its id no longer matches anything.
            if (_activeTabId != null)
            {
                var match = _tabIdByPage.FirstOrDefault(kvp => kvp.Value == _activeTabId.Value);
                // A non-match returns default(KeyValuePair), whose Value is 0; since tab ids start
                // at 2, a real match never equals the default.
                if (!match.Equals(default(KeyValuePair<IPage, int>)))
                {
                    return match.Key;
                }
            }

            return _page;
        }

        /// <summary>
        /// Arms capture mode for every currently open page, and keeps it armed for any page
        /// opened later (see <see cref="RegisterPageAsync"/>).
        /// </summary>
        public async Task StartCaptureAsync(bool isValidateExistType)
        {
            // The flags are set before applying so pages registered during the loop pick up the
            // new mode in RegisterPageAsync.
            _captureModeEnabled = true;
            _captureModeIsValidateExistType = isValidateExistType;

            // ToList snapshots the keys so pages added or closed while awaiting do not affect this
            // pass; the poll loop covers them on its next tick.
            foreach (var page in _tabIdByPage.Keys.ToList())
            {
                await ApplyCaptureModeAsync(page);
            }
        }

        /// <summary>
        /// Disarms capture mode for every currently open page (and any page opened afterwards).
        /// </summary>
        public async Task StopCaptureAsync()
        {
            // Only the enabled flag changes; the validate-exist flag keeps its last value and is
            // sent along with false.
            _captureModeEnabled = false;
            foreach (var page in _tabIdByPage.Keys.ToList())
            {
                await ApplyCaptureModeAsync(page);
            }
        }

        private async Task ApplyCaptureModeAsync(IPage page)
        {
            // The outer catch covers failures reading page.Frames, for example on a page closed
            // between the snapshot and this call.
            try
            {
                foreach (var frame in page.Frames)
                {
                    await ApplyCaptureModeToFrameAsync(frame);
                }
            }
            catch (Exception exc)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to apply capture mode to a page");
            }
        }

        private async Task ApplyCaptureModeToFrameAsync(IFrame frame)
        {
            try
            {
                await frame.EvaluateAsync(GetSetCaptureModeScript());
            }
            catch
            {
                // A frame can be torn down mid-evaluate (navigation, reload, detach) -
                // benign: the poll loop re-applies capture mode to live frames.
            }
        }

        private string GetSetCaptureModeScript()
        {
            // Both flags are rendered as JavaScript literals, for example enabled with
            // validate-exist off gives (true, false).
            var validateExistTypeLiteral = _captureModeIsValidateExistType ? "true" : "false";
            var enabledLiteral = _captureModeEnabled ? "true" : "false";
            // The call is guarded by a check that the setter exists, so a frame without the bundle
            // evaluates to false instead of throwing.
            return $"window.__cyvovelSetCaptureMode && window.__cyvovelSetCaptureMode({enabledLiteral}, {validateExistTypeLiteral})";
        }

        /// <summary>
        /// Checks whether the record bundle is installed in, and responsive within, the currently
        /// active page, waiting at most 3 seconds for the answer.
        /// </summary>
        public async Task<BundleResponsiveness> CheckBundleResponsivenessAsync()
        {
            // Probes the page GetActivePageOrFallback returns, so a closed active tab is checked
            // through the fallback page.
            var page = GetActivePageOrFallback();
            if (page == null)
            {
                _logger.Warn(CyvovelContext.WebRecorder, $"[PlaywrightRecording] CheckBundleResponsivenessAsync: GetActivePageOrFallback returned null (activeTabId={_activeTabId}, tracked tabs={_tabIdByPage.Count})");
                return BundleResponsiveness.TargetClosed;
            }
            try
            {
                const string probe = "() => ({ installed: !!window.__cyvovelRecordBundleInstalled, recordingActive: !!window.__cyvovelRecordingActive, url: location.href })";
                var responsivenessCheckTimeout = TimeSpan.FromSeconds(3);
                var probeTask = page.EvaluateAsync<JsonElement>(probe);
                // WaitAsync throws TimeoutException after 3 seconds, which the last catch turns
                // into Unresponsive; the evaluation itself is not cancelled.
                var probeResult = await probeTask.WaitAsync(responsivenessCheckTimeout);
                _logger.Debug(CyvovelContext.WebRecorder, $"[PlaywrightRecording] CheckBundleResponsivenessAsync diag: {probeResult.GetRawText()} (activeTabId={_activeTabId}, page.Url={page.Url})");
                var probeDocument = probeResult;
                // Only the installed flag decides the result; recordingActive and url are read for
                // the diagnostic log line only.
                return probeDocument.GetProperty("installed").GetBoolean() ? BundleResponsiveness.Healthy : BundleResponsiveness.Unresponsive;
            }
            catch (Exception exc) when (exc.GetType().Name == "TargetClosedException" || exc.Message.Contains("Target page, context or browser has been closed", StringComparison.OrdinalIgnoreCase))
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, $"[PlaywrightRecording] CheckBundleResponsivenessAsync: the tracked page is confirmed closed (activeTabId={_activeTabId}, page.Url={SafeUrl(page)})");
                return BundleResponsiveness.TargetClosed;
            }
            catch (Exception exc)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, $"[PlaywrightRecording] CheckBundleResponsivenessAsync: EvaluateAsync failed (activeTabId={_activeTabId}, page.Url={SafeUrl(page)})");
                return BundleResponsiveness.Unresponsive;
            }
        }

        /// <summary>
        /// <see cref="IPage.Url"/> can throw once a page is closed/detached - only for log context.
        /// </summary>
        private static string SafeUrl(IPage page)
        {
            try
            {
                return page.Url;
            }
            catch
            {
                // Returned for any failure, so log lines built around it never throw.
                return "(unavailable)";
            }
        }

        private async Task RegisterPageAsync(IPage page, bool isNewlyOpenedTab)
        {
            // The id is taken before TryAdd; a page already registered keeps its old id, this call
            // returns at once and the new number is skipped.
            int tabId = Interlocked.Increment(ref _nextTabId);
            if (!_tabIdByPage.TryAdd(page, tabId))
            {
                return;
            }
            // The creation time is recorded before any await so an event from this page arriving
            // during injection already sees it.
            _tabCreatedAtUtc[tabId] = DateTime.UtcNow;

            // This handler is registered once per page because of the TryAdd check above.
            page.Close += (_, closedPage) => OnPageClosed(closedPage);

            // Catch-up injection for a page whose document was already loaded before registration.
            try
            {
                // The flag is set before the bundle runs, presumably so the bundle sees recording
                // as active when it starts.
                await page.EvaluateAsync("window.__cyvovelRecordingActive = true;");
                await page.EvaluateAsync(RecordBundleScript);
            }
            catch (Exception exc)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to catch-up-inject the record bundle into a newly registered page");
            }

            // A page opened while capture mode is on gets it now instead of waiting for the next
            // poll tick.
            if (_captureModeEnabled)
            {
                await ApplyCaptureModeAsync(page);
            }

            try
            {
                await WireNavigationTrackingAsync(page);
            }
            catch (Exception exc)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to wire navigation tracking for a newly registered page");
            }

            // A newly opened tab becomes active at once and its first real navigation is reported
            // as opening the tab.
            if (isNewlyOpenedTab)
            {
                _activeTabId = tabId;
                _tabsAwaitingFirstNavigation.Add(tabId);

                // Example: a click's screenshot prepared 1.5 s before the tab registers is within
                // the 2 s window, so the tab is attributed to that click; after 3 s it is not.
                if (_lastPrepareScreenshotUtc.HasValue && DateTime.UtcNow - _lastPrepareScreenshotUtc.Value < ClickReplayNewTabWindow)
                {
                    _pendingClickOpenedTabId = tabId;
                }
            }
            else if (_activeTabId == null)
            {
                // An existing page becomes active only if no tab is active yet, so with several
                // pages at start the first registered one wins.
                _activeTabId = tabId;
            }
        }

        /// <summary>
        /// Stops tracking a closed page and reports the tab close.
        /// </summary>
        private void OnPageClosed(IPage closedPage)
        {
            // A page that was never registered, or whose close was already handled, produces no
            // close step.
            if (!_tabIdByPage.TryGetValue(closedPage, out var closedTabId))
            {
                return;
            }

            // The SAP entries for the tab are not touched, and _activeTabId may still hold this
            // id; GetActivePageOrFallback then returns _page.
            _tabIdByPage.TryRemove(closedPage, out _);
            _tabCreatedAtUtc.Remove(closedTabId);
            _tabsAwaitingFirstNavigation.Remove(closedTabId);

            try
            {
                // isWindowClose is always false here; each page close is reported as a tab close.
                _router.HandleCloseTab(new CloseTabInstructionRequest { closedTabId = closedTabId, isWindowClose = false });
            }
            catch (Exception exc)
            {
                _logger.Error(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to handle tab close");
            }
        }

        /// <summary>
        /// Reports a tab switch whenever the page that just produced an event differs from the
        /// currently active one, with a screenshot and the title of the newly active page.
        /// </summary>
        private async Task EnsureActiveTabAsync(IPage page)
        {
            // Returns without a step for a null page, an unregistered page, or an event from the
            // already active tab.
            if (page == null || !_tabIdByPage.TryGetValue(page, out var tabId) || _activeTabId == tabId)
            {
                return;
            }

            // Example: an event from a tab created 60 ms ago falls inside the 100 ms window, so
            // the tab becomes active silently; one created 500 ms ago gets a switch step.
            if (_tabCreatedAtUtc.TryGetValue(tabId, out var createdAtUtc)
                && DateTime.UtcNow - createdAtUtc < NewTabActivationSuppressWindow)
            {
                _activeTabId = tabId;
                return;
            }

            // The active tab is updated before the screenshot await, so a second event from the
            // same page arriving meanwhile does not report a second switch.
            _activeTabId = tabId;

            try
            {
                // A screenshot timeout gives an empty string; other screenshot failures end in the
                // catch below and no switch step is sent, though the active tab has already
                // changed.
                var screenshotBase64 = await CaptureScreenshotBase64Async(page);
                string title;
                try
                {
                    title = await page.TitleAsync();
                }
                catch
                {
                    title = string.Empty; // a page mid-navigation may have no title yet - non-essential
                }

                _router.HandleSwitchTab(new SwitchTabInstructionRequest
                {
                    NewlyActivatedTabId = tabId,
                    TabTitle = title,
                    Screenshot = screenshotBase64
                });
            }
            catch (Exception exc)
            {
                _logger.Error(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to handle tab activation");
            }
        }

        /// <summary>
        /// Observes the page's main-frame navigations through a CDP session: re-injects the record
        /// bundle into each new document and reports navigations not initiated by the page itself
        /// as GoToUrl steps. Also tracks SAP transaction codes from main-frame URLs.
        /// </summary>
        private async Task WireNavigationTrackingAsync(IPage page)
        {
            _logger.Debug(CyvovelContext.WebRecorder, $"[PlaywrightRecording] WireNavigationTrackingAsync: wiring page hash={page.GetHashCode()} url={SafeUrl(page)}");
            // One CDP session per page, stored so DisposeAsync can detach it; a page wired twice
            // would overwrite the stored session.
            var cdp = await page.Context.NewCDPSessionAsync(page);
            _navigationCdpSessionByPage[page] = cdp;
            // Page events arrive on the session only after Page.enable.
            await cdp.SendAsync("Page.enable");

            // The Playwright FrameNavigated event is used only for SAP tracking of main-frame
            // URLs; step reporting relies on the CDP events below.
            EventHandler<IFrame> managedFrameNavigatedHandler = (_, frame) =>
            {
                if (frame.ParentFrame == null)
                {
                    HandleSapTcodeNavigation(page, frame.Url);
                }
            };
            page.FrameNavigated += managedFrameNavigatedHandler;
            _frameNavigatedHandlerByPage[page] = managedFrameNavigatedHandler;

            // Captured by both CDP handlers below; the frameNavigated handler refreshes it on each
            // main-frame load so later requests compare against the current id.
            string mainFrameId = null;
            var frameTreeResponse = await cdp.SendAsync("Page.getFrameTree");
            if (frameTreeResponse is JsonElement frameTree)
            {
                mainFrameId = frameTree.GetProperty("frameTree").GetProperty("frame").GetProperty("id").GetString();
            }

            // Records navigation requests made by the page itself so the navigation that follows
            // is not reported a second time as a GoToUrl step.
            cdp.Event("Page.frameRequestedNavigation").OnEvent += (_, args) =>
            {
                string frameId = args is JsonElement je1 ? je1.GetProperty("frameId").GetString() : null;
                // Requests from child frames, or arriving while mainFrameId is still null, are
                // ignored because their frameId differs.
                if (frameId != mainFrameId)
                {
                    return;
                }

                string reason = args is JsonElement je2 ? je2.GetProperty("reason").GetString() : null;
                string destinationUrl = args is JsonElement je3 ? je3.GetProperty("url").GetString() : null;
                _logger.Debug(CyvovelContext.WebRecorder, "[PlaywrightRecording] frameRequestedNavigation reason=" + reason + " url=" + destinationUrl);
                // Only one request is remembered, in a field shared by all pages; a newer request
                // overwrites it and restarts the 10 second expiry.
                if (reason != null && destinationUrl != null && SuppressGoToUrlReasons.Contains(reason))
                {
                    _pendingSuppressedNavigationUrl = destinationUrl;
                    _pendingSuppressedNavigationArmedAtUtc = DateTime.UtcNow;
                }
            };

            cdp.Event("Page.frameNavigated").OnEvent += (_, args) =>
            {
                var frame = args is JsonElement je ? (JsonElement?)je.GetProperty("frame") : null;
                // A frame with a parentId is a child frame; a missing or non-JSON payload is
                // ignored as well.
                if (!(frame is { } f) || f.TryGetProperty("parentId", out _))
                {
                    return; // a child frame's own load
                }

                mainFrameId = f.GetProperty("id").GetString();

                var url = f.GetProperty("url").GetString();
                _logger.Debug(CyvovelContext.WebRecorder, $"[PlaywrightRecording] frameNavigated url={url} pendingSuppressed={_pendingSuppressedNavigationUrl} ownerPageHash={page.GetHashCode()} ownerPageUrl={SafeUrl(page)} cdpSessionHash={cdp.GetHashCode()}");
                if (url == null)
                {
                    return;
                }

                // Re-inject into the new document on every main-frame load.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await page.EvaluateAsync("window.__cyvovelRecordingActive = true;");
                        await page.EvaluateAsync(RecordBundleScript);
                    }
                    catch (Exception exc)
                    {
                        _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to catch-up-inject the record bundle after a navigation");
                    }

                    if (_captureModeEnabled)
                    {
                        await ApplyCaptureModeAsync(page);
                    }
                });

                // Blank and browser-internal pages return before the suppression check, so they do
                // not consume a pending suppression.
                if (url == "about:blank" || IsInternalNewTabPageUrl(url))
                {
                    return; // blank tab / the browser's own new-tab page - not worth a step
                }

                // The pending URL is not compared with this one: the next reportable main-frame
                // navigation consumes the suppression whatever its URL or page.
                if (_pendingSuppressedNavigationUrl != null)
                {
                    // Example: armed at 0 s and consumed at 3 s suppresses the step; consumed at
                    // 12 s the flag is still cleared but the navigation is reported.
                    bool isFreshSuppression = _pendingSuppressedNavigationArmedAtUtc.HasValue
                        && DateTime.UtcNow - _pendingSuppressedNavigationArmedAtUtc.Value < PendingSuppressionExpiry;

                    _pendingSuppressedNavigationUrl = null;
                    _pendingSuppressedNavigationArmedAtUtc = null;

                    if (isFreshSuppression)
                    {
                        return;
                    }
                }

                // The page's current URL is reported rather than the URL in the CDP event.
                var fullUrl = page.Url;

                // Not awaited - the CDP callback must return promptly rather than block on the
                // screenshot and routing chain.
                _ = Task.Run(() => HandleGoToUrlAsync(page, fullUrl));
            };
        }

        /// <summary>
        /// Re-injects the record bundle and capture mode into every frame of every registered page
        /// on each tick until cancelled.
        /// </summary>
        private async Task RunBundlePollLoopAsync(CancellationToken cancellationToken)
        {
            // Each tick touches every registered page and every frame, so a frame whose injection
            // was missed or lost gets the bundle and current capture mode within about 300 ms.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Enumerating the ConcurrentDictionary keys is allowed while other code adds
                    // or removes pages; a page closed mid-tick just fails inside the try blocks.
                    foreach (var page in _tabIdByPage.Keys)
                    {
                        try
                        {
                            // Sets the flag on the page's main document first; failures are
                            // ignored and the frame loop below retries it for every frame anyway.
                            await page.EvaluateAsync("window.__cyvovelRecordingActive = true;");
                        }
                        catch
                        {
                        }
                        foreach (var frame in page.Frames)
                        {
                            try
                            {
                                await frame.EvaluateAsync("window.__cyvovelRecordingActive = true;");
                                await frame.EvaluateAsync(RecordBundleScript);
                                // The capture-mode script is sent every tick even when disabled,
                                // which also reapplies a disarm to frames that missed
                                // StopCaptureAsync.
                                await frame.EvaluateAsync(GetSetCaptureModeScript());
                            }
                            catch
                            {
                                // A frame can be torn down mid-evaluate (navigation, reload, detach) -
                                // benign: the next tick retries live frames.
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The outer catch keeps the loop alive if something outside the per-frame try
                    // blocks throws, such as reading page.Frames.
                    _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Bundle poll tick failed unexpectedly - continuing on the next tick");
                }

                try
                {
                    // Cancelling the token makes Task.Delay throw TaskCanceledException, ending
                    // the loop without waiting out the interval.
                    await Task.Delay(BundlePollInterval, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        private void HandleSapTcodeNavigation(IPage page, string url)
        {
            // Pages not registered as tabs are not tracked.
            if (!_tabIdByPage.TryGetValue(page, out var tabId))
            {
                return;
            }

            // A tcode found in the URL wins and is stored at once with the WebGUI type, without a
            // page probe.
            var extractedTcode = ExtractTcodeFromUrl(url);
            if (extractedTcode != null)
            {
                _sapTcodeByTabId[tabId] = (extractedTcode, "WebGUI");
                _sapSessionTabIds.Add(tabId);
                return;
            }

            // A WebGUI URL without a transaction parameter - resolve the tcode from the SAP runtime.
            if (url.Contains("/bc/gui/sap/its/webgui", StringComparison.OrdinalIgnoreCase))
            {
                _sapSessionTabIds.Add(tabId);
                _sapTcodeByTabId.Remove(tabId);
                _ = FetchAndCacheSapTcodeDisplayAsync(page, tabId, initialDelay: TimeSpan.FromMilliseconds(2000));
                return;
            }

            // A launchpad URL whose fragment identifies an app - resolve the tcode from the SAP runtime.
            int hashIndex = url.IndexOf('#');
            string fragment = hashIndex >= 0 ? url.Substring(hashIndex + 1) : string.Empty;
            // Example: a fragment such as "Object-display&/detail" contains "&/" and counts as a
            // launchpad app, probed after 1.5 seconds.
            bool isGenuineRealWorldLaunchPadJavascriptTileUrl = fragment.Contains("&/") || fragment.Contains("Action=") || fragment.Contains("sap-ui-tech-hint");
            if (isGenuineRealWorldLaunchPadJavascriptTileUrl)
            {
                _sapSessionTabIds.Add(tabId);
                _sapTcodeByTabId.Remove(tabId);
                _ = FetchAndCacheSapTcodeDisplayAsync(page, tabId, initialDelay: TimeSpan.FromMilliseconds(1500));
                return;
            }

            // Any other URL ends SAP tracking for the tab, so later events carry no tcode.
            _sapSessionTabIds.Remove(tabId);
            _sapTcodeByTabId.Remove(tabId);
        }

        private static string ExtractTcodeFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            string decodedUrl;
            try
            {
                // Decoding first lets an encoded parameter still match, for example
                // %7Etransaction=va01 becomes ~transaction=va01; a malformed escape keeps the raw
                // URL.
                decodedUrl = Uri.UnescapeDataString(url);
            }
            catch (UriFormatException)
            {
                decodedUrl = url;
            }

            var match = SapTcodeUrlPattern.Match(decodedUrl);
            if (!match.Success)
            {
                return null;
            }

            // Example: "?~transaction=va01 " yields "VA01"; the value is trimmed and upper-cased.
            return match.Groups[1].Value.Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Resolves an SAP app's transaction code and application type on a loaded page through the
        /// SAP UI5 runtime: the <c>NavTargetResolution</c> service's resolved URL is scanned for a
        /// <c>~transaction=</c> segment first, then the registered components' manifests for a Fiori
        /// registration id.
        /// </summary>
        private const string SapTransactionProbeScript = @"() => new Promise((resolve) => {
    function mapApplicationType(rawType) {
        switch (rawType) {
            case 'SAPUI5':
            case 'URL':
                return 'Fiori';
            case 'WDA':
                return 'WebDynpro';
            case 'GUI':
            case 'TR':
            case 'NWBC':
                return 'WebGUI';
            default:
                return 'Unknown';
        }
    }

    if (typeof sap === 'undefined' || !sap.ushell || !sap.ushell.Container) {
        resolve(null);
        return;
    }

    sap.ushell.Container.getServiceAsync('NavTargetResolution').then(function (navService) {
        navService.resolveHashFragment(window.location.hash).done(function (result) {
            if (!result) { resolve(null); return; }
            var appType = mapApplicationType(result.applicationType);
            if (result.url) {
                var decodedUrl = decodeURIComponent(result.url);
                var match = decodedUrl.match(/(?:~|%7e)transaction=([^&~%]+)/i);
                if (match) { resolve({ tcode: match[1].trim(), appType: appType }); return; }
            }
            try {
                var components = sap.ui.core.Component.registry.all();
                for (var id in components) {
                    var comp = components[id];
                    var manifest = comp.getManifest && comp.getManifest();
                    if (manifest && manifest['sap.app'] && manifest['sap.app'].type === 'application' &&
                        manifest['sap.fiori'] && manifest['sap.fiori'].registrationIds &&
                        manifest['sap.fiori'].registrationIds.length > 0) {
                        resolve({ tcode: manifest['sap.fiori'].registrationIds[0], appType: appType });
                        return;
                    }
                }
            } catch (e) { /* fall through */ }
            resolve(appType !== 'Unknown' ? { tcode: null, appType: appType } : null);
        }).fail(function () { resolve(null); });
    }).catch(function () { resolve(null); });
})";

        /// <summary>
        /// Best-effort <see cref="SapTransactionProbeScript"/> probe, retried a few times with a
        /// small delay while the app finishes loading. The cached entry is removed if every attempt fails.
        /// </summary>
        private async Task FetchAndCacheSapTcodeDisplayAsync(IPage page, int tabId, TimeSpan initialDelay)
        {
            var retryDelay = TimeSpan.FromMilliseconds(1500);
            // Fire-and-forget from HandleSapTcodeNavigation, so delays here do not hold up
            // navigation handling.
            await Task.Delay(initialDelay);

            // Four attempts spaced 1.5 s apart: with a 2 s initial delay the last attempt starts
            // about 6.5 s after the navigation, plus evaluation time.
            for (int attempt = 1; attempt <= 4; attempt++)
            {
                try
                {
                    var probed = await page.EvaluateAsync<JsonElement?>(SapTransactionProbeScript);
                    // The probe yields null when the SAP shell is missing or resolution fails;
                    // only an object result is read.
                    if (probed.HasValue && probed.Value.ValueKind == JsonValueKind.Object)
                    {
                        string tcode = probed.Value.TryGetProperty("tcode", out var tcodeProp) && tcodeProp.ValueKind == JsonValueKind.String
                            ? tcodeProp.GetString()
                            : null;
                        string appType = probed.Value.TryGetProperty("appType", out var appTypeProp) && appTypeProp.ValueKind == JsonValueKind.String
                            ? appTypeProp.GetString()
                            : null;
                        // A result with a null tcode but a known application type is still cached,
                        // so events can carry the type alone.
                        if (tcode != null || appType != null)
                        {
                            _sapTcodeByTabId[tabId] = (tcode, appType);
                            return;
                        }
                    }
                }
                catch (Exception exc)
                {
                    _logger.Warn(exc, CyvovelContext.WebRecorder, $"[PlaywrightRecording] SAP tcode probe attempt {attempt} failed");
                }

                if (attempt < 4)
                {
                    await Task.Delay(retryDelay);
                }
            }

            // Reached only when no attempt produced data; a failed probe leaves no stale tcode
            // from an earlier app in this tab.
            _sapTcodeByTabId.Remove(tabId);
        }

        private static bool IsInternalNewTabPageUrl(string url)
        {
            // Prefixes cover Chrome's internal and new-tab pages and Edge's internal pages;
            // matching ignores case.
            return url.StartsWith("chrome://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("chrome-search://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("edge://", StringComparison.OrdinalIgnoreCase);
        }

        private async Task<string> CaptureScreenshotBase64Async(IPage page)
        {
            if (page == null)
            {
                // An empty string, not null, means no screenshot throughout this class.
                return string.Empty;
            }

            try
            {
                // JPEG at quality 80 with a 5 second limit; only timeouts are caught, so other
                // failures reach the caller's catch.
                var screenshotBytes = await page.ScreenshotAsync(new PageScreenshotOptions
                {
                    Type = ScreenshotType.Jpeg,
                    Quality = 80,
                    Timeout = 5000
                });
                return Convert.ToBase64String(screenshotBytes);
            }
            catch (Exception exc) when (exc is System.TimeoutException || exc is Microsoft.Playwright.TimeoutException)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Screenshot capture timed out after 5s - continuing without one");
                return string.Empty;
            }
        }

        private async Task HandleGoToUrlAsync(IPage page, string url)
        {
            try
            {
                // A navigation in a tab other than the active one first reports the tab switch.
                await EnsureActiveTabAsync(page);

                try
                {
                    // Waits up to 5 seconds for the load event so the screenshot shows the new
                    // page; on timeout the step is still reported.
                    await page.WaitForLoadStateAsync(LoadState.Load, new PageWaitForLoadStateOptions { Timeout = 5000 });
                }
                catch (Exception exc) when (exc is System.TimeoutException || exc is Microsoft.Playwright.TimeoutException)
                {
                    _logger.Warn(CyvovelContext.WebRecorder, "[PlaywrightRecording] Page did not reach Load state within 5s after navigating to " + url + " - capturing a screenshot anyway");
                }

                var screenshotBase64 = await CaptureScreenshotBase64Async(page);
                // An unregistered page gives tab id 0, which matches no tab.
                int tabId = _tabIdByPage.TryGetValue(page, out var registeredTabId) ? registeredTabId : 0;
                // HashSet.Remove returns true only for the first navigation of a newly opened tab,
                // so OpenedTabId is non-zero once per new tab.
                int openedTabId = _tabsAwaitingFirstNavigation.Remove(tabId) ? tabId : 0;
                // With no cached SAP data the tuple stays default and both SAP fields are null.
                _sapTcodeByTabId.TryGetValue(tabId, out var sapInfo);

                _router.HandleAddGoToUrlInstruction(new AddGoToUrlInstructionRequest
                {
                    NewUrl = url,
                    TabId = tabId,
                    OpenedTabId = openedTabId,
                    CheckPageLoad = true,
                    Screenshot = screenshotBase64,
                    SapTcodeDisplay = sapInfo.tcode,
                    SapAppType = sapInfo.appType
                });
            }
            catch (Exception exc)
            {
                _logger.Error(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to handle navigation event");
            }
        }

        private void OnConsoleMessage(object sender, IConsoleMessage message)
        {
            // The console type is kept in the line, for example "console.error: ...", followed by
            // the message text.
            AppendBundleLog("console." + message.Type + ": " + message.Text, message.Page?.Url);
        }

        private void OnWebError(object sender, IWebError error)
        {
            AppendBundleLog("pageerror: " + error.Error, error.Page?.Url);
        }

        private void AppendBundleLog(string line, string url)
        {
            string urlSuffix = string.IsNullOrEmpty(url) ? string.Empty : " [" + url + "]";
            // Local time in round-trip format leads each line, then the page URL in brackets when
            // one is known.
            _bundleLog.Enqueue($"[{DateTime.Now:O}]{urlSuffix} {line}");

            // Each enqueue over the limit removes the oldest line; with 5001 lines buffered one is
            // dropped, leaving 5000.
            while (_bundleLog.Count > MaxBufferedBundleLogLines && _bundleLog.TryDequeue(out _))
            {
            }
        }

        /// <summary>
        /// Appends the buffered page output to the service worker log file; keeps it buffered while
        /// that path is not set yet.
        /// </summary>
        public void FlushBundleLog()
        {
            if (_bundleLog.IsEmpty)
            {
                return;
            }

            // The path comes from a shared singleton and may be empty early on; the buffer then
            // keeps growing up to its cap until a later flush.
            string logFilePath = CyvovelAutomationDirectories.GetInstance().ServiceWorkerLogFilePath;
            if (string.IsNullOrWhiteSpace(logFilePath))
            {
                _logger.Debug(CyvovelContext.WebRecorder, "[PlaywrightRecording] Service worker log path is not set yet; keeping bundle output buffered.");
                return;
            }

            try
            {
                // Opens the file in append mode; the header and every buffered line go out in one
                // write, and lines enqueued meanwhile may also be written.
                using (var writer = new StreamWriter(logFilePath, true))
                {
                    if (!_bundleLogHeaderWritten)
                    {
                        writer.WriteLine("=== cyvovel-record-bundle.js log (Playwright engine, no extension) - written by PlaywrightRecordingSession in place of the extension background script ===");
                        _bundleLogHeaderWritten = true;
                    }

                    while (_bundleLog.TryDequeue(out var bufferedLine))
                    {
                        writer.WriteLine(bufferedLine);
                    }
                }
            }
            catch (Exception exc)
            {
                // On a write failure lines already dequeued are lost; the rest stay buffered for
                // the next flush.
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to write the record bundle log");
            }
        }

        public async ValueTask DisposeAsync()
        {
            // The poll loop is stopped first so it no longer evaluates in pages while handlers and
            // sessions are being removed.
            _bundlePollCts?.Cancel();
            if (_bundlePollTask != null)
            {
                try
                {
                    // Waits at most 2 seconds; a timeout or an exception from the loop is ignored
                    // so cleanup always continues.
                    await _bundlePollTask.WaitAsync(TimeSpan.FromSeconds(2));
                }
                catch
                {
                }
            }

            // Flushed before the provider's log callback is cleared, so buffered output is written
            // while the session still owns it.
            FlushBundleLog();
            // Clearing both callbacks stops the shared provider from calling into this disposed
            // session; no call here closes the context or its pages.
            await _browserProvider.SetRecordingActiveAsync(false);
            _browserProvider.OnRecordEvent = null;
            _browserProvider.OnRecordLog = null;

            if (_context != null)
            {
                _context.Console -= OnConsoleMessage;
                _context.WebError -= OnWebError;
                if (_contextPageHandler != null)
                {
                    _context.Page -= _contextPageHandler;
                }
            }

            _logger.Debug(CyvovelContext.WebRecorder, $"[PlaywrightRecording] DisposeAsync cleanup: unsubscribing {_frameNavigatedHandlerByPage.Count} FrameNavigated handler(s), detaching {_navigationCdpSessionByPage.Count} CDP session(s)");

            // Each handler is removed from its own page; a page already closed may throw, which is
            // logged and skipped.
            foreach (var (handledPage, handler) in _frameNavigatedHandlerByPage)
            {
                try
                {
                    handledPage.FrameNavigated -= handler;
                }
                catch (Exception exc)
                {
                    _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] DisposeAsync: failed to unsubscribe FrameNavigated handler for page.Url=" + SafeUrl(handledPage));
                }
            }
            _frameNavigatedHandlerByPage.Clear();

            foreach (var (cdpPage, cdpSession) in _navigationCdpSessionByPage)
            {
                try
                {
                    // Detaching the session ends its frameRequestedNavigation and frameNavigated
                    // callbacks for that page.
                    await cdpSession.DetachAsync();
                }
                catch (Exception exc)
                {
                    _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] DisposeAsync: failed to detach CDP session for page.Url=" + SafeUrl(cdpPage));
                }
            }
            _navigationCdpSessionByPage.Clear();

            // Also set on the dispose path in case the context never closed.
            IsActive = false;
        }

        /// <summary>
        /// Completes a record bundle event (screenshot, tab id, SAP tcode, opened tab) and routes it
        /// to the matching <see cref="_router"/> handler.
        /// </summary>
        private async Task RouteEventAsync(IPage sourcePage, string rawJson)
        {
            try
            {
                JObject envelope = JObject.Parse(rawJson);
                var messageType = envelope["messageType"]?.ToString();
                var content = envelope["content"] as JObject;

                // An event without a screenshot takes the stored PrepareScreenshot image once,
                // whatever its type; with none stored a fresh screenshot of the source page is
                // taken.
                if (content != null && string.IsNullOrEmpty(content["screenshot"]?.ToString()))
                {
                    var screenshot = _pendingClickScreenshotBase64;
                    _pendingClickScreenshotBase64 = null;
                    if (string.IsNullOrEmpty(screenshot))
                    {
                        screenshot = await CaptureScreenshotBase64Async(sourcePage);
                    }
                    content["screenshot"] = screenshot;
                }

                // The tab id is added only for registered pages; the SAP fields are added only
                // while the tab is tracked as SAP and has cached data.
                if (content != null && sourcePage != null && _tabIdByPage.TryGetValue(sourcePage, out var tabId))
                {
                    content["tabId"] = tabId;
                    if (_sapSessionTabIds.Contains(tabId) && _sapTcodeByTabId.TryGetValue(tabId, out var sapInfo))
                    {
                        content["sapTcodeDisplay"] = sapInfo.tcode;
                        content["sapAppType"] = sapInfo.appType;
                    }
                }

                // Only clicks and option selections consume the opened-tab attribution; other
                // event types leave it pending.
                if (content != null
                    && (messageType == "ElementClicked" || messageType == "OptionSelected")
                    && _pendingClickOpenedTabId.HasValue)
                {
                    content["openedTabId"] = _pendingClickOpenedTabId.Value;
                    _pendingClickOpenedTabId = null;
                }

                // Each known message type maps to one router handler; an unknown type is logged
                // and dropped, and any exception here is caught below.
                switch (messageType)
                {
                    case "ElementClicked":
                        _router.HandleElementClicked(content.ToObject<ChromeEventDetails>());
                        return;
                    case "OptionSelected":
                        _router.HandleOptionSelected(content.ToObject<ChromeEventDetails>());
                        return;
                    case "KeyboardPressed":
                        _router.HandleKeyboardPressed(content.ToObject<ChromeEventDetails>());
                        return;
                    case "EditableElementValueChanged":
                        _router.HandleEditableElementValueChanged(content.ToObject<ChromeEventDetails>());
                        return;
                    case "DialogConfirm":
                        _router.HandleDialogConfirm(content.ToObject<ConfirmMessageInstructionRequest>());
                        return;
                    case "CaptureElement":
                        _router.HandleCaptureElement(content.ToObject<ChromeEventDetails>());
                        return;
                    default:
                        _logger.Warn(CyvovelContext.WebRecorder, "[PlaywrightRecording] Unknown messageType from record bundle: " + messageType);
                        return;
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to route event from record bundle");
            }
        }

        private static string LoadRecordBundleScript()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The resource name must match exactly; a missing resource throws from this static
            // initializer, so the first use of the class fails with a TypeInitializationException.
            using (var stream = assembly.GetManifestResourceStream("cyvovel-record-bundle.js")
                ?? throw new InvalidOperationException("Embedded resource 'cyvovel-record-bundle.js' not found."))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private static void DeleteBrowserProcessMarker()
        {
            try
            {
                // File.Delete does not throw when the file is missing; other failures are logged.
                File.Delete(BrowserProcessMarkerPath);
            }
            catch (Exception exc)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to delete the browser process marker file");
            }
        }

        /// <summary>
        /// Returns the process id recorded in the browser process marker file when that process is
        /// still a running Chrome/Edge with the recorded start time; otherwise removes a stale
        /// marker and returns <c>null</c>.
        /// </summary>
        public static int? TryGetOrphanedBrowserProcessId()
        {
            try
            {
                if (!File.Exists(BrowserProcessMarkerPath))
                {
                    return null;
                }

                // Expected format is "processId,startTimeTicks", for example "4321,5000"; anything
                // else deletes the marker.
                var markerParts = File.ReadAllText(BrowserProcessMarkerPath).Split(',');
                if (markerParts.Length != 2
                    || !int.TryParse(markerParts[0], out var processId)
                    || !long.TryParse(markerParts[1], out var startTimeTicks))
                {
                    DeleteBrowserProcessMarker();
                    return null;
                }

                // GetProcessById throws ArgumentException when no process has that id, which the
                // catch below treats as a stale marker.
                var process = Process.GetProcessById(processId);
                bool isBrowserProcess = string.Equals(process.ProcessName, "chrome", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(process.ProcessName, "msedge", StringComparison.OrdinalIgnoreCase);
                // Comparing start times rules out a reused process id: a Chrome process with the
                // same id but a different start time is not the recorded browser.
                if (!isBrowserProcess || process.StartTime.Ticks != startTimeTicks)
                {
                    DeleteBrowserProcessMarker();
                    return null;
                }

                return processId;
            }
            catch (ArgumentException)
            {
                DeleteBrowserProcessMarker();
                return null;
            }
            catch (Exception exc)
            {
                _logger.Warn(exc, CyvovelContext.WebRecorder, "[PlaywrightRecording] Failed to check the browser process marker file - assuming no orphaned browser");
                return null;
            }
        }
    }
}
