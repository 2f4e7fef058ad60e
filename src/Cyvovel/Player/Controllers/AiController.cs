/*
 * Exposes HTTP endpoints that forward AI work to injected services and return the results as JSON.
 * AskAI picks a handler from the request type, and a timeout-bound cancellation entry in
 * _operationExecuteManager, keyed by request id, brackets each call. Test-failure analysis is a
 * multi-call chat. AnalyzeStepsRunDivergence must run first, because it stores the AI session id
 * under a new AnalysisId in FailureAnalysisContextStore. The follow-up, re-analyze, route,
 * suggest-fix, expression-help and what-next endpoints look up that context, continue the same
 * session, and write back any newer session id. FailureAnalysisChatClose removes the context,
 * after which those endpoints answer 400.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using WeltaRa.Interfaces;
using WeltaRa.Log;
using WeltaRa.Utils;
using WeltaRa.Utils.Http;
using Cyvovel.PlatformConnector.Interfaces;
using CyvovelAI.Interfaces;
using CyvovelAI.Models;
using CyvovelAI.Prompts;
using CyvovelAI.Prompts.Utils;
using CyvovelAI.Services;
using TelraVan.Player.PlayableScript;
using Cyvovel.SapGui.Interfaces;
using TelraVan.WebRecorder;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebPlayer;

namespace Cyvovel.Player.Controllers
{
    /// <summary>
    /// Most endpoints run their work inside a catch-all that logs the exception and turns it into a
    /// response, so callers get an error status or an error body rather than an unhandled
    /// exception.
    /// </summary>
    public class AiController : CyvovelControllerBase
    {
        private readonly IAiService _aiService;
        /// <summary>
        /// Keyed by request id: StartExecute registers a timeout, GetCancellationToken hands out
        /// the token for that id, and DisposeExecution in each finally block releases the entry.
        /// </summary>
        private readonly IOperationExecuteManager _operationExecuteManager;
        /// <summary>
        /// Used only by AskAI for the JavaScript, selector, XPath and prompt-improvement request
        /// types.
        /// </summary>
        private readonly WebInstructionAIPlayer _webInstructionAIPlayer;
        private readonly IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
        /// <summary>
        /// HasFullAccess gates GetCompareScreenshotResult together with AppUtils.ShouldUseExplain.
        /// </summary>
        private readonly IUserAiAccessLevel _userAiAccessLevel;
        /// <summary>
        /// Downloads the recorded screenshot from the signed URL given to
        /// GetCompareScreenshotResult.
        /// </summary>
        private readonly IHttpClientWrapper _httpClientWrapper;
        /// <summary>
        /// Sends a list of message parts under a registered request type; used for script
        /// generation and for the screenshot comparison.
        /// </summary>
        private readonly IAiPromptService _aiPromptService;
        /// <summary>
        /// Supplies the active window JSON and the current screenshot that
        /// CreateSapScriptCodeWithAI can add to its prompt.
        /// </summary>
        private readonly ISapGuiPlayer _sapGuiPlayer;

        /// <summary>
        /// All collaborators come from dependency injection; the constructor only stores them and
        /// checks none of them, so a null argument shows up at its first use.
        /// </summary>
        public AiController(IAiService aiService,
            IOperationExecuteManager operationExecuteManager,
            WebInstructionAIPlayer webInstructionAIPlayer,
            IUserAiAccessLevel userAiAccessLevel,
            IWebAutomationIntegratorsRepository webAutomationIntegratorsRepository,
            IHttpClientWrapper httpClientWrapper,
            IAiPromptService aiPromptService,
            ISapGuiPlayer sapGuiPlayer)
        {
            _aiService = aiService;
            _operationExecuteManager = operationExecuteManager;
            _webInstructionAIPlayer = webInstructionAIPlayer;
            _webAutomationIntegratorsRepository = webAutomationIntegratorsRepository;
            _userAiAccessLevel = userAiAccessLevel;
            _httpClientWrapper = httpClientWrapper;
            _aiPromptService = aiPromptService;
            _sapGuiPlayer = sapGuiPlayer;
        }

        /// <summary>
        /// Returns the settings for the AiType bound from the query string. Any exception is logged
        /// and answered with a 400 that has no body.
        /// </summary>
        [HttpGet("getAiSettings")]
        public IActionResult GetAiSettings([FromQuery] AiType aiType)
        {
            try
            {
                AiSettings settings = _aiService.GetSettings(aiType);
                return new JsonResult(settings);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, $"Error getting AI settings for {aiType}");
                return BadRequest();
            }
        }

        /// <summary>
        /// Form field aiRequest holds a JSON AiBaseRequest, and instruction holds a JSON
        /// PlayableScriptWebInstruction that only the CreateXPath branch reads. Errors thrown by
        /// any branch come back as a 200 JsonResult whose ErrorCode carries the failure, so clients
        /// must inspect that code instead of the status.
        /// </summary>
        [HttpPost("askAi")]
        public async Task<ActionResult> AskAI([FromForm] string aiRequest, [FromForm] string instruction)
        {
            // Starts empty so the catch and finally blocks can test it when the failure happens
            // before an id is assigned, for example on malformed JSON.
            string requestId = string.Empty;
            AiResponse? response = null;
            try
            {
                // Malformed JSON throws and lands in the catch block. A JSON null literal instead
                // gives an empty request whose FeatureName is set to an empty string.
                AiBaseRequest request = JsonConvert.DeserializeObject<AiBaseRequest>(aiRequest) ?? new AiBaseRequest { FeatureName = string.Empty };
                // True whenever the caller sent a non-empty Model and false for null or empty.
                request.HasSettings = !string.IsNullOrEmpty(request.Model);
                string errorMessage = string.Empty;
                // A negative value signals an invalid timeout on the incoming request, and
                // GetTimeout fills errorMessage through the ref parameter.
                int timeout = HttpUtils.GetTimeout(Request, ref errorMessage);
                if (timeout < 0)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"AI request ended with error: {errorMessage}");
                    // No execution is registered yet and requestId is still empty, so the finally
                    // block skips disposal on this path.
                    return BadRequest(errorMessage);
                }
                // A client-supplied Id is kept as the execution key; otherwise a fresh GUID is
                // used. The entry is started with the timeout before its token is fetched.
                requestId = request.Id ?? Guid.NewGuid().ToString();
                _operationExecuteManager.StartExecute(requestId, timeout);
                CancellationToken cancellationToken = _operationExecuteManager.GetCancellationToken(requestId);
                switch (request.Type)
                {
                    // The healed selector info is discarded. The embedded document list is
                    // attached only on success with at least one entry.
                    case AiRequestType.CreateJavascript:
                        (AiResponse result, TelraVan.Interfaces.IHealedWebSelectorInfo healedWebSelectorInfo, List<TelraVan.WebRecorder.Model.DomData>? embeddedDocumentsList) =
                            await _webInstructionAIPlayer.CreateJavascriptCodeWithAI(request, cancellationToken);
                        response = result;

                        // Logs -1 as the count when the list is null, which tells it apart from an
                        // empty list.
                        Logger.Info(LogCyvovelContext.WEB_CHROME, $"[IframePath] Controller: errorCode={response?.ErrorCode}, iframePath count={embeddedDocumentsList?.Count ?? -1}");
                        if (response != null && response.ErrorCode == AiErrorCode.None && embeddedDocumentsList != null && embeddedDocumentsList.Count > 0)
                        {
                            response.EmbeddedDocumentsList = embeddedDocumentsList;
                            Logger.Info(LogCyvovelContext.WEB_CHROME, $"[IframePath] Controller: attached {embeddedDocumentsList.Count} iframe entries to response");
                        }
                        else
                        {
                            Logger.Info(LogCyvovelContext.WEB_CHROME, "[IframePath] Controller: NOT attaching iframe path to response");
                        }
                        break;
                    // Only request.Query is passed; the second tuple element is discarded.
                    case AiRequestType.CreateSelector:
                        (AiResponse aiResponse, _) = await _webInstructionAIPlayer.CreateJavascriptSelectorWithAI(request.Query, cancellationToken);
                        response = aiResponse;
                        break;
                    case AiRequestType.CreateXPath:
                        // With an empty or null instruction field, or JSON that deserializes to
                        // null, response stays null and a JSON null is returned with status 200.
                        PlayableScriptWebInstruction? instr = !string.IsNullOrEmpty(instruction) ? JsonConvert.DeserializeObject<PlayableScriptWebInstruction>(instruction) : null;
                        if (instr != null)
                        {
                            (AiResponse xpathResponse, _) = await _webInstructionAIPlayer.CreateXpathSelectorWithAIFromLocatorEditing(instr, cancellationToken, null);
                            response = xpathResponse;
                        }
                        break;
                    // The plain string result is wrapped in a new AiResponse whose id is a fresh
                    // GUID, not requestId.
                    case AiRequestType.ImproveUserScriptPrompt:
                        string aiGeneratedPrompt = await _webInstructionAIPlayer.ExecuteCodeImprovePromptWithAI(request.Query, cancellationToken);
                        string responseId = Guid.NewGuid().ToString();
                        response = new AiResponse(responseId, aiGeneratedPrompt);
                        break;
                    // Only this branch copies the HTTP-derived timeout onto the request before
                    // calling AskAsync.
                    case AiRequestType.CloudTranslateLanguage:
                        request.Timeout = timeout;
                        response = await _aiService.AskAsync(request, cancellationToken);
                        break;
                    case AiRequestType.CreateSapScript:
                        response = await CreateSapScriptCodeWithAI(request, cancellationToken);
                        break;
                    // Every other request type goes to AskAsync with the request as deserialized
                    // and its Timeout left unchanged.
                    default:
                        response = await _aiService.AskAsync(request, cancellationToken);
                        break;
                }

            }
            catch (Exception ex)
            {
                // The cancelled-by-user flag is read before the finally block disposes the
                // execution entry, because disposal would remove the state being checked.
                bool isExecutionCancelledByUser = _operationExecuteManager.IsExecutionCancelledByUser(requestId);
                AiResponse error = _aiService.GetErrorResponse(requestId, ex, isExecutionCancelledByUser);
                // Logs the error's own message only when it is a PromptError that has text;
                // otherwise it uses a generic message.
                string logMessage = error.ErrorCode == AiErrorCode.PromptError && !string.IsNullOrEmpty(error.ErrorMessage) ? error.ErrorMessage : "Error executing AI request";
                Logger.Error(ex, LogCyvovelContext.BACKEND, logMessage);
                return new JsonResult(error);
            }
            finally
            {
                // Skips disposal when the request failed before an id was assigned.
                if (!string.IsNullOrEmpty(requestId))
                {
                    _operationExecuteManager.DisposeExecution(requestId);
                }
            }

            // Reached only when no exception was thrown; the finally block has already released
            // the execution entry.
            return new JsonResult(response);
        }


        /// <summary>
        /// Generate SAP GUI script code from the user's prompt, applying current
        /// session context when available.
        /// The prefix "[LANGUAGE:jscript]" or "[LANGUAGE:vbscript]" selects the target
        /// language.
        /// </summary>
        private async Task<AiResponse> CreateSapScriptCodeWithAI(AiBaseRequest request, CancellationToken token)
        {
            // A null Query is treated as empty, so the prefix check below simply fails and jscript
            // is used.
            string query = request.Query ?? string.Empty;
            string language = "jscript"; // default

            // Parse language prefix, e.g. "[LANGUAGE:vbscript] create a btn variable..."
            if (query.StartsWith("[LANGUAGE:", StringComparison.OrdinalIgnoreCase))
            {
                // The first ']' in the string is used. Because the prefix "[LANGUAGE:" is 10
                // characters and contains no ']', any match is at index 10 or later. Example:
                // "[LANGUAGE:vbscript] make btn" gives closeBracket 18, langToken "vbscript" and
                // query "make btn".
                int closeBracket = query.IndexOf(']');
                if (closeBracket > 0)
                {
                    string langToken = query.Substring(10, closeBracket - 10).Trim().ToLowerInvariant();
                    // Matching is case-insensitive through ToLowerInvariant. An unsupported token
                    // such as "python" leaves jscript in place, but the prefix is still stripped
                    // from the query.
                    if (langToken == "jscript" || langToken == "vbscript")
                    {
                        language = langToken;
                    }
                    query = query.Substring(closeBracket + 1).TrimStart();
                }
            }

            // The normalized language header is always put back on the first message, even when
            // the user gave none, so the prompt always starts with "[LANGUAGE:jscript]" or
            // "[LANGUAGE:vbscript]".
            List<AiMessageContent> aiMessages = new List<AiMessageContent>
            {
                AiMessageContent.Text($"[LANGUAGE:{language}]\n{query}")
            };

            // BasedOnBrowserHtml decides whether the active window JSON is added; an empty or null
            // result adds nothing.
            if (request.BasedOnBrowserHtml)
            {
                var jsonStructure = _sapGuiPlayer.GetActiveWindowJson();
                if (!string.IsNullOrEmpty(jsonStructure))
                {
                    aiMessages.Add(AiMessageContent.Text("SAP GUI JSON structure:\n" + jsonStructure));
                }
            }

            // A screenshot part is added only when the flag compares equal to true and the capture
            // is non-empty.
            if (request.BasedOnBrowserScreenshot == true)
            {
                string screenshot = _sapGuiPlayer.GetCurrentSapScreenshot();
                if (!string.IsNullOrEmpty(screenshot))
                {
                    aiMessages.Add(AiMessageContent.Screenshot(screenshot));
                }
            }

            // Sends the messages under the CreateSapScript prompt type, with a description and two
            // metric tags, and passes the caller's token through.
            AiResponse result = await _aiPromptService.AskWithPromptAsync(
                AiRequestType.CreateSapScript,
                aiMessages,
                "Generate SAP script code",
                token,
                new List<string> { "sapgui", "code-generation" });

            // A null result, or one with a null Response, is returned as is, without
            // CheckCustomErrors or stripping.
            if (result?.Response != null)
            {
                // Called before ErrorCode is read, so the stripping decision sees whatever error
                // code the result carries after this call.
                AiService.CheckCustomErrors(result);
                if (result.ErrorCode == AiErrorCode.None)
                {
                    // Only successful responses are stripped; error responses keep their text
                    // unchanged.
                    result.Response = StripMarkdownAndPreamble(result.Response);
                }
            }

            return result;
        }


        /// <summary>
        /// Strip markdown code fences and any LLM preamble/postamble so the
        /// response is pure executable script code.
        /// </summary>
        private static string StripMarkdownAndPreamble(string code)
        {
            // Trimming first means leading and trailing whitespace never affects the fence search
            // or the returned text.
            string trimmed = code.Trim();

            // Check for markdown fences ```jscript ... ``` or ```vbscript ... ```
            int fenceStart = trimmed.IndexOf("```");
            // The first fence anywhere is used, so any prose before it is dropped. Example:
            // "Here:\n```vbscript\nMsgBox 1\n```\nDone" returns "MsgBox 1", and the text after the
            // closing fence is dropped too.
            if (fenceStart >= 0)
            {
                // Find the end of the opening fence line (may have a language tag)
                int fenceEnd = trimmed.IndexOf('\n', fenceStart);
                // A fence with no newline after it, such as a one-line "```code```", returns the
                // trimmed text with its fences left in place.
                if (fenceEnd < 0)
                {
                    return trimmed; // malformed — return as-is
                }

                // Find the closing fence
                int closingFence = trimmed.IndexOf("```", fenceEnd);
                // The search starts at the opening line's newline, so it can't match the opening
                // fence again; any match found lies past fenceEnd.
                if (closingFence > fenceEnd)
                {
                    // Takes only the lines between the opening line and the closing fence, which
                    // removes the language tag with the opening line.
                    return trimmed.Substring(fenceEnd + 1, closingFence - fenceEnd - 1).Trim();
                }

                // No closing fence — take everything after the opening line
                return trimmed.Substring(fenceEnd + 1).Trim();
            }

            // Without any fence the text is only trimmed, and no surrounding prose is removed.
            return trimmed;
        }


        /// <summary>
        /// Downloads the screenshot at signedUrl, captures the live browser page, and asks the AI
        /// to explain an "Element not found" failure. Every skip path and every exception yields an
        /// empty string with status 200; only an invalid timeout gives 400.
        /// </summary>
        [HttpGet("getCompareScreenshotResult")]
        public async Task<ActionResult<string>> GetCompareScreenshotResult([FromQuery] string signedUrl, [FromQuery] string instructionDisplayText)
        {
            // Use a unique ID per call so concurrent explain-reason requests never
            // map to the same cancellation token (they all dispose in the finally block).
            string requestId = Guid.NewGuid().ToString();
            // The finally block disposes this id on every path, including the early returns made
            // before StartExecute.
            try
            {
                string errorMessage = string.Empty;
                int timeout = HttpUtils.GetTimeout(Request, ref errorMessage);
                if (timeout < 0)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"GetCompareScreenshotResult ended with error: {errorMessage}");
                    return BadRequest(errorMessage);
                }

                // Checked before StartExecute, so no execution entry or timeout is created when
                // the feature is off or access is limited.
                if (!AppUtils.ShouldUseExplain() || !_userAiAccessLevel.HasFullAccess)
                {
                    return string.Empty;
                }

                _operationExecuteManager.StartExecute(requestId, timeout);
                CancellationToken cancellationToken = _operationExecuteManager.GetCancellationToken(requestId);

                // With no browser running there is nothing to capture, so an empty explanation is
                // returned.
                bool isChromeStarted = _webAutomationIntegratorsRepository.IsWebBrowserStarted();
                if (!isChromeStarted)
                {
                    return string.Empty;
                }

                IWebAutomationIntegrator chromeOrEdgeIntegrator = await _webAutomationIntegratorsRepository.GetChromeOrEdgeIntegrator(true, cancellationToken);
                string elementNotFoundScreenshot = await chromeOrEdgeIntegrator.GetScreenshot(cancellationToken);
                string compareResultTempFilePath = signedUrl;
                string compareResultScreenshot;

                using HttpResponseMessage screenshotPathResponse = await _httpClientWrapper.GetAsync(compareResultTempFilePath, cancellationToken: cancellationToken);

                // A non-success status throws here, and the catch below turns that into an empty
                // string.
                if (!screenshotPathResponse.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Failed to fetch recording time screenshot. Status code: {screenshotPathResponse.StatusCode}");
                }

                // The downloaded bytes are Base64-encoded so they can go into
                // AiMessageContent.Screenshot.
                compareResultScreenshot = Convert.ToBase64String(screenshotPathResponse.Content.ReadAsByteArrayAsync(cancellationToken).Result);
                string instructionText = $"Instruction text: {instructionDisplayText}";

                // The parts go in this order: instruction text first, then the downloaded
                // screenshot, then the live one.
                List<AiMessageContent> aiMessages = new List<AiMessageContent>()
                {
                    AiMessageContent.Text(instructionText),
                    AiMessageContent.Screenshot(compareResultScreenshot),
                    AiMessageContent.Screenshot(elementNotFoundScreenshot),
                };
                AiResponse aiMessage = await _aiPromptService.AskWithPromptAsync(AiRequestType.BrowserCompareScreenshots,
                    aiMessages, "Explain reason for 'Element not found'", cancellationToken, new List<string> { "backend-initiated" });

                // NotSupported becomes an empty explanation. Other error codes fall through, and
                // their Response, or an empty string, is returned.
                if (aiMessage.ErrorCode == AiErrorCode.NotSupported)
                {
                    return string.Empty;
                }

                return aiMessage.Response ?? string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Failed to get screenshot comparison result");
                return string.Empty;
            }
            finally
            {
                _operationExecuteManager.DisposeExecution(requestId);
            }
        }

        /// <summary>
        /// Root cause analysis - NOT IMPLEMENTED YET
        /// </summary>
        [HttpPost("getRootCauseAnalysis")]
        public ActionResult<string> GetRootCauseAnalysis(
            [FromForm] string recordedScreenshot,
            [FromForm] string playbackScreenshot,
            [FromForm] string instructionDisplayText,
            [FromForm] string errorMessage)
        {
            Logger.Error(LogCyvovelContext.BACKEND, "getRootCauseAnalysis is not implemented yet");
            return StatusCode(500, "AI root cause analysis is not implemented yet");
        }

        /// <summary>
        /// Analyzes failure data of a recorder run against a playback run to detect where the
        /// recorded step diverged from the user's actual intended action (misrecording), in
        /// contrast to plain test-step failures, platform bugs or environmental issues.
        /// </summary>
        /// <param name="failureData">Failed step, recorded steps, run step results, parameter data, step code, screenshots and previous analysis</param>
        /// <returns>Analysis of why the step diverged, with the likely recording-time mistake and suggested fix</returns>
        [HttpPost("analyzeStepsRunDivergence")]
        public async Task<ActionResult<StepsRunDivergenceAnalysisResponse>> AnalyzeStepsRunDivergence(
            [FromBody] FailureDataForAIAnalysis failureData)
        {
            // Stays null until validation passes, so the early 400 returns skip the disposal in
            // finally.
            string requestId = null;

            try
            {
                // An empty or missing OriginalRecordedSteps list is rejected before any
                // screenshots are collected.
                if (failureData == null || failureData.OriginalRecordedSteps == null || failureData.OriginalRecordedSteps.Count == 0)
                {
                    Logger.Warn(LogCyvovelContext.BACKEND, "Steps run divergence rejected: failure data is null or has no original recorded steps");
                    return BadRequest(new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = AiErrorCode.PromptError,
                        ErrorMessage = "Invalid or empty failure data"
                    });
                }

                // Each original recorded step slot gets its own two screenshots So we pass all of them at once to AI API
                List<LabeledScreenshot> screenshots = StepsRunDivergenceScreenshots.Collect(failureData);

                // A 400 is returned when none of the recorded steps yields a screenshot, even
                // though steps are present.
                if (screenshots.Count == 0)
                {
                    Logger.Warn(LogCyvovelContext.BACKEND, 
                        $"Steps run divergence rejected: no screenshots on any of the {failureData.OriginalRecordedSteps.Count} original recorded step(s)");
                    return BadRequest(new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = AiErrorCode.PromptError,
                        ErrorMessage = "No screenshots provided"
                    });
                }

                requestId = Guid.NewGuid().ToString();
                CancellationToken token = _operationExecuteManager.GetCancellationToken(requestId);

                // Two prompts are combined. The divergence prompt's text becomes the request
                // message, while the AnalyzeFailureCause prompt supplies model, token limit,
                // temperature, name and tags, plus its text as the first user message.
                IAiPrompt prompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeStepsRunDivergence);
                IAiPrompt systemPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);

                // A missing prompt in either slot ends the call with 500 before any AI request is
                // built.
                if (systemPrompt == null || prompt == null)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"Steps run divergence aborted [requestId={requestId}]: prompt not found");
                    return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = AiErrorCode.PromptError,
                        ErrorMessage = "Prompt not found"
                    });
                }

                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: requestId,
                    message: prompt.GetPromptText(),
                    aiType: AiType.Cloud,
                    model: systemPrompt.Model,
                    maxTokens: systemPrompt.MaxTokens,
                    temperature: systemPrompt.Temperature,
                    promptName: systemPrompt.PromptName,
                    metricTags: systemPrompt.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCause,
                    FeatureName = "Test run failure analysis"
                };

                // User message order matters: system prompt text, then the optional failed-step
                // summary, the JSON data block, the optional recent changes, and the screenshots
                // last.
                aiRequest.UserMessages.Add(AiMessageContent.Text(systemPrompt.GetPromptText()));

                // Failure framing — only for failures. Sits before the data block.
                if (!string.IsNullOrWhiteSpace(failureData.FailedStepNumber))
                {
                    // Added only when FailedStepNumber is non-blank, so a divergence check without
                    // a failed step sends the data block directly after the system text.
                    aiRequest.UserMessages.Add(AiMessageContent.Text(StepsRunDivergenceRequestBuilder.BuildFailedStepSummary(failureData)));
                }

                // The prompt input is serialized with Newtonsoft and sent as a JSON message part,
                // not as plain text.
                string promptInput = JsonConvert.SerializeObject(StepsRunDivergenceRequestBuilder.BuildPromptInput(failureData));
                aiRequest.UserMessages.Add(AiMessageContent.Json(promptInput));

                // A null or empty change list adds no message at all.
                if (failureData.FailedStepChanges != null && failureData.FailedStepChanges.Count > 0)
                {
                    var changeLines = new List<string>
                    {
                        $"Step {failureData.FailedStepNumber} — {failureData.FailedStepChanges.Count} recent change(s):"
                    };

                    foreach (var change in failureData.FailedStepChanges)
                    {
                        // A blank user adds nothing. Example: Source "editor" with User "u1" gives
                        // "(source: editor by u1)"; with no user it gives "(source: editor)".
                        var userPart = string.IsNullOrWhiteSpace(change.User) ? "" : $" by {change.User}";
                        changeLines.Add($"  - [{change.Datetime}] {change.Description} (source: {change.Source}{userPart})");
                    }

                    aiRequest.UserMessages.Add(AiMessageContent.Text(
                        "RECENT CHANGES — you MUST reference these in your analysis:\n"
                        + string.Join("\n", changeLines)));
                }

                // Counted before AddTo, only for the log line that splits screenshots into URI
                // references and inline images.
                int s3ReferenceCount = screenshots.Count(s => s.S3Uri != null);
                StepsRunDivergenceScreenshots.AddTo(aiRequest, screenshots);

                Logger.Info(LogCyvovelContext.BACKEND, 
                    $"Analyzing steps run divergence [requestId={requestId}]: {screenshots.Count} screenshot(s) " +
                    $"({s3ReferenceCount} as S3 references, {screenshots.Count - s3ReferenceCount} inline), " +
                    $"{failureData.OriginalRecordedSteps.Count} original recorded step(s), " +
                    $"{failureData.CurrentRunSteps?.Count ?? 0} current run step(s), " +
                    $"{failureData.LastSuccessfulRuns?.Count ?? 0} last successful run(s), " +
                    $"{failureData.CurrentParameters?.Count ?? 0} parameter(s); " +
                    $"aiType={aiRequest.AiType}, model={aiRequest.Model}");

                // No session id is passed here, unlike the chat endpoints, which pass the one
                // stored under the AnalysisId.
                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, token);

                // The AI's own error code is passed through to the client with status 500.
                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, 
                        $"Steps run divergence AI call returned an error [requestId={requestId}]: " +
                        $"errorCode={aiResponse.ErrorCode}, message={aiResponse.ErrorMessage ?? "(none)"}");
                    return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = aiResponse.ErrorCode,
                        ErrorMessage = aiResponse.ErrorMessage ?? "AI service returned an error"
                    });
                }

                // A null Response becomes an empty string and is rejected just below as an empty
                // reply.
                string responseText = aiResponse.Response?.Trim() ?? "";

                if (string.IsNullOrWhiteSpace(responseText))
                {
                    Logger.Warn(LogCyvovelContext.BACKEND, "AI returned empty response");
                    return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = AiErrorCode.PromptError,
                        ErrorMessage = "AI returned empty response"
                    });
                }

                string cleanedResponse = responseText;

                StepsRunDivergenceAnalysisResponse analysisResult;
                try
                {
                    // The reply must be bare JSON. Unlike the re-analyze path, no fence stripping
                    // happens here, so a fenced reply fails to parse and returns 500.
                    analysisResult = JsonConvert.DeserializeObject<StepsRunDivergenceAnalysisResponse>(cleanedResponse);
                }
                catch (JsonException jsonEx)
                {
                    Logger.Warn(LogCyvovelContext.BACKEND, $"Failed to parse AI response as JSON: {jsonEx.Message}. Response: {responseText}");
                    return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = AiErrorCode.PromptError,
                        ErrorMessage = $"Failed to parse AI response as JSON: {jsonEx.Message}"
                    });
                }

                // StepNumber is treated as one-based, so 0 or a negative value is rejected. A
                // reply of JSON null also ends up here.
                if (analysisResult == null || analysisResult.StepNumber < 1)
                {
                    Logger.Warn(LogCyvovelContext.BACKEND, $"AI returned invalid analysis result. Response: {responseText}");
                    return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorCode = AiErrorCode.PromptError,
                        ErrorMessage = "AI returned invalid analysis result"
                    });
                }

                // Out-of-range values are logged, then clamped rather than rejected. For example,
                // 1.3 becomes 1 and -0.2 becomes 0.
                if (analysisResult.Confidence < 0 || analysisResult.Confidence > 1)
                {
                    Logger.Warn(LogCyvovelContext.BACKEND, $"AI returned invalid confidence value: {analysisResult.Confidence}. Clamping to valid range.");
                    analysisResult.Confidence = Math.Max(0, Math.Min(1, analysisResult.Confidence));
                }

                Logger.Info(LogCyvovelContext.BACKEND, $"Steps run divergence detected at step {analysisResult.StepNumber} with confidence {analysisResult.Confidence:P0}. Problem: {analysisResult.ObjectiveProblem}");
                
                // Forced to None because the deserialized reply could carry any value in this
                // field.
                analysisResult.ErrorCode = AiErrorCode.None;
                analysisResult.SessionId = aiResponse.SessionId;

                // An AnalysisId is issued only when a session id came back. Without one, the
                // client gets no id, and every chat endpoint requires it.
                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                {
                    // The store returns the new key that the follow-up, re-analyze, route, fix,
                    // expression-help, what-next and close endpoints take as AnalysisId.
                    analysisResult.AnalysisId = FailureAnalysisContextStore.Store(new FailureAnalysisContext
                    {
                        SessionId = aiResponse.SessionId
                    });
                }

                return Ok(analysisResult);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error analyzing steps run divergence");
                // The exception message goes back to the client as the error text, with status
                // 500.
                return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                {
                    ErrorCode = AiErrorCode.PromptError,
                    ErrorMessage = ex.Message
                });
            }
            finally
            {
                // Skipped when validation failed before an id was created.
                if (requestId != null)
                {
                    _operationExecuteManager.DisposeExecution(requestId);
                }
            }
        }


        /// <summary>
        /// Continues the stored AI session with a free-text tester message. It splits the
        /// plain-text reply into a short answer, a full answer and marker-derived lists.
        /// </summary>
        [HttpPost("failureAnalysisChatFollowUp")]
        public async Task<ActionResult<FailureAnalysisChatResponse>> FailureAnalysisChatFollowUp(
            [FromBody] FailureAnalysisChatFollowUpRequest request)
        {
            try
            {
                // Message is validated before AnalysisId, so a request missing both reports only
                // the message.
                if (request == null || string.IsNullOrWhiteSpace(request.Message))
                {
                    return BadRequest(new FailureAnalysisChatResponse { ErrorMessage = "message is required" });
                }

                if (string.IsNullOrWhiteSpace(request.AnalysisId))
                {
                    return BadRequest(new FailureAnalysisChatResponse { ErrorMessage = "analysisId is required" });
                }

                var storedContext = FailureAnalysisContextStore.Get(request.AnalysisId);
                // A context that is missing, or that has an empty SessionId, gives 400, because
                // the chat can't continue without the session.
                if (storedContext == null || string.IsNullOrEmpty(storedContext.SessionId))
                {
                    return BadRequest(new FailureAnalysisChatResponse { ErrorMessage = "Analysis context expired or not found. Please start a new analysis." });
                }

                // Only the prompt's model settings are used; its text is not sent, and the request
                // message is empty.
                IAiPrompt chatFollowupPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);
                if (chatFollowupPrompt == null)
                {
                    return StatusCode(500, new FailureAnalysisChatResponse { ErrorMessage = "Prompt not found" });
                }

                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: Guid.NewGuid().ToString(),
                    message: string.Empty, // no prompt template — user message carries the marker
                    aiType: AiType.Cloud,
                    model: chatFollowupPrompt.Model,
                    maxTokens: chatFollowupPrompt.MaxTokens,
                    temperature: chatFollowupPrompt.Temperature,
                    promptName: chatFollowupPrompt.PromptName,
                    metricTags: chatFollowupPrompt.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCause,
                    FeatureName = "Test run failure analysis",
                };

                aiRequest.UserMessages.Add(AiMessageContent.Text(BuildFollowUpMessage(request.Message)));

                // CancellationToken.None means these chat calls have no timeout and no
                // cancellation entry.
                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, CancellationToken.None, storedContext.SessionId);

                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"Chat follow-up AI error: errorCode={aiResponse.ErrorCode}, message={aiResponse.ErrorMessage}");
                    return StatusCode(500, new FailureAnalysisChatResponse { ErrorMessage = aiResponse.ErrorMessage ?? "AI service returned an error" });
                }

                // Updated on the context object returned by the store; a reply without a session
                // id keeps the previous one.
                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                    storedContext.SessionId = aiResponse.SessionId;

                // Parse consolidated markers: [ACTIONABLE], [SUGGESTIONS], [ACTIONS]
                // Parse from the last line backwards — markers must be at the end,
                // never in the middle of the conversation. This prevents false matches
                // on tester input that contains these marker patterns as substrings.
                string fullResponseText = aiResponse.Response?.Trim() ?? "";

                // Extract markers from last line backwards — at most 1 of each type
                List<string> optionLabels = ExtractMarkerLine(ref fullResponseText, "[ACTIONS]:");
                // Markers are removed in this order: [ACTIONS], [SUGGESTIONS], then every
                // [ACTIONABLE] line. This runs before the [FULL_ANSWER] split, so marker lines at
                // the end never leak into Message.
                List<string> suggestions = ExtractMarkerLine(ref fullResponseText, "[SUGGESTIONS]:");
                List<AiSuggestedAction> actionableSuggestions = ExtractActionableMarker(ref fullResponseText);

                // Split into ShortMessage (short answer) and Message (full answer)
                string shortMessage = null;
                // Must match the marker text that BuildFollowUpMessage tells the model to write.
                const string splitMarker = "[FULL_ANSWER]";
                // The first occurrence is used, matched case-insensitively. Without it,
                // shortMessage stays null and Message carries the whole reply.
                int splitIdx = fullResponseText.IndexOf(splitMarker, StringComparison.OrdinalIgnoreCase);
                if (splitIdx >= 0)
                {
                    // Example: "Check login.\n[FULL_ANSWER]\nThe password parameter differs."
                    // gives ShortMessage "Check login." and Message "The password parameter
                    // differs."
                    shortMessage = fullResponseText.Substring(0, splitIdx).Trim();
                    fullResponseText = fullResponseText.Substring(splitIdx + splitMarker.Length).Trim();
                }

                // A list is null, not empty, when its marker was absent or had no items.
                var finalResponse = new FailureAnalysisChatResponse
                {
                    Message = fullResponseText,
                    ShortMessage = shortMessage,
                    SuggestedFollowUps = suggestions,
                    SuggestedActions = optionLabels,
                    ActionableSuggestions = actionableSuggestions,
                };

                return Ok(finalResponse);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error in failure analysis chat follow-up");
                return StatusCode(500, new FailureAnalysisChatResponse { ErrorMessage = ex.Message });
            }
        }


        /// <summary>
        /// Re-asks the stored session under a mode chosen by request.Mode and expects a JSON reply
        /// in the initial analysis format.
        /// </summary>
        [HttpPost("failureAnalysisChatReAnalyze")]
        public async Task<ActionResult<StepsRunDivergenceAnalysisResponse>> FailureAnalysisChatReAnalyze(
            [FromBody] FailureAnalysisReAnalyzeRequest request)
        {
            try
            {
                if (request == null || string.IsNullOrWhiteSpace(request.AnalysisId))
                {
                    return BadRequest(new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorMessage = "analysisId is required"
                    });
                }

                var storedContext = FailureAnalysisContextStore.Get(request.AnalysisId);
                if (storedContext == null || string.IsNullOrEmpty(storedContext.SessionId))
                {
                    return BadRequest(new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorMessage = "Analysis context expired or not found."
                    });
                }

                // Used only for model settings; its text is not sent.
                IAiPrompt reAnalyzePrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);

                // Build the AI prompt from the preserved session context + user's new answer
                string modePrompt;
                // Mode is lowercased, so "B" and "b" match the same branch. Null, "a" and any
                // other value fall to the default branch.
                switch (request.Mode?.ToLowerInvariant())
                {
                    // This branch and Mode C insert TesterInput as given, even when it is blank.
                    case "b":
                        // Mode B: tester suggests their own root cause — ask AI to evaluate
                        modePrompt = $"The tester suggests this might be the root cause: \"{request.TesterInput}\"\n\n" +
                            "Your ONLY job is to evaluate THIS hypothesis against the evidence. " +
                            "Look for specific data points that SUPPORT or CONTRADICT it — " +
                            "for example: 'the username matches the last successful run, so there is no evidence it changed', " +
                            "or 'the parameter value is different from the recording, which supports this theory'.\n\n" +
                            "RULES:\n" +
                            "- Do NOT mention, reference, or redirect to your earlier root cause. Pretend you never had one.\n" +
                            "- Do NOT suggest a fix (omit suggestedFix and fixType). This is purely an evaluation.\n" +
                            "- If you find no evidence supporting the hypothesis, say: 'I don't see evidence in the data that supports this theory' and explain what you checked.\n" +
                            "- If the evidence supports it, say so clearly with the specific data points.\n" +
                            "- Put your evaluation in the 'comments' field.\n\n" +
                            "IMPORTANT: End your 'comments' with a direct question asking the tester: do they still believe this is the root cause, or would they like to continue with your earlier analysis?\n\n" +
                            "This is Mode B — do NOT include suggestedFix or fixType.";
                        break;
                    case "c":
                        // Mode C: evaluate the fix — what root cause would this fix address?
                        modePrompt = $"You suggested this fix: \"{request.TesterInput}\"\n\n" +
                            "What root cause would this fix address? Check the evidence — does that problem actually exist in the data? " +
                            "If yes, confirm what you see that supports it. " +
                            "If no, explain why the evidence doesn't support it — what specific observations make it unlikely. " +
                            "Do NOT redirect to your own earlier suggestion. Focus entirely on evaluating the proposed fix.\n\n" +
                            "This is Mode C — do NOT include suggestedFix in your response.";
                        break;
                    // A blank TesterInput switches to the generic re-analysis question instead of
                    // quoting the tester.
                    default:
                        // Mode A or legacy: re-analyze with AI's suggestion
                        modePrompt = !string.IsNullOrWhiteSpace(request.TesterInput)
                            ? $"You mentioned: \"{request.TesterInput}\"\n\nRe-analyze the failure data with this in mind.\n\nThis is Mode A — include suggestedFix and fixType in your response."
                            : "Re-analyze the failure data. What is the root cause?\n\nThis is Mode A — include suggestedFix and fixType in your response.";
                        break;
                }

                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: Guid.NewGuid().ToString(),
                    message: string.Empty,
                    aiType: AiType.Cloud,
                    model: reAnalyzePrompt.Model,
                    maxTokens: reAnalyzePrompt.MaxTokens,
                    temperature: reAnalyzePrompt.Temperature,
                    promptName: reAnalyzePrompt.PromptName,
                    metricTags: reAnalyzePrompt.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCause,
                    FeatureName = "Test run failure analysis",
                };

                // The mode text is wrapped in a fixed header that tells the model the failure data
                // is already in the conversation, so no data is resent.
                aiRequest.UserMessages.Add(AiMessageContent.Text(
                    "[SIDEKICK: ANALYSIS]\n\n" +
                    "The failure data is already in the conversation from the initial analysis. " +
                    "Re-examine it with the following question:\n\n" +
                    modePrompt + "\n\n" +
                    "Return ONLY a JSON object in the same format as the initial analysis."));

                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, CancellationToken.None, storedContext.SessionId);

                // The 500 body here carries only ErrorMessage; its ErrorCode is not set.
                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    return StatusCode(500, new StepsRunDivergenceAnalysisResponse
                    {
                        ErrorMessage = aiResponse.ErrorMessage ?? "AI service returned an error"
                    });
                }

                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                    storedContext.SessionId = aiResponse.SessionId;

                string responseText = aiResponse.Response?.Trim() ?? "";

                // Strip markdown code fences from JSON response
                if (responseText.StartsWith("```"))
                {
                    // Handles a fenced reply such as "```json\n{...}\n```", which becomes "{...}".
                    // Without a newline, or without a later fence, the text is left unchanged.
                    int firstNewline = responseText.IndexOf('\n');
                    int lastFence = responseText.LastIndexOf("```");
                    if (firstNewline >= 0 && lastFence > firstNewline)
                        responseText = responseText.Substring(firstNewline + 1, lastFence - firstNewline - 1).Trim();
                }

                try
                {
                    // A reply of JSON null, or text that fails to parse, returns 200 with an
                    // ErrorMessage, unlike the initial analysis, which returns 500.
                    var reAnalyzeResult = JsonConvert.DeserializeObject<StepsRunDivergenceAnalysisResponse>(responseText);
                    if (reAnalyzeResult != null)
                    {
                        // SessionId and AnalysisId are set from the server side, whatever the
                        // reply contained, so the client keeps using the same analysis id.
                        reAnalyzeResult.SessionId = storedContext.SessionId;
                        reAnalyzeResult.AnalysisId = request.AnalysisId;
                    }
                    return Ok(reAnalyzeResult ?? new StepsRunDivergenceAnalysisResponse { ErrorMessage = "Failed to parse re-analysis response" });
                }
                catch (JsonException)
                {
                    return Ok(new StepsRunDivergenceAnalysisResponse { ErrorMessage = "Failed to parse re-analysis response" });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error in failure analysis re-analyze");
                return StatusCode(500, new StepsRunDivergenceAnalysisResponse { ErrorMessage = ex.Message });
            }
        }

        /// <summary>
        /// The [FULL_ANSWER] instruction here is what FailureAnalysisChatFollowUp splits on, and
        /// the two strings must stay identical.
        /// </summary>
        private static string BuildFollowUpMessage(string testerMessage)
        {
            // Tester discussion is natural language — no handoff block, no data block.
            return $"[SIDEKICK: FOLLOW_UP]\n\n" +
                   $"The tester says: {testerMessage}\n\n" +
                   "Respond directly to the tester in plain text. Do NOT respond with JSON. Use markdown formatting (bold, bullet points) for readability. \n\n" +
                   "Distinguish between types of input: " +
                   "(A) The tester proposes a DIFFERENT root cause or challenges your finding — evaluate THEIR hypothesis specifically. Examine the evidence FOR and AGAINST their suggestion. Show concrete evidence from the data (e.g. 'I can see the username matches the last successful run'). If their hypothesis doesn't match the evidence, explain WHY with specific observations. If their hypothesis could be valid, acknowledge it honestly. " +
                   "(B) The tester asks a QUESTION — answer concisely without repeating the full analysis. " +
                   "(C) The tester is answering a question YOU asked — incorporate their answer and continue the analysis. \n\n" +
                   "RESPONSE FORMAT — you MUST structure your response with TWO sections separated by the exact marker [FULL_ANSWER]:\n" +
                   "1. First, write a SHORT answer (1-3 sentences) — actionable summary.\n" +
                   "2. Then on a new line write exactly: [FULL_ANSWER]\n" +
                   "3. Then write the FULL detailed answer with complete reasoning and evidence.";
        }

        /// <summary>
        /// Extracts a marker-prefixed line from the response text and returns its '|'-separated items.
        /// When found, the line is removed from responseText so only natural language remains.
        /// Returns null if the marker is not present or has no items.
        /// </summary>
        /// <remarks>
        /// Parses from the last line backwards — prefix is only matched at the start of the trimmed line.
        /// At most 1 marker per type is extracted, from the end of the response.
        /// </remarks>
        private static List<string> ExtractMarkerLine(ref string responseText, string prefix)
        {
            // Splits on '\n' only. Lines kept in the output may still end in '\r'; only the
            // matched line is trimmed.
            string[] lines = responseText.Split('\n');

            // Walk backwards from the last line
            for (int i = lines.Length - 1; i >= 0; i--)
            {
                // Takes the last line that starts with the prefix, whatever lines follow it;
                // earlier matching lines stay in the text.
                string line = lines[i].Trim();
                // Prefix must be at the start of the trimmed line, not anywhere else
                if (line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    // Example: "[ACTIONS]: Retry | | Edit step" gives ["Retry", "Edit step"],
                    // because empty items between pipes are dropped.
                    List<string> actions = line.Substring(prefix.Length).Trim()
                        .Split('|')
                        .Select(s => s.Trim())
                        .Where(s => !string.IsNullOrEmpty(s))
                        .ToList();

                    // Remove this line from the response
                    string[] remainingLines = lines.Take(i).Concat(lines.Skip(i + 1)).ToArray();
                    // The matched line is removed even when it yields no items, so a bare
                    // "[ACTIONS]:" line is removed and null is returned.
                    responseText = string.Join("\n", remainingLines).TrimEnd();

                    return actions.Count > 0 ? actions : null;
                }
            }

            // The text is left unchanged when no line matches.
            return null;
        }

        /// <summary>
        /// Extracts [ACTIONABLE]: lines and returns them along with the response text
        /// having those lines removed. Each actionable is a JSON-serialized AiSuggestedAction.
        /// Returns null if none found.
        /// </summary>
        /// <remarks>
        /// The prefix is only matched at the start of the trimmed line.
        /// Multiple actionables can appear (one per line).
        /// </remarks>
        private static List<AiSuggestedAction> ExtractActionableMarker(ref string responseText)
        {
            // Unlike ExtractMarkerLine, this walks forward and collects every matching line.
            string[] lines = responseText.Split('\n');
            List<AiSuggestedAction> actionables = new List<AiSuggestedAction>();
            List<string> keptLines = new List<string>();

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // Prefix must be at the start of the trimmed line
                if (!line.StartsWith("[ACTIONABLE]:", StringComparison.OrdinalIgnoreCase))
                {
                    // Non-matching lines are kept untrimmed, preserving their original
                    // indentation.
                    keptLines.Add(lines[i]);
                    continue;
                }

                // Example: "[ACTIONABLE]: {\"ActionId\":\"x1\"}" yields one AiSuggestedAction
                // whose ActionId is "x1".
                string jsonPayload = line.Substring("[ACTIONABLE]:".Length).Trim();
                try
                {
                    // Invalid JSON, a null result, or a blank ActionId drops that line silently.
                    var action = JsonConvert.DeserializeObject<AiSuggestedAction>(jsonPayload);
                    if (action != null && !string.IsNullOrWhiteSpace(action.ActionId))
                        actionables.Add(action);
                }
                catch (JsonException) { }
            }

            // Clean accumulated lines
            if (actionables.Count > 0)
            {
                // The text is rewritten only when at least one action parsed. If every marker line
                // fails, the raw marker lines stay in the response.
                responseText = string.Join("\n", keptLines).TrimEnd();
            }

            return actionables.Count > 0 ? actionables : null;
        }


        /// <summary>
        /// Asks the stored session to classify the tester message. Every failure after validation
        /// falls back to intent "re_analyze" with the message as Context, always with status 200.
        /// </summary>
        [HttpPost("failureAnalysisChatRoute")]
        public async Task<ActionResult<FailureAnalysisRouterResponse>> FailureAnalysisChatRoute(
            [FromBody] FailureAnalysisRouterRequest request)
        {
            try
            {
                if (request == null || string.IsNullOrWhiteSpace(request.Message))
                {
                    return BadRequest(new FailureAnalysisRouterResponse { ErrorMessage = "message is required" });
                }

                if (string.IsNullOrWhiteSpace(request.AnalysisId))
                {
                    return BadRequest(new FailureAnalysisRouterResponse { ErrorMessage = "analysisId is required" });
                }

                var storedContext = FailureAnalysisContextStore.Get(request.AnalysisId);
                if (storedContext == null || string.IsNullOrEmpty(storedContext.SessionId))
                {
                    return BadRequest(new FailureAnalysisRouterResponse { ErrorMessage = "Analysis context expired or not found." });
                }

                IAiPrompt routerPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCauseRouter);
                IAiPrompt chatFollowupPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);

                // The model comes from the AnalyzeFailureCause prompt, while token limit,
                // temperature, name and tags come from the router prompt.
                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: Guid.NewGuid().ToString(),
                    message: string.Empty,
                    aiType: AiType.Cloud,
                    model: chatFollowupPrompt.Model,
                    maxTokens: routerPrompt.MaxTokens,
                    temperature: routerPrompt.Temperature,
                    promptName: routerPrompt.PromptName,
                    metricTags: routerPrompt.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCauseRouter,
                    FeatureName = "Test run failure analysis",
                };

                // A single message carries the router prompt text, the client's current UI state,
                // and the tester message in quotes.
                aiRequest.UserMessages.Add(AiMessageContent.Text(
                    $"{routerPrompt.GetPromptText()}\n\nCurrent UI state: {request.CurrentState}\nTester says: \"{request.Message}\""));

                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, CancellationToken.None, storedContext.SessionId);

                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    // An AI error is not reported to the client; the call degrades to the default
                    // re-analyze intent.
                    return Ok(new FailureAnalysisRouterResponse { Intent = "re_analyze", Context = request.Message });
                }

                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                    storedContext.SessionId = aiResponse.SessionId;

                string responseText = aiResponse.Response?.Trim() ?? "";

                try
                {
                    // A reply of JSON null, or text that fails to parse, gives the same default
                    // intent.
                    var routerResult = JsonConvert.DeserializeObject<FailureAnalysisRouterResponse>(responseText);
                    return Ok(routerResult ?? new FailureAnalysisRouterResponse { Intent = "re_analyze", Context = request.Message });
                }
                catch (JsonException)
                {
                    return Ok(new FailureAnalysisRouterResponse { Intent = "re_analyze", Context = request.Message });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error in failure analysis router");
                return Ok(new FailureAnalysisRouterResponse { Intent = "re_analyze", Context = request.Message });
            }
        }


        /// <summary>
        /// Asks the stored session for a fix. A reply that is not JSON is returned whole as Summary
        /// with status 200.
        /// </summary>
        [HttpPost("failureAnalysisChatSuggestFix")]
        public async Task<ActionResult<FailureAnalysisSolutionResponse>> FailureAnalysisChatSuggestFix(
            [FromBody] FailureAnalysisSolutionRequest request)
        {
            try
            {
                if (request == null || string.IsNullOrWhiteSpace(request.AnalysisId))
                {
                    return BadRequest(new FailureAnalysisSolutionResponse { ErrorMessage = "analysisId is required" });
                }

                var storedContext = FailureAnalysisContextStore.Get(request.AnalysisId);
                if (storedContext == null || string.IsNullOrEmpty(storedContext.SessionId))
                {
                    return BadRequest(new FailureAnalysisSolutionResponse { ErrorMessage = "Analysis context expired or not found." });
                }

                IAiPrompt fixPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCauseFix);
                IAiPrompt chatFollowupPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);

                // Same split as the router: the model comes from AnalyzeFailureCause, and the
                // other settings from the fix prompt.
                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: Guid.NewGuid().ToString(),
                    message: string.Empty,
                    aiType: AiType.Cloud,
                    model: chatFollowupPrompt.Model,
                    maxTokens: fixPrompt.MaxTokens,
                    temperature: fixPrompt.Temperature,
                    promptName: fixPrompt.PromptName,
                    metricTags: fixPrompt.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCauseFix,
                    FeatureName = "Test run failure analysis",
                };

                // The fix prompt text is the only message; the failure data comes from the earlier
                // turns of the session.
                aiRequest.UserMessages.Add(AiMessageContent.Text(fixPrompt.GetPromptText()));

                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, CancellationToken.None, storedContext.SessionId);

                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"Solution builder AI error: errorCode={aiResponse.ErrorCode}, message={aiResponse.ErrorMessage}");
                    return StatusCode(500, new FailureAnalysisSolutionResponse { ErrorMessage = aiResponse.ErrorMessage ?? "AI service returned an error" });
                }

                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                    storedContext.SessionId = aiResponse.SessionId;

                string responseText = aiResponse.Response?.Trim() ?? "";

                // Strip markdown code fences if present
                if (responseText.StartsWith("```"))
                {
                    // The same fence stripping as re-analyze: it keeps the text between the first
                    // newline and the last fence.
                    int firstNewline = responseText.IndexOf('\n');
                    int lastFence = responseText.LastIndexOf("```");
                    if (firstNewline >= 0 && lastFence > firstNewline)
                        responseText = responseText.Substring(firstNewline + 1, lastFence - firstNewline - 1).Trim();
                }

                try
                {
                    var solutionResult = JsonConvert.DeserializeObject<FailureAnalysisSolutionResponse>(responseText);
                    // A JSON null reply, or text that fails to parse, falls back to the stripped
                    // text as Summary.
                    return Ok(solutionResult ?? new FailureAnalysisSolutionResponse { Summary = responseText });
                }
                catch (JsonException)
                {
                    return Ok(new FailureAnalysisSolutionResponse { Summary = responseText });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error in failure analysis solution builder");
                return StatusCode(500, new FailureAnalysisSolutionResponse { ErrorMessage = ex.Message });
            }
        }


        /// <summary>
        /// Same flow as suggest-fix, under the expression-help prompt. Text that is not JSON comes
        /// back as Explanation.
        /// </summary>
        [HttpPost("failureAnalysisChatExpressionHelp")]
        public async Task<ActionResult<FailureAnalysisExpressionHelpResponse>> FailureAnalysisChatExpressionHelp(
            [FromBody] FailureAnalysisSolutionRequest request)
        {
            try
            {
                if (request == null || string.IsNullOrWhiteSpace(request.AnalysisId))
                {
                    return BadRequest(new FailureAnalysisExpressionHelpResponse { ErrorMessage = "analysisId is required" });
                }

                var storedContext = FailureAnalysisContextStore.Get(request.AnalysisId);
                if (storedContext == null || string.IsNullOrEmpty(storedContext.SessionId))
                {
                    return BadRequest(new FailureAnalysisExpressionHelpResponse { ErrorMessage = "Analysis context expired or not found." });
                }

                IAiPrompt promptObj = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCauseExpressionHelp);
                IAiPrompt chatFollowupPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);

                // The model comes from AnalyzeFailureCause, and the other settings from the
                // expression-help prompt.
                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: Guid.NewGuid().ToString(),
                    message: string.Empty,
                    aiType: AiType.Cloud,
                    model: chatFollowupPrompt.Model,
                    maxTokens: promptObj.MaxTokens,
                    temperature: promptObj.Temperature,
                    promptName: promptObj.PromptName,
                    metricTags: promptObj.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCauseExpressionHelp,
                    FeatureName = "Test run failure analysis",
                };

                aiRequest.UserMessages.Add(AiMessageContent.Text(promptObj.GetPromptText()));

                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, CancellationToken.None, storedContext.SessionId);

                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"Expression help AI error: errorCode={aiResponse.ErrorCode}, message={aiResponse.ErrorMessage}");
                    return StatusCode(500, new FailureAnalysisExpressionHelpResponse { ErrorMessage = aiResponse.ErrorMessage ?? "AI service returned an error" });
                }

                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                    storedContext.SessionId = aiResponse.SessionId;

                string responseText = aiResponse.Response?.Trim() ?? "";

                // Strip markdown code fences if present
                if (responseText.StartsWith("```"))
                {
                    int firstNewline = responseText.IndexOf('\n');
                    int lastFence = responseText.LastIndexOf("```");
                    if (firstNewline >= 0 && lastFence > firstNewline)
                        responseText = responseText.Substring(firstNewline + 1, lastFence - firstNewline - 1).Trim();
                }

                try
                {
                    var result = JsonConvert.DeserializeObject<FailureAnalysisExpressionHelpResponse>(responseText);
                    // A JSON null reply, or text that fails to parse, falls back to the stripped
                    // text as Explanation.
                    return Ok(result ?? new FailureAnalysisExpressionHelpResponse { Explanation = responseText });
                }
                catch (JsonException)
                {
                    return Ok(new FailureAnalysisExpressionHelpResponse { Explanation = responseText });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error in failure analysis expression help");
                return StatusCode(500, new FailureAnalysisExpressionHelpResponse { ErrorMessage = ex.Message });
            }
        }

        /// <summary>
        /// What-next: suggests after-you-fix-it next steps using the existing session context.
        /// </summary>
        [HttpPost("failureAnalysisChatWhatNext")]
        public async Task<ActionResult<FailureAnalysisChatResponse>> FailureAnalysisChatWhatNext(
            [FromBody] FailureAnalysisSolutionRequest request)
        {
            // Same session lookup and prompt split as suggest-fix, but the reply is plain markdown
            // and is never parsed.
            try
            {
                if (request == null || string.IsNullOrWhiteSpace(request.AnalysisId))
                    return BadRequest(new FailureAnalysisChatResponse { ErrorMessage = "analysisId is required" });

                var storedContext = FailureAnalysisContextStore.Get(request.AnalysisId);
                if (storedContext == null || string.IsNullOrEmpty(storedContext.SessionId))
                    return BadRequest(new FailureAnalysisChatResponse { ErrorMessage = "Analysis context expired or not found." });

                IAiPrompt promptObj = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCauseWhatNext);
                IAiPrompt chatFollowupPrompt = PromptRegistry.GetPrompt(AiRequestType.AnalyzeFailureCause);

                AiStructuredRequest aiRequest = new AiStructuredRequest(
                    messageId: Guid.NewGuid().ToString(),
                    message: string.Empty,
                    aiType: AiType.Cloud,
                    model: chatFollowupPrompt.Model,
                    maxTokens: promptObj.MaxTokens,
                    temperature: promptObj.Temperature,
                    promptName: promptObj.PromptName,
                    metricTags: promptObj.MetricTags)
                {
                    RequestType = AiRequestType.AnalyzeFailureCauseWhatNext,
                    FeatureName = "Test run failure analysis",
                };

                aiRequest.UserMessages.Add(AiMessageContent.Text(promptObj.GetPromptText()));

                AiResponse aiResponse = await _aiService.ChatStructuredAsync(aiRequest, CancellationToken.None, storedContext.SessionId);

                if (aiResponse.ErrorCode != AiErrorCode.None)
                {
                    Logger.Error(LogCyvovelContext.BACKEND, $"What-next AI error: errorCode={aiResponse.ErrorCode}, message={aiResponse.ErrorMessage}");
                    return StatusCode(500, new FailureAnalysisChatResponse { ErrorMessage = aiResponse.ErrorMessage ?? "AI service returned an error" });
                }

                // Keeps the stored session id current, so later chat calls continue from this
                // turn.
                if (!string.IsNullOrEmpty(aiResponse.SessionId))
                    storedContext.SessionId = aiResponse.SessionId;

                // What-next returns plain markdown — pass through as Message for display
                return Ok(new FailureAnalysisChatResponse
                {
                    Message = aiResponse.Response?.Trim() ?? "No recommendations available."
                });
            }
            catch (Exception ex)
            {
                // Errors here use FailureAnalysisChatResponse, so the client sees the same shape
                // as on success.
                Logger.Error(ex, LogCyvovelContext.BACKEND, "Error in failure analysis what-next");
                return StatusCode(500, new FailureAnalysisChatResponse { ErrorMessage = ex.Message });
            }
        }

        /// <summary>
        /// Removes the stored context. Later calls with this AnalysisId get the "expired or not
        /// found" 400.
        /// </summary>
        [HttpPost("failureAnalysisChatClose")]
        public ActionResult FailureAnalysisChatClose([FromBody] FailureAnalysisChatCloseRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.AnalysisId))
                return BadRequest(new FailureAnalysisChatResponse { ErrorMessage = "analysisId is required" });

            FailureAnalysisContextStore.Remove(request.AnalysisId);
            // Returns 200 after Remove without checking its outcome, so closing an unknown id also
            // returns 200.
            return Ok();
        }
    }
}
