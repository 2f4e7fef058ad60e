/*
 * Exposes local HTTP endpoints for a player engine: liveness checks, setters that change shared
 * state (user data, automation engine, log level, recording mode, driver logs, gateway context),
 * screenshot and QR-code helpers, uploads handed to the gateway client, and closing the running
 * apps. The proxy route builds a forward request from the incoming one. PUT requests whose URL
 * looks like an S3 PutObject take a dedicated path when a feature flag is on: each proxy for the
 * URI is tried, then a direct connection, with a fresh clone of the request per attempt. Other
 * requests go through the shared HTTP client wrapper, and the reply is passed back as binary or
 * text. Several endpoints change process-wide state (static settings, log level, flags on the
 * shared proxy), so their effects outlast the request.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NLog;
using WeltaRa.Model;
using WeltaRa.Utils;
using WeltaRa.Utils.Http;
using Cyvovel.Player.DTOs;
using TelraVan.Player.ApplicationUserData;
using TelraVan.Player.FeatureFlags;
using CyvovelAI;
using TelraVan.WebRecorder.Context;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.Sap;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using WeltaRa.Log;
using Cyvovel.SapGui.Interfaces;

namespace Cyvovel.Player.Controllers;

public class EngineController : CyvovelControllerBase
{
    private readonly IApplicationUserDataService _applicationUserDataService;
    private readonly IFeatureFlagService _featureFlagService;
    private readonly IHttpClientWrapper _httpClientWrapper;
    /// <summary>
    /// Shared proxy whose flags (certificate validation skipping, bypass) are toggled by the proxy
    /// and version-fetching endpoints and therefore affect other requests using it.
    /// </summary>
    private readonly IDynamicWebProxy _webProxy;
    private readonly ISapGuiPlayer _sapGuiPlayer;
    private readonly IPlayRunner _playRunner;
    private readonly IRecorderLogic _recorder;
    /// <summary>
    /// Supplies the HTTP clients for S3 uploads, one per proxy URL plus a proxy-less one, used only
    /// when the dedicated S3 client feature flag is enabled.
    /// </summary>
    private readonly IS3HttpClientProvider _s3HttpClientProvider;
    private readonly LocotaGatewayClient _locotaGatewayClient;

    public EngineController(IApplicationUserDataService applicationUserDataService, IFeatureFlagService featureFlagService, IHttpClientWrapper httpClientWrapper, IDynamicWebProxy webProxy, ISapGuiPlayer sapGuiPlayer, IPlayRunner playRunner, IRecorderLogic recorderLogic, IS3HttpClientProvider s3HttpClientProvider, LocotaGatewayClient locotaGatewayClient)
    {
        _applicationUserDataService = applicationUserDataService;
        _featureFlagService = featureFlagService;
        _httpClientWrapper = httpClientWrapper;
        _webProxy = webProxy;
        _sapGuiPlayer = sapGuiPlayer;
        _playRunner = playRunner;
        _recorder = recorderLogic;
        _s3HttpClientProvider = s3HttpClientProvider;
        _locotaGatewayClient = locotaGatewayClient;
    }

    /// <summary>
    /// Returns 200 with no body once the controller can be reached, so a caller can poll it until
    /// the engine is up.
    /// </summary>
    [HttpGet("initialized")]
    public ActionResult<bool> Initialized()
    {
        return Ok();
    }

    /// <summary>
    /// Always answers 200 with no body, so any reply means the process is alive.
    /// </summary>
    [HttpGet("heartbeat")]
    public IActionResult Heartbeat()
    {
        return Ok();
    }

    [HttpPost("setUserData")]
    public IActionResult SetUserData([FromBody] ApplicationUserData userData)
    {
        // Any failure from the service is logged and turned into a 500 with a fixed message, so
        // the caller never sees the exception details.
        try
        {
            _applicationUserDataService.SetUserData(userData);
            return Ok();
        }
        catch (Exception e)
        {
            Logger.Error(e, LogCyvovelContext.General, "Error setting user data");
            return StatusCode(500, "Error setting user data");
        }
    }

    [HttpPost("updateAutomationEngine")]
    public IActionResult UpdateAutomationEngine([FromBody] UpdateAutomationEngineDto dto)
    {
        try
        {
            _applicationUserDataService.UpdateUsePlaywright(dto.UsePlaywright);
            return Ok();
        }
        catch (Exception e)
        {
            Logger.Error(e, LogCyvovelContext.General, "Error updating automation engine");
            return StatusCode(500, "Error updating automation engine");
        }
    }

    [HttpPost("setDebugMode")]
    public ActionResult SetDebugMode([FromBody] bool isDebugMode)
    {

        // True lowers the minimum log level to Trace for the whole process, while false restores
        // the application's configured minimum rather than a hard-coded level.
        if (isDebugMode)
        {
            Logger.Info(LogCyvovelContext.Engine, "-start debug mode-");
            LoggerManager.SetMinimumLogLevel(LogLevel.Trace);
        }
        else
        {
            Logger.Info(LogCyvovelContext.Engine, "-stop debug mode-");
            LogLevel appLogLevel = LoggerManager.GetApplicationMinimumLogLevel();
            LoggerManager.SetMinimumLogLevel(appLogLevel);
        }

        return Ok();
    }

    [HttpPost("setNewAUTMode")]
    public ActionResult SetNewAUTMode([FromBody] bool isNewAUTMode)
    {
        Logger.Info(LogCyvovelContext.Engine, $"-set new AUT mode: {isNewAUTMode}-");
        // Static setting, so the mode applies to every later recording in the process until it is
        // set again.
        RecordingSettings.IsNewAUTMode = isNewAUTMode;
        return Ok();
    }

    [HttpPost("setCyvovelContext")]
    public IActionResult SetCyvovelContext([FromBody] CyvovelContextDto context)
    {
        try
        {
            Logger.Info(LogCyvovelContext.General, "Setting Cyvovel context for Locota Gateway: " + context.CyvovelUrl);
            _locotaGatewayClient.SetCyvovelContext(context.CyvovelUrl, context.AuthToken);
            return Ok();
        }
        catch (Exception e)
        {
            Logger.Error(e, LogCyvovelContext.General, "Error setting Cyvovel context");
            return StatusCode(500, "Error setting Cyvovel context");
        }
    }

    [HttpPost("setDriverLogsEnabled")]
    public ActionResult SetDriverLogsEnabled([FromBody] bool enableDriverLogs)
    {
        // Written to the current web context, so the setting reaches driver sessions that read
        // this context from then on.
        WebContext.CurrentContext.EnableDriverLogs = enableDriverLogs;

        Logger.Info(LogCyvovelContext.Engine, $"Driver logs {(enableDriverLogs ? "enabled" : "disabled")}");
        return Ok();
    }

    [HttpPost("scanQrCode")]
    public IActionResult ScanQrCode([FromForm] string path)
    {
        // A false return becomes 400, while on success the scan result is serialized as JSON.
        var ok = TotpUtils.ScanQrCode(path, out ScanQrCodeResult result);
        if (!ok)
            return new BadRequestObjectResult("Invalid input file");

        return new JsonResult(result);
    }

    [HttpPost("fetchFioriVersions")]
    public async Task<ActionResult<Dictionary<string, string>>> FetchFioriVersions([FromBody] List<string> baseUrls)
    {
        var versions = new Dictionary<string, string>();
        var client = _httpClientWrapper.GetClient();
        // The per-URL requests share one client, and certificate validation is switched off on the
        // shared proxy for the whole loop and switched back on in the finally block, even if the
        // loop throws.
        _webProxy.SkipServerCertificateValidation = true;
        try
        {
            foreach (var baseUrl in baseUrls)
            {
                try
                {
                    var url = baseUrl + "/sap/public/bc/ui5_ui5/resources/sap-ui-version.json";
                    // Each base URL gets its own 5-second timeout, so one slow host cannot stall
                    // the others beyond that.
                    using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                    using var response = await client.GetAsync(url, cts.Token);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        dynamic? jsonObj = JsonConvert.DeserializeObject(content);
                        // Only URLs whose reply parses to JSON with a non-null version field get
                        // an entry. For example, with two base URLs where one times out, the
                        // result holds one key; failures are logged as warnings and never fail the
                        // whole call.
                        if (jsonObj?.version != null)
                            versions[baseUrl] = jsonObj.version.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, LogCyvovelContext.Engine, "Error fetching Fiori version from " + baseUrl);
                }
            }
        }
        finally
        {
            _webProxy.SkipServerCertificateValidation = false;
        }
        return Ok(versions);
    }

    [HttpGet("getScreenshot")]
    public ActionResult<string> GetScreenshot(bool captureAllScreens = false)
    {
        try
        {
            // The flag picks all screens when true and only the current monitor when false.
            var screenshot = captureAllScreens 
                ? ImageHelper.GetScreenshotImageAsBase64(captureAllScreens)
                : ImageHelper.GetCurrentMonitorScreenshotAsBase64();
            // An empty or null image string falls through to the same Problem response as an
            // exception.
            if (!string.IsNullOrEmpty(screenshot))
            {
                return Ok(screenshot);
            }
        }
        catch (Exception ex)
        {
            string target = captureAllScreens ? "active" : "primary";
            Logger.Error(ex, $"Failed to capture screenshot for {target} screen");
        }

        return Problem("Failed to capture screenshot");
    }

    /// <summary>
    /// Handles OPTIONS, GET, POST, PUT, PATCH and DELETE requests on the proxy route.
    /// </summary>
    [HttpOptions("proxy")]
    [HttpGet("proxy")]
    [HttpPost("proxy")]
    [HttpPut("proxy")]
    [HttpPatch("proxy")]
    [HttpDelete("proxy")]
    [RequestSizeLimit(150000000)] // Set the maximum request size to 150MB
    public async Task<IActionResult> ProxyRequest()
    {
        // Filled by GetForwardUrl when it cannot derive a URL, and returned as the 400 body in
        // that case.
        string? errorMessage = null;
        var forwardUrl = HttpUtils.GetForwardUrl(Request, ref errorMessage);

        if (string.IsNullOrWhiteSpace(forwardUrl))
        {
            return BadRequest(errorMessage);
        }

        // Detect S3 upload request for special handling
        bool isS3Upload = IsS3UploadRequest(forwardUrl);

        try
        {
            // Sets the bypass flag on the shared proxy when the request asks for it; this method
            // does not reset the flag.
            if (HttpUtils.ShouldBypassProxy(Request))
            {
                _webProxy.ShouldBypassProxy = true;
            }

            var forwardRequest = await HttpUtils.CreateForwardRequest(Request, forwardUrl);
            try
            {
                // Both conditions must hold: an S3 upload with the flag off still goes through the
                // generic proxy, though S3-specific error messages are still used in the catch
                // blocks.
                if (isS3Upload && _featureFlagService.IsEnabled(Feature.DedicatedS3HttpClient))
                {
                    return await HandleS3Upload(forwardRequest, forwardUrl);
                }

                return await HandleGenericProxy(forwardRequest);
            }
            finally
            {
                // The forward request is disposed once handling returns or throws, after both
                // handlers have finished sending it.
                forwardRequest?.Dispose();
            }
        }
        catch (ProxyException ex)
        {
            // S3 uploads report the trimmed file name and the whole exception chain, while other
            // requests only get the top-level message.
            if (isS3Upload)
            {
                string fileName = ExtractS3FileName(forwardUrl);
                Logger.Error(ex, LogCyvovelContext.Proxy, $"[S3Upload] Proxy exception during upload! File: {fileName}, Error: {errorMessage}");
                return StatusCode(503, $"S3 upload failed for file: {fileName}. Error: {GetFullExceptionMessage(ex)}");
            }

            Logger.Error(ex, LogCyvovelContext.Proxy, $"Proxy error occurred while proxying the request to URL: {forwardUrl}. Details: {errorMessage}");
            return StatusCode(503, ex.Message);
        }
        catch (Exception ex)
        {
            if (isS3Upload)
            {
                string fileName = ExtractS3FileName(forwardUrl);
                string fullMessage = GetFullExceptionMessage(ex);
                Logger.Error(ex, LogCyvovelContext.Proxy, $"[S3Upload] Exception during upload! File: {fileName}, Error: {fullMessage}");
                return StatusCode(500, $"S3 upload exception: {fullMessage}");
            }

            Logger.Error(ex, LogCyvovelContext.Proxy, $"Error occurred while proxying the request to URL: {forwardUrl}");
            return StatusCode(500, "Error occurred while proxying the request");
        }
    }

    /// <summary>
    /// Handles S3 upload requests with enhanced logging, DedicatedS3HttpClient, and proxy fallback.
    /// </summary>
    private async Task<IActionResult> HandleS3Upload(HttpRequestMessage forwardRequest, string forwardUrl)
    {
        string fileName = ExtractS3FileName(forwardUrl);

        // A missing Content-Length counts as zero, so a body without a known length is rejected as
        // empty before any send is attempted.
        if ((forwardRequest.Content?.Headers.ContentLength ?? 0) == 0)
        {
            Logger.Error(LogCyvovelContext.Proxy, $"[S3Upload] Request body is empty! File: {fileName}, ContentLength header: {Request.ContentLength}");
            return StatusCode(500, $"S3 upload failed: request body is empty. File: {fileName}, ContentLength header: {Request.ContentLength}");
        }

        // Resolves to either a successful proxied response or the direct-connection response; the
        // direct send's exceptions propagate to ProxyRequest's catch blocks.
        var (response, lastProxyException) = await SendS3RequestWithProxyFallback(forwardRequest, forwardUrl, fileName);

        if (response == null)
        {
            return StatusCode(503, $"S3 upload failed: all attempts failed for file: {fileName}. Last error: {lastProxyException}");
        }

        using (response)
        {
            // The S3 request id is copied into the log lines so a failed upload can be matched to
            // the storage side; "N/A" when the header is absent.
            string s3RequestId = response.Headers.Contains("x-amz-request-id") ? response.Headers.GetValues("x-amz-request-id").FirstOrDefault() : "N/A";
            string responseBody = response.Content != null ? await response.Content.ReadAsStringAsync() : string.Empty;

            if (!response.IsSuccessStatusCode)
            {
                Logger.Error(LogCyvovelContext.Proxy, $"[S3Upload] Failed! File: {fileName}, Status: {(int)response.StatusCode}, S3RequestId: {s3RequestId}, Response: {responseBody}");
                // A non-success status from S3 is passed straight back to the caller together with
                // the S3 response body.
                return StatusCode((int)response.StatusCode, $"S3 upload failed ({(int)response.StatusCode}): {responseBody}");
            }

            // A success status alone is not trusted: a body containing an error element turns it
            // into a 500.
            if (!string.IsNullOrEmpty(responseBody) && responseBody.Contains("<Error>"))
            {
                Logger.Error(LogCyvovelContext.Proxy, $"[S3Upload] S3 returned 200 with error body! File: {fileName}, S3RequestId: {s3RequestId}, Response: {responseBody}");
                return StatusCode(500, $"S3 upload failed: S3 returned error in response body: {responseBody}");
            }

            // A successful upload is expected to carry an ETag, so its absence is also reported as
            // a failure.
            bool hasEtag = response.Headers.ETag != null;
            if (!hasEtag)
            {
                Logger.Error(LogCyvovelContext.Proxy, $"[S3Upload] S3 returned 200 but ETag header is missing! File: {fileName}, S3RequestId: {s3RequestId}");
                return StatusCode(500, $"S3 upload failed: ETag header missing from response. File: {fileName}, S3RequestId: {s3RequestId}");
            }

            // Success returns only S3's status code, with no body.
            return StatusCode((int)response.StatusCode);
        }
    }

    private async Task<(HttpResponseMessage Response, string? LastError)> SendS3RequestWithProxyFallback(
        HttpRequestMessage forwardRequest, string forwardUrl, string fileName)
    {
        var forwardUri = new Uri(forwardUrl);
        // The proxies are tried in the order returned, and the first success status wins.
        var proxies = _webProxy.GetProxiesForUri(forwardUri);
        string? lastError = null;

        if (proxies != null && proxies.Count > 0)
        {
            foreach (var proxyUrl in proxies)
            {
                try
                {
                    var client = _s3HttpClientProvider.GetClient(proxyUrl, _webProxy.Credentials);
                    // A sent HttpRequestMessage cannot be sent again, so every attempt gets its
                    // own clone and the original stays unsent.
                    using var clonedRequest = await CloneHttpRequestMessageAsync(forwardRequest);
                    var response = await client.SendAsync(clonedRequest, HttpCompletionOption.ResponseContentRead, default);
                    if (response.IsSuccessStatusCode)
                    {
                        return (response, null);
                    }
                    // The status code is read before the response is disposed, because only the
                    // error text is kept for a failed proxy.
                    int statusCode = (int)response.StatusCode;
                    response.Dispose();
                    lastError = $"proxy {proxyUrl} returned status {statusCode}";
                    Logger.Error(LogCyvovelContext.Proxy, $"[S3Upload] Failed with proxy {proxyUrl} for file: {fileName}, Status: {statusCode}");
                }
                catch (Exception ex)
                {
                    lastError = GetFullExceptionMessage(ex);
                    Logger.Error(ex, LogCyvovelContext.Proxy, $"[S3Upload] Failed with proxy {proxyUrl} for file: {fileName}");
                }
            }
            // Reached only after every proxy failed; with no proxies at all the direct connection
            // is used at once without this log.
            Logger.Info(LogCyvovelContext.Proxy, $"[S3Upload] All proxies failed for file: {fileName}, falling back to direct connection");
        }

        // Null proxy and credentials request a client that connects directly.
        var directClient = _s3HttpClientProvider.GetClient(null, null);
        using var directRequest = await CloneHttpRequestMessageAsync(forwardRequest);
        var directResponse = await directClient.SendAsync(directRequest, HttpCompletionOption.ResponseContentRead, default);
        // The direct response is returned whatever its status, leaving HandleS3Upload to judge it.
        return (directResponse, null);
    }

    /// <summary>
    /// Clones an HttpRequestMessage for retry purposes.
    /// </summary>
    private static async Task<HttpRequestMessage> CloneHttpRequestMessageAsync(HttpRequestMessage original)
    {
        // Copies the method, URI and headers, so an attempt through any client sends the same
        // request.
        var clone = new HttpRequestMessage(original.Method, original.RequestUri);

        foreach (var header in original.Headers)
        {
            clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        if (original.Content != null)
        {
            // The body is read into memory once per clone, so for a 150 MB upload each attempt
            // holds a full copy of it in memory.
            byte[] contentBytes = await original.Content.ReadAsByteArrayAsync();
            clone.Content = new ByteArrayContent(contentBytes);

            foreach (var header in original.Content.Headers)
            {
                // Content headers such as Content-Type and Content-Length belong to the content
                // object and must be copied separately from the request headers.
                clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        return clone;
    }

    /// <summary>
    /// Handles standard (non-S3) proxy requests via IHttpClientWrapper.
    /// </summary>
    private async Task<IActionResult> HandleGenericProxy(HttpRequestMessage forwardRequest)
    {
        // The response's status is relayed whether it succeeded or not; only send failures throw.
        using var response = await _httpClientWrapper.SendAsync(forwardRequest);
        try
        {
            var contentType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
            // The first content encoding, lower-cased, is passed to the helpers that read the
            // body.
            var contentEncoding = response.Content.Headers.ContentEncoding?.FirstOrDefault()?.ToLowerInvariant();

            // Binary media types are returned as raw bytes with the upstream type and an explicit
            // length, bypassing text decoding.
            if (HttpUtils.IsBinaryContent(contentType))
            {
                var contentBytes = await HttpUtils.GetBinaryContent(response, contentEncoding);
                Response.ContentType = contentType;
                Response.ContentLength = contentBytes.Length;
                return File(contentBytes, contentType);
            }

            // The text body is read only when Content-Length is known and positive, so a reply
            // without that header is relayed as empty.
            string content = response.Content != null && response.Content.Headers.ContentLength > 0
                ? await HttpUtils.GetStringContent(response, contentEncoding)
                : string.Empty;

            // A text reply with no media type is labelled text/plain.
            contentType = !string.IsNullOrEmpty(contentType) ? contentType : @"text/plain";

            // An empty body yields a status-only result, otherwise the text is returned with the
            // upstream status code.
            return string.IsNullOrEmpty(content)
                ? StatusCode((int)response.StatusCode)
                : new ContentResult { Content = content, ContentType = contentType, StatusCode = (int)response.StatusCode };
        }
        finally
        {
            response?.Dispose();
        }
    }

    private bool IsS3UploadRequest(string forwardUrl)
    {
        return Request.Method == "PUT"
            && forwardUrl.Contains("s3.")
            && forwardUrl.Contains("PutObject");
    }

    /// <summary>
    /// Walks the full exception chain and extracts meaningful details including SocketException error codes.
    /// </summary>
    private static string GetFullExceptionMessage(Exception ex)
    {
        var parts = new List<string>();
        var current = ex;
        // Follows InnerException until null, so each exception in the chain adds one part,
        // outermost first.
        while (current != null)
        {
            string part = $"{current.GetType().Name}: {current.Message}";

            if (current is SocketException socketEx)
            {
                // Socket errors add both the managed error enum and the native code, which often
                // explain connection failures hidden behind HttpRequestException.
                part += $" [SocketError={socketEx.SocketErrorCode}, WindowsErrorCode={socketEx.NativeErrorCode}]";
            }
            else if (current is System.Security.Authentication.AuthenticationException authEx)
            {
                part += $" [AuthErrorCode=0x{authEx.HResult:X8}]";
            }
            else if (current is HttpRequestException httpEx)
            {
                // StatusCode is nullable, so it prints as empty when the request failed before any
                // response.
                part += $" [HttpStatusCode={httpEx.StatusCode}]";
            }

            parts.Add(part);
            current = current.InnerException;
        }
        // For example an HttpRequestException wrapping a SocketException gives
        // "HttpRequestException: ... [HttpStatusCode=] -> SocketException: ... [SocketError=...,
        // WindowsErrorCode=...]".
        return string.Join(" -> ", parts);
    }

    /// <summary>
    /// Extracts a short file name from the S3 URL path for logging purposes.
    /// Keeps at most the last 80 characters of the URL path, without the query string.
    /// </summary>
    private static string ExtractS3FileName(string url)
    {
        try
        {
            var uri = new Uri(url);
            var path = uri.AbsolutePath;
            // AbsolutePath excludes the query string; a 100-character path becomes "..." plus its
            // last 80 characters, while an 80-character path is kept whole.
            return path.Length > 80 ? "..." + path[^80..] : path;
        }
        catch
        {
            // A URL that cannot be parsed as an absolute URI yields "unknown" rather than throwing
            // from inside logging code.
            return "unknown";
        }
    }

    [HttpPost("uploadScreenshots")]
    [RequestSizeLimit(150000000)] // Set the maximum request size to 150MB
    public async Task<IActionResult> UploadScreenshots([FromForm] IFormFile zip)
    {
        // Both a missing form field and a zero-length file are rejected with 400 before the
        // gateway is called.
        if (zip == null || zip.Length == 0)
            return BadRequest("No zip file uploaded.");
        try
        {
            await _locotaGatewayClient.UploadScreenshotsAsync(zip);
            return Ok();
        }
        catch (Exception e)
        {
            Logger.Error(e, LogCyvovelContext.General, "Error uploading screenshots");
            return StatusCode(500, "Error uploading screenshots");
        }
    }

    [HttpPost("uploadTroubleshootingZip")]
    [RequestSizeLimit(150000000)] // Set the maximum request size to 150MB
    public async Task<IActionResult> UploadTroubleshootingZip([FromForm] IFormFile file, [FromForm] string s3Path, [FromForm] string fileName)
    {
        // Only the file is checked here; s3Path and fileName are passed to the gateway as
        // received.
        if (file == null || file.Length == 0)
            return BadRequest("No file uploaded.");
        try
        {
            await _locotaGatewayClient.UploadTroubleshootingZipAsync(file, s3Path, fileName);
            return Ok();
        }
        catch (Exception e)
        {
            Logger.Error(e, LogCyvovelContext.General, "Error uploading troubleshooting zip");
            return StatusCode(500, "Error uploading troubleshooting zip");
        }
    }

    /// <summary>
    /// Closes the current browser application and SAP GUI application if open.
    /// </summary>
    /// <response code="200">Application closed successfully</response>
    [HttpGet("closeApp")]
    public ActionResult<string> CloseApp([FromQuery] bool closeSapLogon)
    {
        Logger.Info(LogCyvovelContext.Play, "Quiting webdriver");
        // The play runner's post-script step runs first, then the SAP GUI application is closed,
        // and SAP Logon is closed last only when requested.
        _playRunner.PostScript(_activePlugins.Value);
        _sapGuiPlayer.CloseApp();

        if (closeSapLogon)
        {
            _recorder.CloseSapLogon();
        }

        return Ok();
    }
}
