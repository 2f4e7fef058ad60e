/*
 * Exposes HTTP endpoints that start and stop recording sessions and element capture for web or SAP
 * GUI applications. StartRecord registers a timed operation, applies per-request browser settings,
 * initializes the driver if needed, then starts the recorder and, for web recording, either a
 * Playwright session or a Selenium integrator plus Chrome extension notification. Exceptions are
 * mapped to specific error codes. Every exit after the operation ID is created disposes that
 * operation. The web backend is chosen on every call by consulting the playback engine resolver,
 * so start and stop only pair up if the resolver answers the same way both times.
 */
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using NLog;
using WeltaRa.Log;
using Cyvovel.Player.DTOs;
using Cyvovel.Player.Plugins;
using TelraVan;
using TelraVan.Player;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.Player.PlayableScript;
using PlatformConnector;
using PlatformConnector.Chrome;
using Microsoft.Extensions.DependencyInjection;
using WeltaRa;
using WeltaRa.Data.Enums;
using PlayerLogic.DataTypes.Exceptions;
using PlayerLogic.DataTypes.WebPlayer.SeleniumProcess.Settings;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.WebPlayer;
using WeltaRa.Utils.Http;
using WeltaRa.Utils.win;
using WeltaRa;
using Cyvovel.SapGui.Interfaces;
using WeltaRa.Interfaces;
using PlayerLogic;
using WebRecorder.Playwright;

namespace Cyvovel.Player.Controllers;

/// <summary>
/// Each action talks to the recorder and to one backend: the SAP GUI player, the Playwright session
/// manager, or the Chrome extension helper.
/// </summary>
public class RecordingController : CyvovelControllerBase
{
    private readonly IRecorderLogic _recorderLogic;
    private readonly IOperationExecuteManager _operationExecuteManager;
    private readonly IPlayRunner _playRunner;
    private readonly IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
    /// <summary>
    /// Held as the concrete type; the cast in the constructor throws InvalidCastException if a
    /// different IChromeEventHandlerHelper implementation is injected.
    /// </summary>
    private readonly ChromeEventHandlerHelper _chromeEventHandlerHelper;
    private readonly ISapGuiPlayer _sapGuiPlayer;
    private readonly IPlayerSettingsProvider _playerSettingsProvider;
    private readonly IPlaybackEngineResolver _playbackEngineResolver;
    private readonly IPlaywrightRecordingSessionManager _playwrightRecordingSessionManager;

    public RecordingController(IRecorderLogic recorderLogic, IOperationExecuteManager operationExecuteManager, IPlayRunner playRunner, IWebAutomationIntegratorsRepository webAutomationIntegratorsRepository, IChromeEventHandlerHelper chromeEventHandlerHelper,
        ISapGuiPlayer sapGuiPlayer, IPlayerSettingsProvider playerSettingsProvider, IPlaybackEngineResolver playbackEngineResolver, IPlaywrightRecordingSessionManager playwrightRecordingSessionManager)
    {
        _recorderLogic = recorderLogic;
        _operationExecuteManager = operationExecuteManager;
        _playRunner = playRunner;
        _webAutomationIntegratorsRepository = webAutomationIntegratorsRepository;
        _chromeEventHandlerHelper = (ChromeEventHandlerHelper)chromeEventHandlerHelper;
        _sapGuiPlayer = sapGuiPlayer;
        _playerSettingsProvider = playerSettingsProvider;
        _playbackEngineResolver = playbackEngineResolver;
        _playwrightRecordingSessionManager = playwrightRecordingSessionManager;
    }

    /// <summary>
    /// Exact, case-sensitive match on the WEB enum name, combined with a fresh engine resolution on
    /// each call; any other app, such as SAP_GUI, always yields false.
    /// </summary>
    private bool ShouldUsePlaywrightRecording(string recordApp) => recordApp == RecordingSystemType.WEB.ToString() && _playbackEngineResolver.Resolve() == PlaybackEngineKind.Playwright;

    [HttpPost("startRecord")]
    public async Task<ActionResult> StartRecord([FromBody] StartRecordDto startRecordDto)
    {
        // Stays empty until an operation is registered, so the catch and finally blocks can tell
        // whether there is anything to dispose.
        string operationId = string.Empty;
        // Declared outside the first try so the integrator lookup in the second try can reuse the
        // same operation's token.
        CancellationToken ct = default;
        try
        {
            // A negative value means the timeout could not be read from the request, and
            // timeoutError carries the reason; no operation exists yet, so nothing needs
            // disposing.
            var timeout = HttpUtils.GetTimeout(Request, out var timeoutError);
            if (timeout < 0)
            {
                Logger.Error(LogCyvovelContext.Player, $"{nameof(StartRecord)} ended with error: {timeoutError}");

                return BadRequest(timeoutError);
            }

            // Create new Operation ID
            operationId = Guid.NewGuid().ToString();

            _operationExecuteManager.StartExecute(operationId, timeout);

            // This token is passed to driver init and integrator lookup, tying them to this
            // operation's lifetime.
            ct = _operationExecuteManager.GetCancellationToken(operationId);

            // Settings from the request are pushed first, ahead of driver init and integrator
            // creation further down.
            _playerSettingsProvider.UpdateUseChromeForTesting(startRecordDto.UseChromeForTesting);
            _playerSettingsProvider.UpdateUseBiDi(startRecordDto.UseBiDi);
            _playerSettingsProvider.UpdateUseBiDiChrome(startRecordDto.UseBiDiChrome);
            _playerSettingsProvider.UpdateUseBiDiEdge(startRecordDto.UseBiDiEdge);
            _playerSettingsProvider.UpdateWebPlayerBrowser(startRecordDto.ExecutingBrowser);
            // Driver init runs only when no Selenium driver is installed.
            if (!WebContext.IsSeleniumDriverInstalled())
            {
                await _playRunner.Init(_activePlugins.Value, ct);
            }
        }
        catch (Exception ex)
        {
            // The ID is still empty if the failure happened before the GUID was assigned, for
            // example inside GetTimeout.
            if (!string.IsNullOrEmpty(operationId))
            {
                _operationExecuteManager.DisposeExecution(operationId);
            }

            // Any failure in this block, including the settings updates, is reported as a driver
            // init failure.
            Logger.Fatal(ex, LogCyvovelContext.Player, "Failed to InitSeleniumDriver");
            return BadRequest("Failed to Init Selenium Driver");
        }

        if (!_webAutomationIntegratorsRepository.HasChromiumBrowserInstalled())
        {
            // This return happens outside the later try/finally, so the operation must be disposed
            // here explicitly.
            _operationExecuteManager.DisposeExecution(operationId);
            Logger.Info(LogCyvovelContext.Player, "No Chromium browser installed on the machine.");
            return BadRequest(InstructionExecutePluginResult.BuildErrorResult("Error no chromium installed", ErrorCodes.NoChromiumBrowserInstalled));
        }

        _webAutomationIntegratorsRepository.SetIsFromAgent(false);
        try
        {
            // A non-success status does not throw. It flows through to the JSON result below, and
            // queues are initialized only on Success.
            var startRecordingStatus = _recorderLogic.StartRecord(startRecordDto.RecordApp, startRecordDto.DateFormat, startRecordDto.UseAiAsRecordingFallback);
            if (startRecordingStatus == StartRecordingStatus.Success)
            {
                _recorderLogic.InitQueues();
            }

            // Web follow-up work runs only after the recorder itself started successfully.
            if (startRecordDto.RecordApp == RecordingSystemType.WEB.ToString() && startRecordingStatus == StartRecordingStatus.Success)
            {
                if (ShouldUsePlaywrightRecording(startRecordDto.RecordApp))
                {
                    await _playwrightRecordingSessionManager.StartAsync(startRecordDto.StartingUrl, startRecordDto.ShouldNavigateToStartingUrl);
                }
                else
                {
                    // The returned integrator is discarded; the call is made so an integrator
                    // exists, and it is told whether Selenium is already running.
                    var isSeleniumStarted = _webAutomationIntegratorsRepository.IsSeleniumIntegratorStarted();
                    await _webAutomationIntegratorsRepository.GetIntegrator(new PlayableScriptWebInstruction(), isSeleniumStarted, ct);

                    var chromeExtensionStatus = _chromeEventHandlerHelper.NotifyRecordingStarted(startRecordDto.StartingUrl, startRecordDto.ShouldNavigateToStartingUrl);
                    if (chromeExtensionStatus != ChromeExtensionStatus.Success)
                    {
                        const string errorMessage = "Failed to initate chrome extension";
                        var resultInitate = InstructionExecuteResult.BuildStartRecordStatusResult(startRecordingStatus == StartRecordingStatus.WebControlNotInstalled, errorMessage, StartRecordingStatus.WebControlNotInstalled);
                        Logger.Debug(LogCyvovelContext.Player, "Extension init failed");
                        // An extension failure returns HTTP 200 with a failure payload rather than
                        // BadRequest.
                        return new JsonResult(resultInitate);
                    }
                }
            }

            Logger.Debug(LogCyvovelContext.Player, $"StartRecordingStatus: {startRecordingStatus}");
            // The success flag is true only for Success. For example, WebControlNotInstalled
            // yields a failure result carrying that status, still as HTTP 200.
            var modifiedResult = InstructionExecuteResult.BuildStartRecordStatusResult(startRecordingStatus == StartRecordingStatus.Success, "Error start recording", startRecordingStatus);
            return new JsonResult(modifiedResult);
        }
        catch (ExtensionNotInstalledException ex)
        {
            // Precedence is Chrome forced sign-in, then generic forced sign-in, then policy block,
            // and otherwise a plain not-installed error.
            var errorCode = ex.IsBrowserSigninForcedChrome ? ErrorCodes.BrowserSigninForcedChrome
                : ex.IsBrowserSigninForced ? ErrorCodes.BrowserSigninForced
                : ex.IsBlockedByPolicy ? ErrorCodes.ExtensionBlockedByPolicy
                : ErrorCodes.ExtensionNotInstalled;
            // Stays null for the plain not-installed case. Otherwise it holds three "true"/"false"
            // flags in a fixed order that the caller must read by position.
            string[] details = null;
            if (ex.IsBrowserSigninForced || ex.IsBrowserSigninForcedChrome)
            {
                details =
                [
                    ex.HasCyvovelDir ? "true" : "false",
                    ex.HasForcelist ? "true" : "false",
                    ex.HasBlockAll ? "true" : "false"
                ];
            }
            else if (ex.IsBlockedByPolicy)
            {
                details =
                [
                    ex.HasAllowlist ? "true" : "false",
                    ex.HasCyvovelDir ? "true" : "false",
                    ex.HasExtensionInProfile ? "true" : "false"
                ];
            }

            var extensionError = InstructionExecutePluginResult.BuildErrorResult("Extension not installed", errorCode, details);
            return BadRequest(extensionError);
        }
        catch (CannotEvaluateExtensionInstalledException)
        {
            var extensionError = InstructionExecutePluginResult.BuildErrorResult("Could not evaluate if extension is installed", ErrorCodes.CouldNotEvaluateExtensionInstalled);
            return BadRequest(extensionError);
        }
        catch (DevToolsDisabledByPolicyException)
        {
            var extensionError = InstructionExecutePluginResult.BuildErrorResult("DevTools is disabled by policy", ErrorCodes.DevToolsDisabledByPolicy);
            return BadRequest(extensionError);
        }
        catch (DriverVersionMismatchException ex)
        {
            // "unknown" is used when the exception carries no driver path.
            string[] details = [ex.ActualDriverPath ?? "unknown"];
            var versionError = InstructionExecutePluginResult.BuildErrorResult("Driver version mismatch", ErrorCodes.DriverVersionMismatch, details);
            return BadRequest(versionError);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, LogCyvovelContext.Player, "Error start recording");
            // Any other failure is reported under the Selenium init error code, whatever its
            // cause.
            var startRecError = InstructionExecutePluginResult.BuildErrorResult("Error start recording", ErrorCodes.SeleniumInitFailed);
            return BadRequest(startRecError);
        }
        finally
        {
            // This runs after every return in the try and catch blocks above, so the operation
            // registered for this request never outlives it.
            if (!string.IsNullOrEmpty(operationId))
            {
                _operationExecuteManager.DisposeExecution(operationId);
            }
        }
    }

    [HttpPost("stopRecord")]
    public async Task<ActionResult> StopRecord([FromBody] StopRecordDto stopRecordDto)
    {
        // The recorder is stopped first for every app type. There is no try block here, so an
        // exception propagates to the caller.
        _recorderLogic.StopRecord(stopRecordDto.RecordApp);
        if (stopRecordDto.RecordApp == RecordingSystemType.WEB.ToString())
        {
            if (ShouldUsePlaywrightRecording(stopRecordDto.RecordApp))
            {
                await _playwrightRecordingSessionManager.StopAsync();
            }
            else
            {
                // An extension failure is only logged; the endpoint still returns Ok.
                var chromeExtensionStatus = _chromeEventHandlerHelper.NotifyRecordingStopped();
                if (chromeExtensionStatus != ChromeExtensionStatus.Success)
                {
                    Logger.Error(LogCyvovelContext.Player, "Stopping chrome extension failed");
                }
            }
        }

        return Ok();
    }

    [HttpPost("startCapture")]
    public async Task<ActionResult> StartCapture([FromBody] CaptureDto captureDto)
    {
        try
        {
            if (captureDto.RecordApp == RecordingSystemType.SAP_GUI.ToString())
            {
                // SAP capture returns early. InitQueues is handed over as a callback instead of
                // being called here.
                if (_sapGuiPlayer.StartCapture(_recorderLogic.InitQueues))
                {
                    return Ok();
                }
                else
                {
                    return BadRequest();
                }
            }
            // Defaults to Success so the Playwright path, which reports no status, continues to
            // window focus and recorder start.
            var chromeExtensionStatus = ChromeExtensionStatus.Success;
            if (ShouldUsePlaywrightRecording(captureDto.RecordApp))
            {
                await _playwrightRecordingSessionManager.StartCaptureAsync(captureDto.IsValidateExistType);
            }
            else
            {
                chromeExtensionStatus = _chromeEventHandlerHelper.NotifyCaptureElementStarted(captureDto.IsValidateExistType);
            }
            
            if (chromeExtensionStatus == ChromeExtensionStatus.Success)
            {
                // The window is focused before the queues are reset and recording starts; this is
                // a direct method call, not an HTTP round trip.
                await FocusOnApplicationWindow(new FocusWindowDto
                {
                    RecordApp = captureDto.RecordApp
                });
                _recorderLogic.InitQueues();
                // Capture restarts the recorder with an empty date format, and its status is
                // ignored.
                _recorderLogic.StartRecord(captureDto.RecordApp, string.Empty);

                return Ok();
            }
            else
            {
                return BadRequest();
            }
        }
        catch (Exception ex)
        {
            // Every failure, including focus or recorder errors, becomes an empty BadRequest after
            // logging.
            Logger.Error(ex, LogCyvovelContext.Player, StartRecordErrorMessage);

            return BadRequest();
        }
    }

    [HttpPost("stopCapture")]
    public async Task<ActionResult> StopCapture([FromBody] CaptureDto captureDto)
    {
        // The recorder is stopped before the backend, mirroring StopRecord.
        _recorderLogic.StopRecord(captureDto.RecordApp);
        if (captureDto.RecordApp == RecordingSystemType.SAP_GUI.ToString())
        {
            _sapGuiPlayer.StopCapture();
        }
        else if (ShouldUsePlaywrightRecording(captureDto.RecordApp))
        {
            await _playwrightRecordingSessionManager.StopCaptureAsync();
        }
        else
        {
            _chromeEventHandlerHelper.NotifyCaptureElementStopped();
        }

        // Focus returns to the ScriptBuilder application window whichever branch ran.
        await WinUtils.FocusOnMainWindowOfApplication("ScriptBuilder");

        return Ok();
    }

    [HttpPost("focusOnApplicationWindow")]
    public async Task FocusOnApplicationWindow(FocusWindowDto focusWindowDto)
    {
        // Only SAP_GUI gets SAP focusing; every other app, web included, takes the browser branch.
        if (focusWindowDto.RecordApp == RecordingSystemType.SAP_GUI.ToString())
        {
            _sapGuiPlayer.FocusSapWindow();
        }
        else 
        {
            var isSeleniumIntegratorStarted = _webAutomationIntegratorsRepository.IsSeleniumIntegratorStarted();
            // With no Selenium integrator running, the method returns without focusing anything or
            // raising an error.
            if (!isSeleniumIntegratorStarted)
            {
                return;
            }

            // The true argument is passed as is to integrator lookup, and the resulting Chrome or
            // Edge integrator brings its driver window forward.
            var integrator = await _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegrator(true);
            await integrator.FocusOnWebDriverWindow();
        }
    }

}
