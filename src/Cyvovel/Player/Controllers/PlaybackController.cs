/*
 * Exposes HTTP endpoints that take serialized playback instructions and expressions from a client,
 * run them and answer with JSON results. For an instruction, the endpoint parses it, registers an
 * execution under the instruction's Uid with a timeout and gets that execution's cancellation
 * token. It then runs a pre-step and hands the instruction to the private generic PlayInstruction,
 * which sends it either to the SAP GUI player or to the general instruction player. Because
 * executions are keyed by Uid in the shared execute manager, a separate stopPlayInstruction
 * request can cancel a running play request. The catch blocks use the same manager to tell a user
 * cancellation from a timeout. Each registered execution is disposed in a finally block, and every
 * failure path becomes an InstructionExecuteResult error built by CreateJsonErrorResponse.
 */
using Microsoft.AspNetCore.Mvc;
using CyvovelAI.Interfaces;
using Newtonsoft.Json;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.Interfaces;
using WeltaRa.Log;
using WeltaRa.Utils.Http;
using Cyvovel.SapGui.Interfaces;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.Commands;
using TelraVan.Player.PlayableScript;
using EvleVio.Localization;
using TelraVan.Player.Expression;
using TelraVan.Utils;
using TelraVan.WebRecorder;
using PlatformConnector.Chrome;
using PlayerLogic;
using PlayerLogic.DataTypes.Exceptions;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.Sap;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebPlayer;
using PlayerLogic.WebPlayer.ConvertVideoSmartReport.Interfaces;
using WeltaRa.Utils.Task;

namespace Cyvovel.Player.Controllers
{
    /// <summary>
    /// Keeps no per-request state in fields; everything about a running instruction lives in the
    /// execute manager under the instruction Uid, which is how the play, stop and skip endpoints
    /// reach the same execution.
    /// </summary>
    public class PlaybackController : CyvovelControllerBase
    {
        /// <summary>
        /// Tracks executions by Uid: StartExecute with a timeout, GetCancellationToken,
        /// CancelExecution, IsExecutionCancelledByUser and DisposeExecution.
        /// </summary>
        private readonly IInstructionExecuteManager _instructionExecuteManager;
        private readonly IInstructionPlayer _instructionPlayer;
        private readonly IPlayRunner _playRunner;
        private readonly IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
        private readonly ChromeEventHandlerHelper _chromeEventHandlerHelper;
        private readonly ISapGuiPlayer _sapGuiPlayer;
        private readonly IUserAiAccessLevel _userAiAccessLevel;
        private readonly IDynamicWebProxy _webProxy;
        private readonly ExtensionController _extensionController;
        private readonly IRecorderLogic _recorderLogic;
        private readonly IExpressionEvaluator _expressionEvaluator;
        private readonly IPlayerSettingsProvider _playerSettingsProvider;

        public PlaybackController(
            IInstructionExecuteManager instructionExecuteManager,
            IInstructionPlayer instructionPlayer,
            IPlayRunner playRunner,
            IWebAutomationIntegratorsRepository webAutomationIntegratorsRepository,
            IChromeEventHandlerHelper chromeEventHandlerHelper,
            ISapGuiPlayer sapGuiPlayer,
            IUserAiAccessLevel userAiAccessLevel,
            IDynamicWebProxy webProxy,
            IRecorderLogic recorderLogic,
            IExpressionEvaluator expressionEvaluator,
            IPlayerSettingsProvider playerSettingsProvider)
        {
            _instructionExecuteManager = instructionExecuteManager;
            _instructionPlayer = instructionPlayer;
            _playRunner = playRunner;
            _webAutomationIntegratorsRepository = webAutomationIntegratorsRepository;
            // Stored as the concrete helper type because GetBrowserOpened, GetActiveTabId and
            // GetExtensionConnectedToWebSocket are called on it; the cast throws
            // InvalidCastException if the container supplies a different implementation.
            _chromeEventHandlerHelper = (ChromeEventHandlerHelper)chromeEventHandlerHelper;
            _sapGuiPlayer = sapGuiPlayer;
            _userAiAccessLevel = userAiAccessLevel;
            _webProxy = webProxy;
            // Resolved from the container here rather than injected; ScriptPlaybackDone still
            // checks it for null before use.
            _extensionController = IocContainer.Resolve<ExtensionController>();
            _recorderLogic = recorderLogic;
            _expressionEvaluator = expressionEvaluator;
            _playerSettingsProvider = playerSettingsProvider;
        }

        /// <summary>
        /// Form fields: instruction and instructionConfiguration are JSON, pluginType picks the
        /// concrete instruction class, and parameters is a JSON list that only the Web case reads.
        /// Returns the player's result, or an error result for parse failures, extension and driver
        /// problems, cancellation, timeout or any other exception.
        /// </summary>
        [HttpPost("playInstruction")]
        public async Task<JsonResult> PlayInstruction([FromForm] string instruction, [FromForm] string instructionConfiguration, [FromForm] PlayableScriptPluginType pluginType, [FromForm] string parameters, [FromForm] string? screenshotUrl = "")
        {
            // Stays empty unless the inner call or a catch sets it; the code after the try falls
            // back to PlayInstructionErrorMessage when it is empty.
            var errorMessage = string.Empty;
            // Empty until the instruction is parsed; while empty no execution has been registered,
            // so finally skips disposal and error responses carry an empty Uid.
            var instructionId = string.Empty;
            JsonResult? result = null;

            PlayableScriptBaseInstruction? baseInstruction = null;
            try
            {
                // Runs before the instruction is parsed, so proxy and browser settings from the
                // configuration are applied even when the instruction is empty or cannot be
                // parsed.
                var instructionConfig = HandleInstructionConfiguration(instructionConfiguration);
                if (!string.IsNullOrEmpty(instruction))
                {
                    // Null for an unknown plugin type or a parse failure, which skips execution
                    // and ends in the post-execution error response.
                    baseInstruction = DeserializeInstruction(instruction, pluginType);
                    if (baseInstruction != null)
                    {
                        // The form's screenshot URL replaces the instruction's only for web-typed
                        // instructions; ExecuteInstruction is also parsed as a web instruction, so
                        // it gets the URL too.
                        if (!string.IsNullOrEmpty(screenshotUrl) && baseInstruction is PlayableScriptWebInstruction wInstruction)
                        {
                            wInstruction.ScreenshotUrl = screenshotUrl;
                        }

                        instructionId = baseInstruction.Uid;
                        // Registers the execution before the token is requested, so the token
                        // exists when PlayInstruction runs and can be cancelled by
                        // stopPlayInstruction or by the timeout.
                        _instructionExecuteManager.StartExecute(instructionId, baseInstruction.GetTimeout());
                        var token = _instructionExecuteManager.GetCancellationToken(instructionId);
                        // Only these three types reach the switch, because DeserializeInstruction
                        // returns null for all others.
                        switch (pluginType)
                        {
                            case PlayableScriptPluginType.Web:
                                var webInstruction = (PlayableScriptWebInstruction)baseInstruction;
                                // The web pre-step calls PreScript only when the configuration's
                                // CloseTabsAfter is not "0".
                                BeforeExecuteInstructionAction(webInstruction, instructionConfig);
                                // AI playback self-healing is only allowed for users with full AI access.
                                if (webInstruction != null)
                                {
                                    webInstruction.UseAiPlaybackSelfHealing =
                                        webInstruction.UseAiPlaybackSelfHealing && _userAiAccessLevel.HasFullAccess;
                                }
                                // A JSON null yields a null list, which reaches the player as no
                                // parameters.
                                var inputParameters = JsonConvert.DeserializeObject<List<ParameterDetails>>(parameters) ?? null;
                                // Decided before playing: when true, the private PlayInstruction
                                // asks how many browsers are open and waits 1.5 s after executing.
                                var needsWebInitialization = NeedsWebInitialization(webInstruction);
                                (result, errorMessage) = await PlayInstruction(webInstruction, pluginType, instructionConfig, needsWebInitialization, token, inputParameters);
                                // Only the Web case runs this after-step, which points the
                                // recording tab at the browser's currently active tab.
                                await AfterExecuteInstructionAction(webInstruction, token);
                                break;

                            case PlayableScriptPluginType.Command:
                                var cmdInstruction = (PlayableScriptCommandInstruction)baseInstruction;
                                // The command overload always calls PreScript, unlike the web
                                // overload.
                                BeforeExecuteInstructionAction(cmdInstruction, instructionConfig);
                                (result, errorMessage) = await PlayInstruction(cmdInstruction, pluginType, instructionConfig, false, token);
                                break;

                            case PlayableScriptPluginType.ExecuteInstruction:
                                // ExecuteInstruction reuses the web instruction type but gets no
                                // pre-step, no after-step, no web initialization and no input
                                // parameters.
                                var executeWebInstruction = (PlayableScriptWebInstruction)baseInstruction;
                                if (executeWebInstruction != null)
                                {
                                    executeWebInstruction.UseAiPlaybackSelfHealing =
                                        executeWebInstruction.UseAiPlaybackSelfHealing && _userAiAccessLevel.HasFullAccess;
                                }
                                (result, errorMessage) = await PlayInstruction(executeWebInstruction, pluginType, instructionConfig, false, token);
                                break;
                        }

                        // A null result comes only from a null instruction in the private method;
                        // it falls through to the post-execution error.
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            catch (ExtensionNotInstalledException extException)
            {
                ErrorCodes errorCode;
                string errorMessageToLog;

                // The Chrome-specific signin flag is tested first, so an exception with both
                // signin flags set reports the Chrome error code; both signin branches log the
                // same text.
                if (extException.IsBrowserSigninForcedChrome)
                {
                    errorCode = ErrorCodes.DriverExtensionNotFoundBrowserSigninForcedChrome;
                    errorMessageToLog = $"BrowserSignin=2 detected. Cyvovel user-data folder: {(extException.HasCyvovelDir ? "OK" : "missing")}. Forcelist: {(extException.HasForcelist ? "OK" : "missing")}.";
                }
                else if (extException.IsBrowserSigninForced)
                {
                    errorCode = ErrorCodes.DriverExtensionNotFoundBrowserSigninForced;
                    errorMessageToLog = $"BrowserSignin=2 detected. Cyvovel user-data folder: {(extException.HasCyvovelDir ? "OK" : "missing")}. Forcelist: {(extException.HasForcelist ? "OK" : "missing")}.";
                }
                else if (extException.IsBlockedByPolicy)
                {
                    errorCode = ErrorCodes.DriverExtensionNotFoundBlockAll;
                    errorMessageToLog = "All extensions are blocked by policy. Ask your IT administrator to add the Cyvovel extension to the ExtensionInstallForcelist.";
                }
                else
                {
                    errorCode = ErrorCodes.DriverExtensionNotFound;
                    errorMessageToLog = "Extension did not connect. Enable BiDi or Chrome for Testing in Settings.";
                }

                // Logged once with the exception; the chosen text is also the message sent back in
                // the response.
                Logger.Error(extException, LogCyvovelContext.ToClient, errorMessageToLog);
                // The three positional flags differ by branch. Signin cases send [hasCyvovelDir,
                // hasForcelist, hasBlockAll]; the block-all case sends [hasAllowlist,
                // hasCyvovelDir, hasExtensionInProfile]. The client must read them in that order.
                string[]? errorParameters = extException.IsBrowserSigninForced || extException.IsBrowserSigninForcedChrome
                    ? new[] { extException.HasCyvovelDir ? "true" : "false", extException.HasForcelist ? "true" : "false", extException.HasBlockAll ? "true" : "false" }
                    : extException.IsBlockedByPolicy
                        ? new[] { extException.HasAllowlist ? "true" : "false", extException.HasCyvovelDir ? "true" : "false", extException.HasExtensionInProfile ? "true" : "false" }
                        : null;
                // For the plain not-found case errorParameters is null, so the result carries no
                // parameters; instructionId is whatever had been read when the exception was
                // thrown, empty if it happened before parsing.
                return CreateJsonErrorResponse(instructionId, errorMessageToLog, errorCode, errorParameters);
            }
            catch (CannotEvaluateExtensionInstalledException cannotEvaluateException)
            {
                Logger.Error(cannotEvaluateException, LogCyvovelContext.ToClient, CannotEvaluateExtensionInstalledMessage);
                // No parameters are attached; the client gets only the code and the shared message
                // constant.
                return CreateJsonErrorResponse(instructionId, CannotEvaluateExtensionInstalledMessage, ErrorCodes.CannotEvaluateExtension);
            }
            catch (DevToolsDisabledByPolicyException devToolsPolicyException)
            {
                Logger.Error(devToolsPolicyException, "DevTools is disabled by policy");
                return CreateJsonErrorResponse(instructionId, "DevTools is disabled by policy", ErrorCodes.DriverDevToolsDisabledByPolicy);
            }
            catch (DriverVersionMismatchException driverVersionException)
            {
                Logger.Error(driverVersionException, $"Driver version mismatch. Path: {driverVersionException.ActualDriverPath}");
                // A null driver path is replaced with "unknown", so the parameter list always
                // holds exactly one entry.
                var errorParameters = new[] { driverVersionException.ActualDriverPath ?? "unknown" };
                return CreateJsonErrorResponse(instructionId, "Driver version mismatch", ErrorCodes.DriverVersionMismatch, errorParameters);
            }
            catch (Exception ex)
            {
                // Cancellation gets its own answer only once an execution is registered; a
                // cancellation exception with an empty Uid is handled as a generic error. A cancel
                // not made by the user is reported as a timeout.
                if (TaskUtils.IsExecutionCancelled(ex) && !string.IsNullOrEmpty(instructionId))
                {
                    var fromUserCancellation = _instructionExecuteManager.IsExecutionCancelledByUser(instructionId);
                    var executionErrorMessage = fromUserCancellation ? PlayInstructionCancelledByUserMessage : PlayInstructionTimeoutMessage;
                    var errorCode = fromUserCancellation ? ErrorCodes.FromExternalServiceInstructionExecuteCanceled : ErrorCodes.FromExternalServiceTimeOutReached;
                    errorMessage = executionErrorMessage;
                    LogInstructionCancelInfo(baseInstruction, fromUserCancellation);
                    return CreateJsonErrorResponse(instructionId, errorMessage, errorCode);
                }
                else
                {
                    // Other exceptions are logged and fall through, after finally, to the
                    // post-execution error response.
                    errorMessage = PlayInstructionErrorMessage;
                    Logger.Error(ex, LogCyvovelContext.ToClient, errorMessage);
                }
            }
            finally
            {
                // Runs after every return inside try or catch as well, so a registered execution
                // is released on success, error, cancellation and timeout alike.
                if (!string.IsNullOrEmpty(instructionId))
                {
                    _instructionExecuteManager.DisposeExecution(instructionId);
                }
            }

            // Keeps a message set by a catch block, otherwise uses the generic playback error
            // text.
            errorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : PlayInstructionErrorMessage;
            // Every path that did not return earlier ends here with the
            // FromExternalServicePostExecutionError code.
            return CreateJsonErrorResponse(instructionId, errorMessage, ErrorCodes.FromExternalServicePostExecutionError);
        }

        /// <summary>
        /// Plays a single web instruction for element capture. The configuration is parsed directly
        /// rather than through HandleInstructionConfiguration, so proxy and browser settings are
        /// not changed, and no pre-step, after-step or web initialization runs.
        /// </summary>
        [HttpPost("playCaptureElement")]
        public async Task<ActionResult> PlayCaptureElement([FromForm] string instruction, [FromForm] string instructionConfiguration, [FromForm] string screenshotUrl = "")
        {
            PlayableScriptWebInstruction? webInstructionToPlay = null;
            var instructionId = string.Empty;
            var errorMessage = string.Empty;
            ActionResult? result = null;

            try
            {
                if (!string.IsNullOrEmpty(instruction))
                {
                    webInstructionToPlay = JsonConvert.DeserializeObject<PlayableScriptWebInstruction>(instruction);

                    if (webInstructionToPlay != null)
                    {
                        if (!string.IsNullOrEmpty(screenshotUrl))
                        {
                            webInstructionToPlay.ScreenshotUrl = screenshotUrl;
                        }
                        instructionId = webInstructionToPlay.Uid;
                        // The timeout is converted from seconds to milliseconds, e.g.
                        // TimeoutSeconds 20 gives 20000.
                        _instructionExecuteManager.StartExecute(instructionId, webInstructionToPlay.TimeoutSeconds * 1000);
                        var token = _instructionExecuteManager.GetCancellationToken(instructionId);
                        // Parsed after the execution is registered, so a configuration parse
                        // failure is caught as a generic error and the execution is still disposed
                        // in finally.
                        var instructionConfig = JsonConvert.DeserializeObject<InstructionConfiguration>(instructionConfiguration) ?? new InstructionConfiguration();

                        (result, errorMessage) = await PlayInstruction(webInstructionToPlay, PlayableScriptPluginType.Web, instructionConfig, false, token);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Same handling as playInstruction: user cancel and timeout get their own codes
                // only once a Uid has been read.
                if (TaskUtils.IsExecutionCancelled(ex) && !string.IsNullOrEmpty(instructionId))
                {
                    var fromUserCancellation = _instructionExecuteManager.IsExecutionCancelledByUser(instructionId);
                    var errorCode = fromUserCancellation ? ErrorCodes.FromExternalServiceInstructionExecuteCanceled : ErrorCodes.FromExternalServiceTimeOutReached;
                    errorMessage = fromUserCancellation ? PlayInstructionCancelledByUserMessage : PlayInstructionTimeoutMessage;
                    LogInstructionCancelInfo(webInstructionToPlay, fromUserCancellation);
                    return CreateJsonErrorResponse(instructionId, errorMessage, errorCode);
                }
                else
                {
                    errorMessage = PlayInstructionErrorMessage;
                    Logger.Error(ex, LogCyvovelContext.ToClient, errorMessage);
                }
            }
            finally
            {
                // Releases the registration on every exit once the Uid is known.
                if (!string.IsNullOrEmpty(instructionId))
                {
                    _instructionExecuteManager.DisposeExecution(instructionId);
                }
            }

            // Non-returning paths end with the generic message and the post-execution error code.
            errorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : PlayInstructionErrorMessage;
            return CreateJsonErrorResponse(instructionId, errorMessage, ErrorCodes.FromExternalServicePostExecutionError);
        }

        /// <summary>
        /// Reads only the base instruction data to get the Uid and cancels that execution. The
        /// token held by the running play request then fires, and that request reports a user
        /// cancellation. This endpoint replies at once with FromUserCanceled and does not wait for
        /// the play request to finish.
        /// </summary>
        [HttpPost("stopPlayInstruction")]
        public JsonResult StopPlayInstruction([FromForm] string instruction)
        {
            PlayableInstructionBaseData? baseInstruction = null;
            var instructionId = string.Empty;
            string? errorMessage = null;
            try
            {
                if (!string.IsNullOrEmpty(instruction))
                {
                    baseInstruction = JsonConvert.DeserializeObject<PlayableInstructionBaseData>(instruction);
                    if (baseInstruction != null)
                    {
                        instructionId = baseInstruction.Uid;
                        // The same Uid must be sent as in the play request, otherwise a different
                        // or unknown execution is addressed.
                        _instructionExecuteManager.CancelExecution(instructionId);
                        // The status is built locally, not read from the running execution.
                        var result = new InstructionExecuteResult(InstructionRunStatus.FromUserCanceled) { Uid = instructionId };
                        return new JsonResult(result);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = StopPlayInstructionErrorMessage;
                Logger.Error(ex, LogCyvovelContext.ToClient, errorMessage);
            }

            // An empty body or a payload that parses to null reaches here as well as an exception,
            // and both get FromExternalServiceUnknownError.
            errorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : StopPlayInstructionErrorMessage;
            return CreateJsonErrorResponse(instructionId, errorMessage, ErrorCodes.FromExternalServiceUnknownError);
        }

        /// <summary>
        /// Takes the Uid as a JSON string body and forwards it to the execute manager without
        /// checking it; any exception becomes a 500 with a fixed text.
        /// </summary>
        [HttpPost("skipToAi")]
        public IActionResult SkipToAi([FromBody] string instructionUid)
        {
            try
            {
                Logger.Info(LogCyvovelContext.ToClient, $"Skip to AI requested for instruction: {instructionUid}");
                _instructionExecuteManager.RequestSkipToAi(instructionUid);
                return Ok();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.ToClient, "Error requesting skip to AI");
                return StatusCode(500, "Error requesting skip to AI");
            }
        }

        /// <summary>
        /// Cleanup after a script run. Browser and driver logs are fetched first, then the
        /// opened-browser count is reset, the post-script runs and pending user interventions are
        /// cleared. The SAP app and SAP logon are closed only when the run is complete. Always
        /// answers 200; an exception skips the remaining steps and is only logged.
        /// </summary>
        [HttpGet("scriptPlaybackDone")]
        public async Task<ActionResult<string>> ScriptPlaybackDone([FromQuery] bool isRunCompleted)
        {
            try
            {
                _webAutomationIntegratorsRepository.GetBrowserLogsFromExtension();
                _webAutomationIntegratorsRepository.GetDriverLog();
                Logger.Info(LogCyvovelContext.ToClient, "ScriptPlaybackDone");
                if (_extensionController != null)
                {
                    // Resets the helper's browser-opened value to 0 at the end of the script.
                    _extensionController.SetBrowserOpened(0);
                }
                _playRunner.PostScript(_webPlugin.Value);
                // Once interventions are cleared, a later command instruction with the same Uid no
                // longer keeps the open browser session in BeforeExecuteInstructionAction.
                await IocContainer.Resolve<IPlaywrightManagerService>().ClearPendingUserInterventionsAsync();

                if (isRunCompleted)
                {
                    _sapGuiPlayer.CloseApp();
                    _recorderLogic.CloseSapLogon();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.ToClient, $"Error on ScriptPlaybackDone action. isRunCompleted={isRunCompleted}");
            }

            return Ok();
        }

        /// <summary>
        /// Evaluates an expression under its own registered execution. A String result type goes to
        /// Evaluate and Bool goes to Validate; any other type yields an error result without
        /// calling the evaluator. An empty expression registers nothing and falls through to the
        /// CannotResolveExpression error.
        /// </summary>
        [HttpPost("evaluateExpression")]
        public async Task<ActionResult> EvaluateExpression([FromBody]ExpressionDetails expressionDetails)
        {
            // Null until an execution is registered; finally and the cancel branch both skip their
            // work while it is null or empty.
            string instructionId = null;
            try
            {
                if (string.IsNullOrEmpty(expressionDetails.Uid))
                {
                    // A generated Uid is written back into the details, so registration, cancel
                    // logging and the response all use the same id.
                    expressionDetails.Uid = Guid.NewGuid().ToString();
                }

                if (!string.IsNullOrEmpty(expressionDetails.Expression))
                {
                    instructionId = expressionDetails.Uid;
                    // Seconds are converted to milliseconds, e.g. TimeoutSeconds 10 gives 10000.
                    _instructionExecuteManager.StartExecute(instructionId, expressionDetails.TimeoutSeconds * 1000);
                    var token = _instructionExecuteManager.GetCancellationToken(instructionId);

                    InstructionExecutePluginResult evaluationResult = expressionDetails.ResultType switch
                    {
                        PlayableScriptVariableType.String => await _expressionEvaluator.Evaluate(expressionDetails, token),
                        PlayableScriptVariableType.Bool => await _expressionEvaluator.Validate(expressionDetails, token),
                        _ => InstructionExecutePluginResult.BuildErrorResult($"Invalid result type '{expressionDetails.ResultType}' for expression", ErrorCodes.InvalidResultTypeExpression),
                    };

                    // The evaluator's result is returned as is, including the error result built
                    // for an unsupported type.
                    return new JsonResult(evaluationResult);
                }
            }
            catch (Exception ex)
            {
                // A user cancel or timeout gets its own code; any other exception is logged and
                // falls through to the generic resolve error.
                if (TaskUtils.IsExecutionCancelled(ex) && !string.IsNullOrEmpty(instructionId))
                {
                    var fromUserCancellation = _instructionExecuteManager.IsExecutionCancelledByUser(instructionId);
                    var errorCode = fromUserCancellation ? ErrorCodes.FromExternalServiceInstructionExecuteCanceled : ErrorCodes.FromExternalServiceTimeOutReached;
                    var executionErrorMessage = fromUserCancellation ? PlayInstructionCancelledByUserMessage : PlayInstructionTimeoutMessage;
                    LogEvaluationCancelInfo(expressionDetails, fromUserCancellation);
                    return CreateJsonErrorResponse(instructionId, executionErrorMessage, errorCode);
                }
                Logger.Error(ex, LogCyvovelContext.ToClient, CyvovelStrings.ExpressionResolverErrorMessage);
            }
            finally
            {
                if (!string.IsNullOrEmpty(instructionId))
                {
                    _instructionExecuteManager.DisposeExecution(instructionId);
                }
            }

            // This fallback response carries no Uid, unlike the responses from
            // CreateJsonErrorResponse.
            var result = InstructionExecuteResult.BuildErrorStatusResult("Failed to resolve expression", ErrorCodes.CannotResolveExpression);
            return new JsonResult(result);
        }

        /// <summary>
        /// Applies only the configuration fields that have values; a null field leaves the current
        /// setting alone. These setters change state held by the injected proxy and settings
        /// provider, not by this request, so a later instruction sent without the field keeps the
        /// earlier value.
        /// </summary>
        private InstructionConfiguration HandleInstructionConfiguration(string instructionConfiguration)
        {
            // A JSON null gives a default configuration, so the HasValue checks below all fail and
            // nothing changes.
            var instructionConfig = JsonConvert.DeserializeObject<InstructionConfiguration>(instructionConfiguration) ?? new InstructionConfiguration();

            if (instructionConfig.ShouldBypassProxy.HasValue)
            {
                _webProxy.ShouldBypassProxy = instructionConfig.ShouldBypassProxy.Value;
            }
            if (instructionConfig.UseChromeForTesting.HasValue)
            {
                _playerSettingsProvider.UpdateUseChromeForTesting(instructionConfig.UseChromeForTesting.Value);
            }
            if (instructionConfig.UseBiDi.HasValue)
            {
                _playerSettingsProvider.UpdateUseBiDi(instructionConfig.UseBiDi.Value);
            }
            if (instructionConfig.UseBiDiChrome.HasValue)
            {
                _playerSettingsProvider.UpdateUseBiDiChrome(instructionConfig.UseBiDiChrome.Value);
            }
            if (instructionConfig.UseBiDiEdge.HasValue)
            {
                _playerSettingsProvider.UpdateUseBiDiEdge(instructionConfig.UseBiDiEdge.Value);
            }

            return instructionConfig;
        }

        /// <summary>
        /// Web and ExecuteInstruction both parse into the web instruction type, and Command into
        /// the command type. Any other plugin type, or a parse exception, which is logged, returns
        /// null.
        /// </summary>
        private static PlayableScriptBaseInstruction? DeserializeInstruction(string instruction, PlayableScriptPluginType pluginType)
        {
            try
            {
                switch (pluginType)
                {
                    case PlayableScriptPluginType.Web:
                        return JsonConvert.DeserializeObject<PlayableScriptWebInstruction>(instruction);
                    case PlayableScriptPluginType.Command:
                        return JsonConvert.DeserializeObject<PlayableScriptCommandInstruction>(instruction);
                    case PlayableScriptPluginType.ExecuteInstruction:
                        return JsonConvert.DeserializeObject<PlayableScriptWebInstruction>(instruction);
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.ToClient, "Error deserializing instruction");
            }

            return null;
        }

        /// <summary>
        /// Does nothing when CloseTabsAfter is "0". Otherwise passes the instruction number only
        /// for a web-navigation instruction and -1 for any other, e.g. navigation instruction
        /// number 4 gives 4.
        /// </summary>
        private void BeforeExecuteInstructionAction(PlayableScriptWebInstruction? webInstruction, InstructionConfiguration instructionConfig)
        {
            if (instructionConfig.CloseTabsAfter != "0")
            {
                var playInstructionNumber = webInstruction != null && webInstruction.WebNavigation ? webInstruction.Number : -1;
                _playRunner.PreScript(_activePlugins.Value, instructionConfig, playInstructionNumber);
            }
        }

        /// <summary>
        /// Always calls PreScript. The number is passed only for a command that opens a test
        /// environment, and it drops back to -1 while a user intervention is pending for this Uid.
        /// </summary>
        private void BeforeExecuteInstructionAction(PlayableScriptCommandInstruction? cmdInstruction, InstructionConfiguration instructionConfig)
        {
            var playInstructionNumber = cmdInstruction != null && OpensBrowserSession(cmdInstruction) ? cmdInstruction.Number : -1;
            // An instruction retried after a user intervention keeps the open browser session.
            if (cmdInstruction != null && IocContainer.Resolve<IPlaywrightManagerService>().HasPendingUserIntervention(cmdInstruction.Uid))
            {
                Logger.Info(LogCyvovelContext.ToClient, $"Instruction {cmdInstruction.Uid} is retried after a user intervention — keeping the open browser session");
                playInstructionNumber = -1;
            }
            _playRunner.PreScript(_activePlugins.Value, instructionConfig, playInstructionNumber);
        }

        /// <summary>
        /// The parse ignores case, so "openTestEnvironment" matches; an unknown or empty command
        /// type returns false.
        /// </summary>
        private static bool OpensBrowserSession(PlayableScriptCommandInstruction cmdInstruction)
        {
            return Enum.TryParse<CommandTypes>(cmdInstruction.CommandType, true, out var instructionType)
                && instructionType == CommandTypes.OpenTestEnvironment;
        }

        /// <summary>
        /// Shared playback path for all endpoints. It logs the instruction, lets the execute
        /// manager act on the Uid, sets the agent flag and stamps the plugin type. It then routes
        /// the instruction to the SAP player or the general player and wraps the outcome in JSON
        /// with the Uid. It returns (null, null) when the instruction is null.
        /// </summary>
        private async Task<(JsonResult? result, string? errorMessage)> PlayInstruction<T> (T instructionToPlay, PlayableScriptPluginType pluginType, InstructionConfiguration instructionConfig, bool needsWebInitialization, CancellationToken token, List<ParameterDetails>? parameters = null) where T : PlayableScriptBaseInstruction
        {
            var errorMessage = string.Empty;
            var instructionId = string.Empty;

            LogInstructionDetails(instructionToPlay);

            if (instructionToPlay != null)
            {
                // Called before any connecting or executing, so the manager can act on this Uid
                // before player work starts.
                _instructionExecuteManager.CancelExecutionIfUserRequested(instructionToPlay.Uid);
                _webAutomationIntegratorsRepository.SetIsFromAgent(instructionConfig.IsRunFromAgent);
                instructionId = instructionToPlay.Uid;
                // Overwrites the plugin type from the JSON with the endpoint's, so the PluginType
                // test below sees the request's type.
                instructionToPlay.PluginType = pluginType;

                JsonResult? jsonResult;

                // Any one of three markers selects SAP playback: SAP tool type, SAP plugin type,
                // or a variable named "appType" whose value is exactly "SAP" (case-sensitive).
                if ((instructionToPlay.ToolType == ToolType.Sap)
                    || instructionToPlay.PluginType == PlayableScriptPluginType.Sap
                    || instructionToPlay.Variables.Any(v => v.Name == "appType" && v.Value == "SAP"))
                {
                    var webInstructionToPlay = instructionToPlay as PlayableScriptWebInstruction;
                    // An instruction that opens the SAP application skips the connection attempt
                    // and goes straight to Execute.
                    var needsToConnect = instructionToPlay.SubType != PlayableScriptInstructionSubType.OpenSapApplication;

                    // When the connection fails, Execute is not called; the error code depends on
                    // whether the run comes from an agent or is local.
                    if (needsToConnect && !(await _sapGuiPlayer.Connect(instructionConfig.IsRunFromAgent, token)))
                    {
                        if (instructionConfig.IsRunFromAgent)
                        {
                            var excptionResult = InstructionExecuteResult.BuildStatusResult(false, "Cannot connect to SAP GUI", ErrorCodes.FailureToConnectToTunnelGui);
                            jsonResult = new JsonResult(excptionResult);
                        }
                        else
                        {
                            var excptionResult = InstructionExecuteResult.BuildStatusResult(false, "SAP GUI not connected", ErrorCodes.FailureToConnectToLocalGui);
                            jsonResult = new JsonResult(excptionResult);
                        }
                    }
                    else
                    {
                        var result = await _sapGuiPlayer.Execute(webInstructionToPlay, instructionConfig, token, parameters);
                        // Capture-element results go back unwrapped with the Uid; other results
                        // are wrapped in InstructionExecuteResult.
                        if (result is CaptureElementInstructionPlayerResult)
                        {
                            result.Uid = instructionId;
                            jsonResult = new JsonResult(result);
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(result.Screenshot))
                            {
                                Logger.Info(LogCyvovelContext.ToClient, $"Screenshot is empty for instruction with UID: {instructionToPlay.Uid}");
                            }
                            else
                            {
                                // A non-empty screenshot is saved locally under its ScreenshotId
                                // in the "Playback" group before the result is returned.
                                LocalScreenshotsUtil.SaveScreenshotsLocally(result.Screenshot, result.ScreenshotId.ToString(), "Playback");
                                Logger.Info(LogCyvovelContext.ToClient, $"Screenshot exists and being returned for instruction with UID: {instructionToPlay.Uid}");
                            }

                            jsonResult = new JsonResult(new InstructionExecuteResult(result) { Uid = instructionId });
                        }

                        Logger.Info(LogCyvovelContext.ToClient, $"Result Status: {result.Status} ErrorCode:{result.ErrorCode} ");
                    }
                }
                else
                {
                    // Assumed open unless web initialization is needed; then it is true only for a
                    // count above zero, e.g. 0 opened browsers gives false.
                    var browserOpened = true;
                    if (needsWebInitialization)
                    {
                        Logger.Info(LogCyvovelContext.ToClient, $"before getBrowserOpened");
                        int openedBrowsers = _chromeEventHandlerHelper.GetBrowserOpened(_webAutomationIntegratorsRepository);
                        Logger.Info(LogCyvovelContext.ToClient, $"after getBrowserOpened");
                        Logger.Info(LogCyvovelContext.ToClient, $"browserOpened: {openedBrowsers}");
                        browserOpened = openedBrowsers > 0;
                    }
                    var result = await _instructionPlayer.Execute(instructionToPlay, instructionConfig, token, browserOpened, parameters);

                    if (string.IsNullOrEmpty(result.Screenshot))
                    {
                        Logger.Info(LogCyvovelContext.ToClient, $"Screenshot is empty for instruction with UID: {instructionToPlay.Uid}");
                    }
                    else
                    {
                        LocalScreenshotsUtil.SaveScreenshotsLocally(result.Screenshot, result.ScreenshotId.ToString(), "Playback");
                        Logger.Info(LogCyvovelContext.ToClient, $"Screenshot exists and being returned for instruction with UID: {instructionToPlay.Uid}");
                    }

                    // Capture-element results and Assert commands are returned as the raw plugin
                    // result; everything else is wrapped.
                    if (ShouldReturnCustomResponse(instructionToPlay, result))
                    {
                        result.Uid = instructionId;
                        jsonResult = new JsonResult(result);
                    }
                    else
                    {
                        jsonResult = new JsonResult(new InstructionExecuteResult(result) { Uid = instructionId });
                    }
                }

                // Waits 1500 ms after building the result, and only when web initialization was
                // requested, which only the Web case of playInstruction does.
                if (needsWebInitialization)
                {
                    await Task.Delay(1500);
                }

                return (jsonResult, errorMessage);
            }
            // Reached only for a null instruction; both tuple items are null, so callers fall
            // through to their post-execution error.
            errorMessage = "Error deserializing instruction";
            Logger.Error(LogCyvovelContext.ToClient, errorMessage);
            return (null, null);
        }

        /// <summary>
        /// Returns false for a null instruction, or when DomElementHtml is exactly "&lt;&gt;" and
        /// there are no selectors, because &amp;&amp; binds tighter than ||. Otherwise it returns
        /// true unless the subtype closes a window or tab. For example, "&lt;&gt;" with two
        /// selectors and a click subtype gives true.
        /// </summary>
        private static bool NeedsWebInitialization(PlayableScriptWebInstruction? instructionToPlay)
        {
            if(instructionToPlay == null || instructionToPlay.DomElementHtml == "<>" && instructionToPlay.Selectors.Count == 0)
            {
                return false;
            }

            return instructionToPlay.SubType != PlayableScriptInstructionSubType.CloseWindow
                && instructionToPlay.SubType != PlayableScriptInstructionSubType.CloseTab;
        }

        /// <summary>
        /// Works only while the extension is connected and a non-zero active tab id is reported. If
        /// the instruction opened a tab, that tab id is mapped to the current tab. Otherwise the
        /// recording tab is mapped only when the current tab has no original recording tab, meaning
        /// the lookup returns 0.
        /// </summary>
        private async Task AfterExecuteInstructionAction(PlayableScriptWebInstruction webInstruction, CancellationToken token)
        {
            var isConnected = _chromeEventHandlerHelper.GetExtensionConnectedToWebSocket();

            if (isConnected)
            {
                var currentTabId = _chromeEventHandlerHelper.GetActiveTabId();

                if (currentTabId != 0)
                {
                    // if last instruction is closing/opening a tab update the recording tab to be current tab
                    if (webInstruction?.RecordingOpenedTabId != 0)
                    {
                        await _webAutomationIntegratorsRepository.UpdateCurrentRecordingTabToCurrentInstanceTab(webInstruction.RecordingOpenedTabId, currentTabId, token);
                    }
                    else
                    {
                        var result = _webAutomationIntegratorsRepository.GetOriginalRecordingTabId(currentTabId);
                        if (result == 0)
                        {
                            await _webAutomationIntegratorsRepository.UpdateCurrentRecordingTabToCurrentInstanceTab(webInstruction.RecordingTabId, currentTabId, token);
                        }
                    }
                }
            }
            else
            {
                Logger.Info(LogCyvovelContext.ToClient, "Chrome extension is not connected to the websocket - Tabs may not play well");
            }
        }

        /// <summary>
        /// Capture-element results and Assert command instructions are returned as the raw plugin
        /// result instead of a wrapped InstructionExecuteResult.
        /// </summary>
        private static bool ShouldReturnCustomResponse(PlayableScriptBaseInstruction instruction, InstructionExecutePluginResult result)
        {
            if (result is CaptureElementInstructionPlayerResult)
            {
                return true;
            }

            var assertCommand = instruction as PlayableScriptCommandInstruction;
            return assertCommand != null && assertCommand.CommandTypeAsEnum == CommandTypes.Assert;
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of either instruction type is logged without
        /// the extra CmdType or SubType details.
        /// </summary>
        private static void LogInstructionDetails<T>(T instructionToPlay) where T : PlayableScriptBaseInstruction
        {
            var additionalLog = string.Empty;
            if (instructionToPlay?.GetType() == typeof(PlayableScriptCommandInstruction))
            {
                additionalLog = $"CmdType: {((PlayableScriptCommandInstruction)(object)instructionToPlay).CommandType}";
            }
            else if (instructionToPlay?.GetType() == typeof(PlayableScriptWebInstruction))
            {
                additionalLog = $"SubType: {instructionToPlay.SubType} ToolType: {instructionToPlay?.ToolType}";
            }

            Logger.Info(LogCyvovelContext.ToClient, $"Play instruction number: {instructionToPlay?.Number} Type: {instructionToPlay?.Type} {additionalLog}");
        }

        /// <summary>
        /// Builds each message part only from fields that are set; the " for instruction " prefix
        /// appears only if at least one part exists. For example, Number 3 with Uid "a" adds " for
        /// instruction  number 3 with Id a:". Number 0 or below is omitted.
        /// </summary>
        private static void LogEvaluationCancelInfo(ExpressionDetails expDetails, bool isUserCancellation)
        {
            if (expDetails != null)
            {
                var numberMessage = expDetails.Number > 0 ? $" number {expDetails.Number}" : string.Empty;
                var idMessage = !string.IsNullOrEmpty(expDetails.Uid) ? $" with Id {expDetails.Uid}:" : string.Empty;
                var descMessage = !string.IsNullOrEmpty(expDetails.DisplayText) ? $" {expDetails.DisplayText}:" : string.Empty;
                var superScript = (!string.IsNullOrEmpty(numberMessage) || !string.IsNullOrEmpty(idMessage) || !string.IsNullOrEmpty(descMessage)) ? " for instruction " : string.Empty;
                var cancelledCause = isUserCancellation ? "was cancelled by user" : "timed out";

                // A null flag counts as not sensitive, so the expression text is logged; when the
                // flag is set, the expression and display text are left out.
                if (!expDetails.UsingSensitiveData.GetValueOrDefault())
                {
                    Logger.Error(LogCyvovelContext.ToClient, $"Evaluation of expression '{expDetails.Expression}' {superScript}{numberMessage}{idMessage}{descMessage} {cancelledCause}");
                }
                else
                {
                    Logger.Error(LogCyvovelContext.ToClient, $"Evaluation of expression {superScript}{numberMessage}{idMessage} {cancelledCause}");
                }
            }
        }

        /// <summary>
        /// Stamps the given Uid, which may be empty or null, onto an error result, with optional
        /// string parameters that the client reads by position.
        /// </summary>
        private static JsonResult CreateJsonErrorResponse(string? instructionId, string errorMessage, ErrorCodes errorCode, IEnumerable<string>? errorParameters = null)
        {
            var result = InstructionExecuteResult.BuildErrorStatusResult(errorMessage, errorCode, errorParameters);
            result.Uid = instructionId;
            return new JsonResult(result);
        }
    }
}
