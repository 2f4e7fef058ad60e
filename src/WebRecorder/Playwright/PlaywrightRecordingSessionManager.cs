using System;
using System.Threading.Tasks;
using NLog;
using WeltaRa.Interfaces;
using WeltaRa.Log;
using PlayerLogic.WebPlayer.Playwright;

namespace WebRecorder.Playwright
{
    /// <summary>
    /// Manages one recording session over a browser shared through PlaywrightBrowserProvider.
    /// </summary>
    public interface IPlaywrightRecordingSessionManager
    {
        Task StartAsync(string startingUrl, bool shouldNavigateToStartingUrl);
        Task StopAsync();
        /// <summary>
        /// Starts a session first when none is active.
        /// </summary>
        Task StartCaptureAsync(bool isValidateExistType);
        Task StopCaptureAsync();
        void FlushBundleLog();
    }

    /// <summary>
    /// Result of probing the active recording session's bundle responsiveness on demand
    /// (i.e. right before <see cref="PlaywrightRecordingSessionManager"/> would resume it) -
    /// distinguishes a browser object that is still attached but whose page was *confirmed* closed (safe to drop and relaunch) from one that
    /// is still attached but unresponsive sitting silent for any other reason (the page may simply
    /// still be open and working) - that second case is surfaced to the caller as an error
    /// rather than destroying a recording the user could still be using.
    /// </summary>
    public enum BundleResponsiveness
    {
        Responsive,
        TargetClosed,
        Unresponsive
    }

    /// <summary>
    /// Holds at most one recording session, and each replacement disposes the old one first.
    /// </summary>
    public class PlaywrightRecordingSessionManager : IPlaywrightRecordingSessionManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IPlayerSettingsProvider _playerSettingsProvider;
        private readonly PlaywrightBrowserProvider _browserProvider;
        private PlaywrightRecordingSession? _currentSession;

        public PlaywrightRecordingSessionManager(
            IPlayerSettingsProvider playerSettingsProvider,
            PlaywrightBrowserProvider browserProvider)
        {
            _playerSettingsProvider = playerSettingsProvider;
            _browserProvider = browserProvider;
        }

        /// <summary>
        /// Outcomes: a responsive active session is resumed; a session whose page is confirmed
        /// closed, or one no longer active, is disposed and replaced; an unresponsive session or a
        /// leftover browser from an earlier process throws InvalidOperationException.
        /// </summary>
        public async Task StartAsync(string startingUrl, bool shouldNavigateToStartingUrl)
        {
            // Snapshot whether we had no session at all on entry, before the blocks below
            // can drop the current one.
            var hadNoSessionAtAllOnEntry = _currentSession == null;

            // An active session already exists: probe its recording bundle and resume it
            // if it still responds.
            if (_currentSession != null && _currentSession.IsActive)
            {
                var responsiveness = await _currentSession.CheckBundleResponsivenessAsync();
                if (responsiveness == BundleResponsiveness.Responsive)
                {
                    _logger.Info(LogCyvovelContext.TestRecorder, "[PlaywrightRecording] StartAsync called with an existing active session - resuming it instead of relaunching");
                    await _currentSession.ResumeAsync(startingUrl, shouldNavigateToStartingUrl);
                    return;
                }

                if (responsiveness == BundleResponsiveness.TargetClosed)
                {
                    // Confirmed-dead page - treat the same as having no session at all: drop it after
                    // disposing and fall through to launch a fresh one, instead of sticking on the stale object.
                    _logger.Warn(LogCyvovelContext.TestRecorder, "[PlaywrightRecording] StartAsync found a stale active session whose tracked page is confirmed closed - disposing it and launching a fresh one (reusing the still-connected shared browser) instead of forcing an app restart");
                    await _currentSession.DisposeAsync();
                    _currentSession = null;
                }
                else
                {
                    // Unknown failure (not confirmed closed): the browser object is still attached and
                    // the page may simply still be open and working - do NOT destroy it or fall
                    // through to launching a brand-new browser on top of it; surface the broken state instead.
                    _logger.Error(LogCyvovelContext.TestRecorder, "[PlaywrightRecording] StartAsync found an active session but its recording bundle is not responding (page still open, not confirmed closed) - failing instead of silently resuming a broken session or opening an unwanted second browser");
                    throw new InvalidOperationException("The existing recording browser is open but not responding. Close it and try starting the recording again.");
                }
            }

            // Reached with a session only when it exists but IsActive is false; the TargetClosed
            // branch has already cleared its session and the Unresponsive branch has thrown.
            if (_currentSession != null)
            {
                _logger.Warn(LogCyvovelContext.TestRecorder, "[PlaywrightRecording] StartAsync called with a stale (no longer active) session - disposing it first");
                await _currentSession.DisposeAsync();
                _currentSession = null;
            }

            // No in-memory session and the shared browser was not started by this process, but a
            // recording browser from a previous app process may still be running - fail rather
            // than opening a second browser next to it.
            if (hadNoSessionAtAllOnEntry && !_browserProvider.IsStarted)
            {
                // The orphan check runs only when there was no session on entry; a session dropped
                // above as stale or closed came from this process, so the leftover-browser check
                // is skipped for it.
                var orphanedPid = PlaywrightRecordingSession.TryGetOrphanedBrowserProcessId();
                if (orphanedPid.HasValue)
                {
                    _logger.Error(LogCyvovelContext.TestRecorder, $"[PlaywrightRecording] Found a recording browser (pid={orphanedPid}) still running from a previous app process - failing instead of opening a second browser");
                    throw new InvalidOperationException("A previous recording browser is still open from before the app restarted. Close it and try starting the recording again.");
                }
            }

            // A new session is assigned to _currentSession only after its StartAsync completes, so
            // a launch that throws leaves the manager with no session and the next call takes the
            // no-session path.
            var session = new PlaywrightRecordingSession(new PlaywrightRecordingEventRouter(isPlaywright: true), _playerSettingsProvider, _browserProvider);
            await session.StartAsync(startingUrl, shouldNavigateToStartingUrl);
            _currentSession = session;
        }

        /// <summary>
        /// Stopping is a no-op: the session is kept so a later StartAsync or StartCaptureAsync can
        /// probe and resume it.
        /// </summary>
        public Task StopAsync()
        {
            return Task.CompletedTask;
        }

        public async Task StartCaptureAsync(bool isValidateExistType)
        {
            // When no active session exists, this starts one with an empty URL and no navigation,
            // so capture attaches without moving the page.
            if (_currentSession == null || !_currentSession.IsActive)
            {
                _logger.Info(LogCyvovelContext.TestRecorder, "[PlaywrightRecording] StartCaptureAsync called with no active session - attaching one to the open browser");
                await StartAsync(string.Empty, false);
            }
            // The null-forgiving operator relies on StartAsync either assigning _currentSession or
            // throwing; a failed start never reaches this line.
            await _currentSession!.StartCaptureAsync(isValidateExistType);
        }

        public async Task StopCaptureAsync()
        {
            // Stopping capture without a session does nothing, so callers need no guard of their
            // own.
            if (_currentSession == null)
            {
                return;
            }
            await _currentSession.StopCaptureAsync();
        }

        public void FlushBundleLog()
        {
            // Does nothing when there is no session.
            _currentSession?.FlushBundleLog();
        }

    }
}
