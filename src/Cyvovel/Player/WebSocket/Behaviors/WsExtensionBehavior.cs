/*
 * Serves one WebSocket connection from a browser extension. On open it validates a query-string
 * token, accepting a failed token only in legacy mode, resolves shared services from the
 * container, and hooks SendMessage into the extension controller and the automation repository so
 * server code can push messages out. OnMessage drops ping frames and records the recovery
 * capability. It routes tab-id, screenshot and response replies back into the controller or
 * repository, and hands every other message type to HandleChromeExtensionRequest for the recording
 * router. On close it unhooks SendMessage, then either runs the teardown steps or leaves state for
 * a reconnect, depending on recovery support and on whether any tracked browser is alive.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WeltaRa.IoC;
using WeltaRa.Log;
using TelraVan.Player.Requests;
using Cyvovel.Player.WebSocket.ChromeExtension;
using PlatformConnector.Chrome;
using PlayerLogic.Interfaces;
using EventListener.Common.ChromeExtension;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using PlayerLogic.Utils;
using WebRecorder.Playwright;
using WebSocketSharp;
using WebSocketSharp.Server;
using WeltaRa.Data.Enums;
using PlayerLogic.WebPlayer.Selenium;

namespace Cyvovel.Player.WebSocket.Behaviors
{
    /// <summary>
    /// The fields below are assigned only in OnOpen's success path, and OnMessage and
    /// HandleCloseAsync dereference them without checks, so both rely on OnOpen having completed
    /// for this instance.
    /// </summary>
    public class WsExtensionBehavior : WebSocketBehavior
    {
        private ExtensionController _extensionController;
        private string _sessionId;
        private IRecorderLogic _recorderLogic;
        private PlayerLogic.Interfaces.WebPlayer.IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
        private ChromeEventHandlerHelper _chromeEventHandlerHelper;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private PlaywrightRecordingEventRouter _playwrightRecordingEventRouter;
        /// <summary>
        /// Starts true and flips to false the first time the extension sends a webSocketRecovery
        /// frame. While it is true, HandleCloseAsync runs the full teardown no matter whether a
        /// browser is still alive.
        /// </summary>
        private bool isExtensionVersionWithoutReconnect;

        public WsExtensionBehavior()
        {
            // Every connection is treated as coming from an extension without reconnect support
            // until it announces otherwise.
            isExtensionVersionWithoutReconnect = true;
        }

        /// <summary>
        /// this method can send messages to the chrome extension
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="content"></param>
        public void SendMessage(object sender, string content)
        {
            try
            {
                // The content string is parsed back into an object so that, when the envelope is
                // serialized, it is embedded as a JSON value rather than as an escaped string; for
                // example "{\"a\":1}" goes out as "content":{"a":1}. If content is not valid JSON,
                // the parse throws, nothing is sent, and the error is only logged.
                var message = new Message()
                {
                    source = "dotnet",
                    action = "action",
                    content = JsonConvert.DeserializeObject(content)
                };

                var messageJson = JsonConvert.SerializeObject(message);


                // Sends on this session's socket. Failures are caught below and never reach the
                // caller, so code raising SendMessageFromServer cannot tell whether delivery
                // worked.
                Send(messageJson);

                Logger.Debug(LogCyvovelContext.ActionPlayer, "Sent message to the chrome extension: " + messageJson);

            }
            catch (Exception e)
            {
                Logger.Error(e, LogCyvovelContext.ActionPlayer, "failed to send to web extension socket");
            }
        }

        /// <summary>
        /// this method received messages from the chrome extension
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMessage(MessageEventArgs e)
        {
            var message = e.Data;

            // The control frames are matched by exact string equality, so a ping with different
            // spacing or key order goes down the normal path as an ordinary message.
            if (!message.Equals("{\"ping\":1}")
                && !message.Equals("{\"webSocketRecovery\":1}"))
            {
                // Messages of 100 characters or more are logged only as "long response", which
                // keeps screenshots and large payloads out of the debug log.
                Logger.Debug(LogCyvovelContext.ActionPlayer,
                    message.Length < 100
                        ? $"Received data from extension in session id {_sessionId}: {message}"
                        : $"Received data from extension in session id {_sessionId}: long response");
                try
                {
                    ChromeExtensionMessage<object>? messageFromExtension = null;

                    #region handleMessageFromExtension
                    {

                        try
                        {
                            // A parse failure is logged and leaves messageFromExtension null, so
                            // the message is dropped without further handling.
                            messageFromExtension = JsonConvert.DeserializeObject<ChromeExtensionMessage<Object>>(message);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, LogCyvovelContext.ActionPlayer, "Received data from extension couldn't been converted as ChromeExtensionMessage");
                        }

                        if (messageFromExtension != null) {
                            //handle the tab id
                            if (messageFromExtension.IsTabId) {
                                // The same tab id string is delivered to both the repository and
                                // the controller.
                                _webAutomationIntegratorsRepository.UpdateTabIdResponse(messageFromExtension.Content.ToString());
                                _extensionController.UpdateTabIdResponse(messageFromExtension.Content.ToString());
                                return;
                            }
                            //handle the screenshot
                            if (messageFromExtension.IsScreenshot) {
                                if (messageFromExtension.Content != null)
                                {
                                    _extensionController.UpdateScreenshotResponse(messageFromExtension.Content.ToString());
                                }
                                else
                                {
                                    logger.Warn(LogCyvovelContext.ActionPlayer, "chrome extension result for screenshot returned empty content");
                                }
                                return;
                            }
                            //handle response
                            if (messageFromExtension.IsResponse)
                            {
                                // ReturnTabNameByIndex does not return, so the tab name also
                                // reaches the controller through UpdateResponse below.
                                // ReturnElementsByVisibleText goes only to the repository.
                                if (messageFromExtension.MessageType == ChromeExtensionMessageType.ReturnTabNameByIndex) {
                                    _webAutomationIntegratorsRepository.UpdateTabNameResponse(messageFromExtension.Content.ToString());
                                }
                                if (messageFromExtension.MessageType == ChromeExtensionMessageType.ReturnElementsByVisibleText) {
                                    _webAutomationIntegratorsRepository.UpdateElementsByTextResponse(messageFromExtension.Content.ToString());
                                    return;
                                }
                                _extensionController.UpdateResponse(messageFromExtension.Content.ToString());
                                return;
                            }

                            //here need to handle all the actions and events from the chrome extension
                            HandleChromeExtensionRequest(messageFromExtension.MessageType, message);
                        }
                    }
                    #endregion handleMessageFromExtension
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, LogCyvovelContext.ActionPlayer);
                }
            }
            else if (message.Equals("{\"webSocketRecovery\":1}")) {
                // The flag is cleared once, and later recovery frames change nothing, so the Info
                // line is logged at most once per connection.
                if(isExtensionVersionWithoutReconnect) {
                    Logger.Info(LogCyvovelContext.Connector, "Extension has websocket recovery option");
                    isExtensionVersionWithoutReconnect = false;
                }
                
            }
        }

        /// <summary>
        /// this method handles messages (actions and events) from the chrome extension
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="message"></param>
        public void HandleChromeExtensionRequest(ChromeExtensionMessageType messageType, string message)
        {
            try
            {
                // Each case deserializes the whole message with its own content type. A message
                // type with no case does nothing, and any exception, including one raised inside
                // the router, is logged and swallowed.
                switch (messageType)
                {
                    case ChromeExtensionMessageType.AddGoToUrlInstruction:
                        {
                            var addGoToUrlInstructionAsJson = JsonConvert.DeserializeObject<ChromeExtensionMessage<AddGoToUrlInstructionRequest>>(message);
                            _playwrightRecordingEventRouter.HandleAddGoToUrlInstruction(addGoToUrlInstructionAsJson.Content);
                            break;
                        }
                    // Key presses and editable value changes share one router entry, just as
                    // clicks and option selections do below.
                    case ChromeExtensionMessageType.KeyboardPressed:
                    case ChromeExtensionMessageType.EditableElementValueChanged:
                        {
                            var keyboardPressedAsJson = JsonConvert.DeserializeObject<ChromeExtensionMessage<ChromeEventDetails>>(message);
                            _playwrightRecordingEventRouter.HandleKeyboardPressed(keyboardPressedAsJson.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.ElementClicked:
                    case ChromeExtensionMessageType.OptionSelected:
                        {
                            var elementClickedAsJson = JsonConvert.DeserializeObject<ChromeExtensionMessage<ChromeEventDetails>>(message);
                            _playwrightRecordingEventRouter.HandleElementClicked(elementClickedAsJson.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.EnrichmentActionTriggered:
                        {
                            var enrichmentActionAsJson = JsonConvert.DeserializeObject<ChromeExtensionMessage<ChromeEventDetails>>(message);
                            _playwrightRecordingEventRouter.HandleEnrichmentActionTriggered(enrichmentActionAsJson.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.DialogConfirm:
                        {
                            var dialogAccepted = JsonConvert.DeserializeObject<ChromeExtensionMessage<ConfirmMessageInstructionRequest>>(message);
                            _playwrightRecordingEventRouter.HandleDialogConfirm(dialogAccepted.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.CaptureElement:
                        {
                            var captureElementDetails = JsonConvert.DeserializeObject<ChromeExtensionMessage<ChromeEventDetails>>(message);
                            _playwrightRecordingEventRouter.HandleCaptureElement(captureElementDetails.Content);
                            break;
                        }
                    // Uses the same ChromeEventDetails payload as CaptureElement but goes to a
                    // different router method.
                    case ChromeExtensionMessageType.CreateRuleWithAI:
                        {
                            var captureElementDetails = JsonConvert.DeserializeObject<ChromeExtensionMessage<ChromeEventDetails>>(message);
                            _playwrightRecordingEventRouter.HandleCreateRuleWithAI(captureElementDetails.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.SwitchTab:
                        {
                            var switchTabDetails = JsonConvert.DeserializeObject<ChromeExtensionMessage<SwitchTabInstructionRequest>>(message);
                            _playwrightRecordingEventRouter.HandleSwitchTab(switchTabDetails.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.CloseTab:
                        {
                            var closeTabDetails = JsonConvert.DeserializeObject<ChromeExtensionMessage<CloseTabInstructionRequest>>(message);
                            // A null Content or a missing payload throws here and lands in the
                            // catch, so the router never sees the close.
                            LoggerExtensions.Info(Logger, LogCyvovelContext.ActionPlayer, "Tab Closed, ID:" + closeTabDetails.Content.closedTabId.ToString() + " IsWindowClose: " + closeTabDetails.Content.isWindowClose.ToString());
                            _playwrightRecordingEventRouter.HandleCloseTab(closeTabDetails.Content);
                            break;
                        }
                    case ChromeExtensionMessageType.OpenLinkInNewTab:
                        {
                            var openLinkInNewTabDetails = JsonConvert.DeserializeObject<ChromeExtensionMessage<ChromeEventDetails>>(message);
                            // This is the only case that checks the deserialized envelope for
                            // null; the other cases rely on the catch instead.
                            if(openLinkInNewTabDetails != null) {
                                _playwrightRecordingEventRouter.HandleOpenLinkInNewTab(openLinkInNewTabDetails.Content);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.ActionPlayer, ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the Player runs in legacy extension mode, in which case
        /// tokenless extension connections are accepted. Never throws — a resolve
        /// failure is logged and treated as non-legacy.
        /// </summary>
        private static bool IsLegacyExtensionMode()
        {
            // The context is resolved again on every call with no caching, so a change in legacy
            // mode takes effect on the next connection.
            try
            {
                var context = WeltaRa.IoC.IocContainer.Resolve<TelraVan.Interfaces.IPlayerAppContext>();
                return context.GetInstance().IsLegacyExtensionMode;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.Connector, "Failed to read legacy extension mode; treating as non-legacy.");
                return false;
            }
        }

        private string SafeRemoteEndpoint()
        {
            try
            {
                // Any exception while reading the endpoint also yields "unknown", so logging the
                // remote address cannot abort OnOpen.
                return Context?.UserEndPoint?.ToString() ?? "unknown";
            }
            catch (Exception)
            {
                return "unknown";
            }
        }

        /// <summary>
        /// this method runs when the connection with the chrome extension is opened
        /// </summary>
        protected override void OnOpen()
        {
            // The first 8 hex digits of a hyphen-free GUID tag this connection's log lines so they
            // can be correlated. The tag is never sent to the extension.
            var connectionId = Guid.NewGuid().ToString("N").Substring(0, 8);
            var token = WebSocketTokenManager.ExtractTokenFromQueryString(Context.RequestUri);
            // In legacy mode a missing token and a wrong token both fail validation and are both
            // accepted, because only the result of ValidateToken is checked.
            if (!WebSocketTokenManager.ValidateToken(token))
            {
                // Legacy extensions never send a token, so in legacy mode such
                // connections are accepted for backward compatibility instead of rejected.
                if (IsLegacyExtensionMode())
                {
                    Logger.Warn(LogCyvovelContext.Connector,
                        "[EXT:" + connectionId + "] Accepting tokenless connection from a legacy extension (backward compatibility). RemoteIP: " + SafeRemoteEndpoint());
                }
                else
                {
                    Logger.Warn(LogCyvovelContext.Connector,
                        "[EXT:" + connectionId + "] WebSocket connection rejected (extension) - invalid token. RemoteIP: " + SafeRemoteEndpoint());
                    // The method returns before any service is resolved or hooked, so a rejected
                    // connection never receives server messages and its fields stay null.
                    Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "Invalid authentication token"); // 1008 = policy violation
                    return;
                }
            }
            else
            {
                Logger.Info(LogCyvovelContext.Connector,
                    "[EXT:" + connectionId + "] WebSocket authenticated successfully (extension)");
            }
            try
            {
                Logger.Info(LogCyvovelContext.Connector,
                    $"[EXT:{connectionId}] OnOpen: Path={Context?.RequestUri?.AbsolutePath}, " +
                    $"Origin={Context?.Origin}, " +
                    $"UserHost={SafeRemoteEndpoint()}, " +
                    $"Headers={string.Join("; ", Context?.Headers?.AllKeys?.Select(k => $"{k}={Context.Headers[k]}") ?? [])}");

                // ID is the WebSocketSharp session id; it is stored so later log lines can name
                // the session.
                _sessionId = ID;
                _recorderLogic = IocContainer.Resolve<IRecorderLogic>();
                _extensionController = IocContainer.Resolve<ExtensionController>();
                // The as-cast gives null if the registered helper is a different implementation.
                // SendFeatureFlagsToExtension would then throw, and its catch logs the error.
                _chromeEventHandlerHelper = IocContainer.Resolve<IChromeEventHandlerHelper>() as ChromeEventHandlerHelper;
                _webAutomationIntegratorsRepository = IocContainer.Resolve<PlayerLogic.Interfaces.WebPlayer.IWebAutomationIntegratorsRepository>();
                _playwrightRecordingEventRouter = new PlaywrightRecordingEventRouter(false);
                // Sets the browser-opened state to 1 here; the teardown in HandleCloseAsync sets
                // it back to 0.
                _extensionController.SetBrowserOpened(1);
                // Existing subscribers are reset before this session's SendMessage is added. The
                // same method is then handed to the repository, and HandleCloseAsync removes both
                // registrations.
                _extensionController.ResetSendMessageSubscribers();
                _extensionController.SendMessageFromServer += SendMessage;
                _webAutomationIntegratorsRepository.SetSendMessageToExtension(SendMessage);
                Logger.Info(LogCyvovelContext.Connector, $"[EXT:{connectionId}] Connected. Sessions.Count={Sessions?.Count}");
                // Extra concurrent sessions are only logged with a warning, not rejected.
                if (Sessions?.Count > 1)
                {
                    Logger.Warn(LogCyvovelContext.Connector, $"[EXT:{connectionId}] More than one extension WS connection is open.");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.Connector, "[EXT] OnOpen failed");
                // The error is logged and rethrown, and the feature-flag task below is never
                // started.
                throw;
            }

            // Runs fire-and-forget, 100 ms after OnOpen returns, so flag delivery happens after
            // the handshake completes. It cannot fault the task, because
            // SendFeatureFlagsToExtension catches everything.
            _ = Task.Run(async () =>
            {
                await Task.Delay(100);
                SendFeatureFlagsToExtension();
            });
        }

        void SendFeatureFlagsToExtension()
        {
            try
            {
                var featureFlagService = IocContainer.Resolve<TelraVan.Player.FeatureFlags.IFeatureFlagService>();
                var flags = featureFlagService.GetAllFlags();
                // A null or empty flag set sends nothing to the extension.
                if (flags == null || !flags.Any())
                {
                    return;
                }

                var status = _chromeEventHandlerHelper.NotifySetFeatureFlags(flags);
                Logger.Debug(LogCyvovelContext.ActionPlayer, $"NotifySetFeatureFlags returned {status}");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.ActionPlayer, "Failed to notify extension with feature flags");
            }
        }


        /// <summary>
        /// this method runs when an error occurs with the chrome extension connection
        /// </summary>
        protected override void OnError(WebSocketSharp.ErrorEventArgs e)
        {
            // The error event may be raised without an exception; don't NRE here.
            if (e is not null && e.Exception is not null)
            {
                // Logs with the exception when one is present; otherwise the else branch below
                // logs only the message text.
                Logger.Error(e.Exception, LogCyvovelContext.General, "[EXT] OnError: " + e.Message);
            }
            else
            {
                Logger.Error(LogCyvovelContext.General, "[EXT] OnError: " + (e?.Message ?? "unknown error (no args)"));
            }
        }


        /// <summary>
        /// this method runs when the connection with the chrome extension is closed. Its
        /// body is wrapped so an exception never escapes into WebSocketSharp's listener thread.
        /// </summary>
        protected override async void OnClose(CloseEventArgs e)
        {
            try
            {
                await HandleCloseAsync(e);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.Connector, "[EXT] OnClose failed for session " + _sessionId + "; the engine stays up and the browser is left as-is.");
            }
        }

        private async Task HandleCloseAsync(CloseEventArgs e)
        {
            Logger.Warn(LogCyvovelContext.Connector, $"[EXT] OnClose: Code={e.Code}, Reason='{e.Reason}', WasClean={e.WasClean}, Sessions={Sessions?.Count}");
            // SendMessage is unhooked first, so server code stops routing messages to the closed
            // socket before any teardown step runs.
            _extensionController.SendMessageFromServer -= SendMessage;
            _webAutomationIntegratorsRepository.RemoveSendMessageToExtension(SendMessage);
            var currentProcessId = Environment.ProcessId;

            // Only browsers tracked for the current process id are checked, so browsers started by
            // other processes do not count as open.
            bool isChromeBrowserOpen = BrowserProcessTracker.IsAnyTrackedBrowserAlive(BrowserType.Chrome, currentProcessId);
            bool isEdgeBrowserOpen = BrowserProcessTracker.IsAnyTrackedBrowserAlive(BrowserType.Edge, currentProcessId);

            Logger.Info(LogCyvovelContext.Connector," Chrome ? "+(isChromeBrowserOpen ? "YES" : "NO"));
            Logger.Info(LogCyvovelContext.Connector," Edge ? "+(isEdgeBrowserOpen ? "YES" : "   NO"));
            // Example: a recovery-capable extension whose Chrome is still alive goes to the else
            // branch, nothing is torn down, and the session waits for a reconnect. The same close
            // from an extension that never sent a recovery frame always tears down.
            if (isExtensionVersionWithoutReconnect || (!isChromeBrowserOpen && !isEdgeBrowserOpen))
            {
                // Each teardown step is wrapped independently so a fault in one can't
                // stop the next ones from running.
                TryTeardownStep("GetBrowserLogsFromExtension", () => _webAutomationIntegratorsRepository.GetBrowserLogsFromExtension());
                // Each TryTeardownStep logs its own failure and continues, so the one-second pause
                // and the later steps still run when fetching browser logs throws.
                await Task.Delay(1000);
                TryTeardownStep("SetBrowserOpened", () => _extensionController.SetBrowserOpened(0));

                // The browser is stopped unless the options file says otherwise.
                // ClearTabsCollection and the BrowserClosed signal run in both branches.
                if (this.ShouldCloseBrowser())
                {
                    Logger.Warn(LogCyvovelContext.Connector, "WebExtensionBehaviour recieved onClose, closing the window");
                    TryTeardownStep("Stop", () => _webAutomationIntegratorsRepository.Stop(false));
                }
                else
                {
                    Logger.Warn(LogCyvovelContext.Connector, "WebExtensionBehaviour recieved onClose, leaving it open as backdoor exists");
                }
                TryTeardownStep("ClearTabsCollection", () => _webAutomationIntegratorsRepository.ClearTabsCollection());
                // The null-conditional skips the enqueue when the recorder has no BrowserClosed
                // queue.
                TryTeardownStep("BrowserClosed.Enqueue", () => _recorderLogic.BrowserClosed?.Enqueue(true));

                Logger.Debug(LogCyvovelContext.Connector, "The web socket connection to the chrome extension was closed - the session id: " + _sessionId);
                Logger.Debug(LogCyvovelContext.Connector, $"Web socket connection lost: {e.Code} with reason: {e.Reason}");
            }
            else
            {
                Logger.Debug(LogCyvovelContext.Connector, "The web socket connection to the chrome extension was closed - the session id: " + _sessionId);
                Logger.Debug(LogCyvovelContext.Connector, $"Web socket connection lost: {e.Code} with reason: {e.Reason}, FE will try to reconnect");
            }
        }

        /// <summary>
        /// Wraps one teardown action and logs its failure by step name, so each step in
        /// HandleCloseAsync runs regardless of earlier failures.
        /// </summary>
        private void TryTeardownStep(string stepName, Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, LogCyvovelContext.Connector,
                    $"[EXT] OnClose teardown step '{stepName}' failed for session {_sessionId}; continuing with the remaining cleanup.");
            }
        }

        bool ShouldCloseBrowser()
        {
            // The browser is closed unless the options file contains "lco". The method is read on
            // every close, so a change to the file takes effect for the next disconnect.
            return !OptionsFileReader.ContainsString("lco", false);
        }
    }
}
