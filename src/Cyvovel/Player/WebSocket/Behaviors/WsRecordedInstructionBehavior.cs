/*
 * Relays recorder and player events to a connected WebSocket client as JSON messages. OnOpen
 * checks the connection token and then subscribes handlers to the recorder's actions, temp-message
 * and browser-closed queues and to the two players' indication queues; OnClose removes the same
 * handlers. Each recorded action is turned into a playable instruction in one of three ways: a
 * SapGui instruction built field by field, a command instruction, or a web instruction converted
 * and given selectors. Some web instructions then start background work that sends a second
 * message built from a clone of the instruction. Every outgoing message goes through SendMessage,
 * which wraps the route and content in a Message and serializes it.
 */
using Newtonsoft.Json;
using TelraVan.Player.Commands;
using TelraVan.Player.PlayableScript;
using TelraVan.Interfaces;
using TelraVan.Recorder;
using TelraVan.Rules;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WeltaRa.IoC;
using WeltaRa.Log;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebPlayer.WebSelectors;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using WebSocketSharp;
using WebSocketSharp.Server;
using PlayerLogic.WebPlayer;
using TelraVan.Utils;
using Cyvovel.SapGui.RecorderLogic.Builders;
using Cyvovel.SapGui.RecorderLogic.Enums;
using PlayerLogic.WebPlayer.SAPGUI.Controls;
using TelraVan.Managers;
using TelraVan.Recorder.RecorderUtils;
using HtmlAgilityPack;
using WeltaRa.Text;
using Cyvovel.SapGui.PlayerLogic;
using Cyvovel.SapGui.Misc;
using System.Threading.Tasks;
using TelraVan.CyvovelLogger.Helpers;
using static TelraVan.WebRecorder.Context.RulesConst;
using TelraVan.WebRecorder.Model.WebAutomation;
using PlayerLogic.Recognizer.Model;
using Cyvovel.Player.WebSocket.Utils;

namespace Cyvovel.Player.WebSocket.Behaviors
{
    /// <summary>
    /// Collaborators are resolved when the instance is built, but its handlers are only attached
    /// from OnOpen until OnClose, so it sends messages only while a session is open.
    /// </summary>
    internal class WsRecordedInstructionBehavior : WebSocketBehavior   
    {
        /// <summary>
        /// Static, so all instances of this behavior share one logger.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These fields are set once in the constructor and never reassigned; the AI rule path also
        /// calls AddRule on this builder from a background task.
        /// </summary>
        private readonly IWebSelectorBuilder _webSelectorBuilder;
        private readonly IRecorderLogic _recorderLogic;
        private readonly IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
        private readonly SapGuiSelectorBuilder _sapGuiSelectorBuilder;
        private readonly WebInstructionPlayer _webInstructionPlayer;
        /// <summary>
        /// Only this player's instruction indication queue is used here.
        /// </summary>
        private readonly SapGuiAIPlayer _sapGuiAIPlayer;

        // Message routes used by the ScriptBuilder client
        private const string GetInstructionRoute = "getInstruction";
        /// <summary>
        /// Each route string becomes Message.action, so the receiver can tell message kinds apart;
        /// renaming one changes what the client receives.
        /// </summary>
        private const string CaptureElementRoute = "captureElement";
        private const string CreateRuleWithAiRoute = "createRuleWithAi";
        /// <summary>
        /// Used for plain text messages taken from the recorder's temp messages queue.
        /// </summary>
        private const string TempMessageRoute = "tempMessage";
        private const string BrowserClosedRoute = "browserClosed";
        /// <summary>
        /// Used both for web player and SapGui AI player indications.
        /// </summary>
        private const string InstructionIndicationRoute = "instructionIndicationMessage";

        /// <summary>
        /// Resolution goes through the static IocContainer, so every type must be registered before
        /// the server creates this behavior; if a resolve fails, the constructor fails with it.
        /// </summary>
        public WsRecordedInstructionBehavior()
        {
            _webSelectorBuilder = IocContainer.Resolve<IWebSelectorBuilder>();
            _recorderLogic = IocContainer.Resolve<IRecorderLogic>();
            _webAutomationIntegratorsRepository = IocContainer.Resolve<IWebAutomationIntegratorsRepository>();
            _sapGuiSelectorBuilder = IocContainer.Resolve<SapGuiSelectorBuilder>();
            _webInstructionPlayer = IocContainer.Resolve<WebInstructionPlayer>();
            _sapGuiAIPlayer = IocContainer.Resolve<SapGuiAIPlayer>();
        }

        // Send spontaneously a message to the client
        protected void SendMessage(string action, object content)
        {
            // The fixed source value tags every message as coming from this side of the channel.
            Message message = new Message {source = "dotnet", action = action, content = content };

            // Serialization runs outside the try, so a serialization exception reaches the caller,
            // while failures in logging or Send are only logged.
            string msgText = JsonConvert.SerializeObject(message);

            try
            {
                LogInstructionInfo(content);
                Send(msgText);
            }
            catch (Exception ex)
            {
                // The early return skips the debug line below, so that line is written only for
                // messages that were sent.
                Logger.Error(ex, LogCyvovelContext.GuiWebRecorder, $"Failed to send web socket message to ScriptBuilder tool"); 
                return;
            }

            Logger.Debug(LogCyvovelContext.GuiWebRecorder, $"Sent message to client: {message.action}");
        }
        /// <summary>
        /// Handler for the recorder's actions queue. It takes the SapGui branch first and returns.
        /// Otherwise it sends a command instruction when the action has a Command. Otherwise it
        /// treats the action as a web action, and only ProgramType.Chrome actions are sent.
        /// </summary>
        private void NewWebInstructionAdd(RecordedAction recordedAction)
        {
            LoggerExtensions.Info(Logger, LogCyvovelContext.GuiWebRecorder, $"NewWebInstructionAdd {recordedAction}");
            if (recordedAction.ProgramType == ProgramType.SapGui)
            {
                // The cast depends on ProgramType.SapGui actions being SAPGUIAction objects; any
                // other object here throws InvalidCastException.
                var guiAction = (SAPGuiAction)recordedAction;

                // Switch-session actions get null Selectors. A new ScreenshotId is created only
                // when a screenshot exists and the recorded id is empty: screenshot present with
                // id "" gives a fresh GUID, screenshot null with id "" keeps "".
                var webInstruction = new PlayableScriptWebInstruction
                {
                    ToolType = ToolType.Playable,
                    Type = PlayableScriptInstructionType.Command,
                    PluginType = PlayableScriptPluginType.Web,
                    IsExecutable = true,
                    Uid = Guid.NewGuid().ToString(),
                    Enabled = guiAction.Enabled,
                    Selectors = guiAction.IsSwitchSession ? null : _sapGuiSelectorBuilder.BuildSelectors(recordedAction),
                    ActionType = guiAction.ActionType,
                    SapGuiCommandType = guiAction.SapGuiAction,
                    SapGuiCommandValue = guiAction.SapGuiCommandArray,
                    TableData = guiAction.TableData,
                    TableRowData = guiAction.TableRowData,
                    SapGuiComponentName = guiAction.SapGuiComponentName,
                    SapGuiComponentType = guiAction.SapGuiComponentType,
                    SapGuiNodeKey = guiAction.SapGuiNodeKey,
                    FindNodeByKey = guiAction.FindNodeByKey,
                    SapGuiControlVisualDesc = guiAction.SapGuiControlVisualDesc,
                    Screenshot = guiAction.Screenshot,
                    ScreenshotId = guiAction.Screenshot != null && string.IsNullOrEmpty(guiAction.ScreenshotId) ? Guid.NewGuid().ToString() : guiAction.ScreenshotId,
                    SubType = PlayableScriptInstructionSubType.SAPGUIEvent,
                    IsNewTransaction = guiAction.IsNewTransaction,
                    SapGuiTransaction = guiAction.SapGuiTransaction,
                    SapGuiTabName = guiAction.SapGuiTabName,
                    SapGuiIconName = guiAction.SapGuiIconName,
                    SapGuiLabelText = guiAction.SapGuiLabelText,
                    IsManuallyCreated = guiAction.IsManuallyCreated,
                    SapSentence = guiAction.SapSentence,
                    CommandType = guiAction.CommandType,
                    SapGuiIsCaptureElement = guiAction.IsCaptureElement,
                    UseAiPlaybackSelfHealing = true,
                    IsWarning = guiAction.IsWarning,
                    AddedByCyvovel = guiAction.AddedByCyvovel,
                    StatusBarMessageParameterIndex = guiAction.StatusBarMessageParameterIndex,
                    TimeoutSeconds = guiAction.TimeoutSeconds,
                    SapProgram = guiAction.SapProgram,
                    SapScreenNumber = guiAction.SapScreenNumber,
                    SapLanguage = guiAction.SapLanguage,
                    SapUiGuideline = guiAction.SapUiGuideline,
                    SapScreenDpi = guiAction.SapScreenDpi,
                };

                // For table action override type to table action if it's necessary
                if (guiAction.TableData?.SapGuiTableType == SapGuiTableType.ALV)
                {
                    // ALV table actions are played as table actions whatever ActionType was
                    // recorded.
                    webInstruction.ActionType = PlayableScriptWebActionType.TableAction;
                }

                // The check is on the id, not the screenshot, so an action that already carried an
                // id is saved even when Screenshot itself is empty.
                if (webInstruction.ScreenshotId != null)
                {
                    LocalScreenshotsUtil.SaveScreenshotsLocally(webInstruction.Screenshot, webInstruction.ScreenshotId.ToString(), OperationContext.Recording);
                }

                // The override blocks run in order, so later ones win. A switch session clears
                // both command types and turns off AI self-healing. A system message action then
                // resets SubType to SAPGUIEvent. Capture element, checked last, sets SubType to
                // WebElementCaptured.
                if (guiAction.IsSwitchSession)
                {
                    webInstruction.SubType = PlayableScriptInstructionSubType.SwitchSession;
                    webInstruction.ActionType = PlayableScriptWebActionType.OnSapGuiSwitchSession;
                    webInstruction.SapGuiCommandType = "";
                    webInstruction.CommandType = "";
                    webInstruction.UseAiPlaybackSelfHealing = false;
                }

                if (recordedAction.IsSystemMessageAction)
                {
                    webInstruction.ActionType = PlayableScriptWebActionType.OnSapGuiSystemMessageRead;
                    webInstruction.SubType = PlayableScriptInstructionSubType.SAPGUIEvent;
                    webInstruction.SapGuiMessageId = guiAction.SapGuiMessageId;
                    webInstruction.SapGuiSystemMessageType = recordedAction.SystemMessageType;
                    webInstruction.SapGuiMessageNumber = guiAction.SapGuiMessageNumber;
                }

                // Captured elements go to the capture route and return early, so they never
                // receive the Evidence display text or the "SAPGUI" rule file name set below.
                if (recordedAction.IsCaptureElement)
                {
                    webInstruction.SubType = PlayableScriptInstructionSubType.WebElementCaptured;
                    webInstruction.SelectedValue = guiAction.SapGuiComponentValue;
                    webInstruction.DisplayText = "Click on element";
                    webInstruction.Variables = guiAction.Variables;
                    SendMessage(CaptureElementRoute, new WebRecorderInstructionResult(webInstruction));
                    return;
                }

                // Any exception from these assignments is swallowed, and the instruction is still
                // sent with whatever was set.
                try
                {
                    webInstruction.DisplayText = guiAction.Evidence;
                    webInstruction.RuleFileName = "SAPGUI";
                    webInstruction.Variables = guiAction.Variables;
                }
                catch { }

                SendMessage(GetInstructionRoute, new WebRecorderInstructionResult(webInstruction));

                return;
            }

            // Any action with a non-null Command becomes a command instruction with a fresh Uid,
            // and its parameters are converted against the Evidence text.
            var playableCommandInstruction = recordedAction.Command != null ? new PlayableScriptCommandInstruction
            {
                Uid = Guid.NewGuid().ToString(),
                Enabled = true,
                DisplayText = recordedAction.Evidence,
                IsExecutable = true,
                IsUserInteractionRequired = false,
                CommandType = recordedAction.Command.ToString(),
                Type = PlayableScriptInstructionType.Command,
                Variables = ScriptModelConverter.ConvertParams(recordedAction.MessageParameters, recordedAction.Evidence)
            } : null;

            if (playableCommandInstruction != null)
            {
                SendMessage(GetInstructionRoute, new WebRecorderInstructionResult(playableCommandInstruction));
                return;
            }

            var webInstruction1 = ScriptModelConverter.Convert(recordedAction);

            // From here on, every non-SapGui action without a Command is assumed to be a
            // WebAction; other types throw on this cast.
            var webAction = (WebAction)recordedAction;
            bool isCaptureElement = webAction.RawEvent.IsCaptureElement;

            // Navigation and switch-tab instructions get no selectors.
            if (!webInstruction1.WebNavigation && !webInstruction1.IsSwitchTab) 
            {
                if (recordedAction.ProgramType == ProgramType.Chrome && !isCaptureElement)
                {
                    // An OriginalUid from the raw event is kept so the client can match this
                    // instruction; a new GUID is used only when none was sent.
                    webInstruction1.Uid = string.IsNullOrEmpty(webAction.RawEvent.OriginalUid) ? Guid.NewGuid().ToString() : webAction.RawEvent.OriginalUid;
                    webInstruction1.Selectors = _webSelectorBuilder.BuildSelectors(webInstruction1, !webAction.RawEvent.IsCaptureElement);
                    webInstruction1.CtrlKeyPressed = webAction.RawEvent.CtrlKeyPressed;

                        // Exactly one background job starts, and neither is awaited. The
                        // instruction below is sent at once, and any improved or AI-rule version
                        // arrives later as a separate message.
                        if (!webAction.ShouldGenerateAiRule)
                        {
                            ImproveInstructionDisplayTextAndSelectorAsync(webInstruction1, webAction.RawEvent);
                        }
                        else
                        {
                            GenerateRuleWithAiAsync(webInstruction1, webAction);
                        }


                }
                else
                {
                    // Non-Chrome actions and captured elements still get selectors; for captures
                    // the second argument is false.
                    webInstruction1.Selectors = _webSelectorBuilder.BuildSelectors(webInstruction1, !isCaptureElement);
                }
            }

            // Large DOM HTML is dropped only for table instructions; for example, a table element
            // with 25000 characters of HTML is sent without it, while one with 20000 keeps it.
            if (webInstruction1.TableData != null && webInstruction1.DomElementHtml != null && webInstruction1.DomElementHtml.Length > 20000)
            {
                webInstruction1.DomElementHtml = null;
            }

            // Only ProgramType.Chrome actions are sent; any other program type returns here and
            // skips the tab id update and the screenshot save.
            if (recordedAction.ProgramType == ProgramType.Chrome)
            {
                if (webAction.RawEvent.IsCaptureElement)
                {
                    SendMessage(CaptureElementRoute, new WebRecorderInstructionResult(webInstruction1));
                }
                else if (webAction.RawEvent.IsCreateRuleWithAI)
                {
                    // For AI rule creation the raw HtmlDom string itself is the content, not an
                    // instruction result.
                    SendMessage(CreateRuleWithAiRoute, webAction.RawEvent.HtmlDom);
                }
                else
                {
                    SendMessage(GetInstructionRoute, new WebRecorderInstructionResult(webInstruction1));
                }
            }
            else
            {
                return;
            }

            if (_webAutomationIntegratorsRepository != null)
            {
                // Records the tab of the sent instruction in the repository, after the message has
                // been sent.
                _webAutomationIntegratorsRepository.SetCurrentRecordTabId(webInstruction1.RecordingTabId);
            }

            // A missing screenshot blob is logged as an error, and the save is skipped; the
            // instruction was already sent.
            if (webAction.RawEvent.ScreenshotBlob == null)
            {
                LoggerExtensions.Error(Logger, LogCyvovelContext.GuiWebRecorder, "No screenshot from extension");
                return;
            }
            // Saved under the instruction's ScreenshotId, so the stored image and the sent
            // instruction share that id.
            LocalScreenshotsUtil.SaveScreenshotsLocally(webAction.RawEvent.ScreenshotBlob, webInstruction1.ScreenshotId.ToString(), OperationContext.Recording);
        }

        /// <summary>
        /// Returns at once and runs on a thread pool task. It acts only when AI fallback is on, the
        /// action type is not Html, the rule file is empty or "GENERAL_RULES", and the RuleId is
        /// not in the exempt list. It then asks the builder for an AI-improved clone and sends it
        /// on the instruction route.
        /// </summary>
        private void ImproveInstructionDisplayTextAndSelectorAsync(PlayableScriptWebInstruction webInstruction, WebRawEvent rawEvent)
        {
            // RuleIds listed here are never replaced by the AI improvement, even when they come
            // from the general rules.
            string[] GeneralRulesNotToReplace = ["34743ebd-e4dd-4583-b512-88b9016d14e1", "action_without_rule", "5eca82b1-dbca-4129-b5c9-4926aba5597d"];

            Task.Run(async () =>
            {
                // Determine if AI fallback is enabled
                bool aiFallbackEnabled = webInstruction.Settings?.UseAiAsRecordingFallback ?? false;

                if (aiFallbackEnabled &&
                    !webInstruction.ActionType.Equals(PlayableScriptWebActionType.Html))
                {
                    if (string.IsNullOrEmpty(webInstruction.RuleFileName) || webInstruction.RuleFileName == "GENERAL_RULES")
                    {
                        if (!GeneralRulesNotToReplace.Contains(webInstruction.RuleId))
                        {
                            // The clone is changed and sent, so the instruction already sent and
                            // still referenced by the caller stays as it was.
                            var newWebInstruction = webInstruction.Clone();
                            var _webSelectorBuilder1 = IocContainer.Resolve<IWebSelectorBuilder>();
                            try
                            {
                                // The builder receives the clone and the raw HTML DOM; the call
                                // returns a healed step info that may be null.
                                var (selector, healedStepInfo) = await _webSelectorBuilder1.ImproveInstructionDisplayTextAndSelectorUsingAi(newWebInstruction, rawEvent.HtmlDom);
                                if (healedStepInfo != null)
                                {
                                    // Marks the healing info as produced during recording and
                                    // successful, before it is attached to the result.
                                    healedStepInfo.CreatedDuring = "record";
                                    healedStepInfo.PlayStatus = PlayStatusType.Success;
                                }

                                var instructionResult = new WebRecorderInstructionResult(newWebInstruction);

                                // Populate HealedWebSelectorInfoList with AI info
                                if (healedStepInfo != null)
                                {
                                    // The healing info travels in the same message as the improved
                                    // instruction.
                                    instructionResult.HealedWebSelectorInfoList.Add(healedStepInfo);
                                }

                                // The improved instruction goes out on the same route as the first
                                // one; any failure in this try is swallowed, and nothing further
                                // is sent.
                                SendMessage(GetInstructionRoute, instructionResult);
                            }
                            catch { }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Fire-and-forget on a thread pool task. It parses the event's HTML, asks
        /// IAutoGenerateRuleHandler for a rule, and on success sends a clone using that rule. On a
        /// null result or an exception, it sends a clone marked as failed, but only when the
        /// display text ends with the generating marker.
        /// </summary>
        private void GenerateRuleWithAiAsync(PlayableScriptWebInstruction webInstruction, WebAction webAction)
        {
            Task.Run(() =>
            {
                try
                {
                    LoggerExtensions.Info(Logger, LogCyvovelContext.GuiWebRecorder,
                        $"Generating AI rule asynchronously for instruction {webInstruction.Uid}. Original DisplayText: {webInstruction.DisplayText}");

                    var autoGenerateRuleHandler = IocContainer.Resolve<IAutoGenerateRuleHandler>();

                    var HtmlDocument = new HtmlAgilityPack.HtmlDocument();
                    // This changes HtmlAgilityPack's static ElementsFlags for the whole process,
                    // so form elements are parsed with their child nodes nested inside them in
                    // every later parse as well.
                    HtmlAgilityPack.HtmlNode.ElementsFlags.Remove("form");
                    // Newlines are removed before parsing; a null HtmlDom fails here and is
                    // handled by the catch below.
                    HtmlDocument.LoadHtml(webAction.RawEvent.HtmlDom.RemoveNewLines());

                    // Only the event and the parsed document are given; the other inputs are null,
                    // an empty rule dictionary and an empty string.
                    var ruleInfo = autoGenerateRuleHandler.TryGenerateRuleWithAI(
                        webAction.WebEvent,
                        HtmlDocument,
                        null,
                        null,
                        null,
                        new Dictionary<(string RuleId, string RuleFileName), string>(),
                        "");

                    if (ruleInfo != null)
                    {
                        LoggerExtensions.Info(Logger, LogCyvovelContext.GuiWebRecorder,
                            $"AI rule generated successfully for instruction {webInstruction.Uid}. RuleId={ruleInfo.Rule.RuleId}");

                        var newInstruction = webInstruction.Clone();
                        // The suffix marks the instruction as AI-generated in the text the client
                        // shows, for example "Click Save" becomes "Click Save (AI-generated)".
                        newInstruction.DisplayText = ruleInfo.Rule.DisplayString + " (AI-generated)";
                        newInstruction.RuleId = ruleInfo.Rule.RuleId;
                        // The rule file name comes from RulesConst through the static import at
                        // the top.
                        newInstruction.RuleFileName = NEW_AUT_RULES_FILE_NAME;
                        newInstruction.Variables = ScriptModelConverter.ConvertParams(ruleInfo.MessageParameters, ruleInfo.Rule.DisplayString, newInstruction, ruleInfo.Rule);

                        // The rule is registered on the shared builder first, then selectors for
                        // the clone are built with the second argument true.
                        _webSelectorBuilder.AddRule(ruleInfo.Rule);
                        newInstruction.Selectors = _webSelectorBuilder.BuildSelectors(newInstruction, true);

                        var instructionResult = new WebRecorderInstructionResult(newInstruction);
                        SendMessage(GetInstructionRoute, instructionResult);
                    }
                    else
                    {
                        // When the handler returns null, the original rule assignment stays as it
                        // was.
                        LoggerExtensions.Warn(Logger, LogCyvovelContext.GuiWebRecorder,
                            $"AI rule generation returned null for instruction {webInstruction.Uid}. Keeping GENERAL_RULES.");
                        // Keep "AI generating" text but mark as "AI generation failed"
                        var newInstruction = webInstruction.Clone();
                        // An update is sent only when the text carries the generating marker; for
                        // example, "Click Save (AI generating...)" becomes "Click Save (AI
                        // generation failed)", and any other text means nothing is sent.
                        if (newInstruction.DisplayText != null && newInstruction.DisplayText.EndsWith(" (AI generating...)"))
                        {
                            newInstruction.DisplayText = newInstruction.DisplayText.Replace(
                                " (AI generating...)",
                                " (AI generation failed)");
                            var instructionResult = new WebRecorderInstructionResult(newInstruction);
                            SendMessage(GetInstructionRoute, instructionResult);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Same marker rule as the null case: the exception is logged, and a failure
                    // update is sent only for text ending in the generating marker.
                    LoggerExtensions.Error(Logger, LogCyvovelContext.GuiWebRecorder,
                        $"Error in async AI rule generation for instruction {webInstruction.Uid}: {ex.Message}", ex);

                    // Update display text to indicate failure
                    var newInstruction = webInstruction.Clone();
                    if (newInstruction.DisplayText != null && newInstruction.DisplayText.EndsWith(" (AI generating...)"))
                    {
                        newInstruction.DisplayText = newInstruction.DisplayText.Replace(
                            " (AI generating...)",
                            " (AI generation failed)");
                        var instructionResult = new WebRecorderInstructionResult(newInstruction);
                        SendMessage(GetInstructionRoute, instructionResult);
                    }
                }
            });
        }

        /// <summary>
        /// Writes an info line only when the content is a PlayableScriptBaseInstruction; any other
        /// content leaves no entry.
        /// </summary>
        private void LogInstructionInfo(object content)
        {
            StringBuilder logMessage = new();

            if (content is PlayableScriptBaseInstruction instruction)
            {
                logMessage.Append($"Sent instruction to client: ID={instruction.Uid}, Type={instruction.Type} ");
                // DisplayText is added only when it is non-empty, so the line ends after Type
                // otherwise.
                if (!instruction.DisplayText.IsNullOrEmpty())
                {
                    logMessage.Append($"DisplayText={instruction.DisplayText}");
                }
                LoggerExtensions.Info(Logger, LogCyvovelContext.GuiWebRecorder, logMessage.ToString());
            }
        }

        /// <summary>
        /// Forwards each temp message string unchanged as the message content.
        /// </summary>
        private void NewTempMessageAdd(string tempMessage)
        {
            SendMessage(TempMessageRoute, tempMessage);
        }

        private void NewInstructionIndicationAdd(InstructionIndication instructionIndication)
        {
            SendMessage(InstructionIndicationRoute, instructionIndication);
        }

        /// <summary>
        /// Collection-changed handler; only added items are sent, and removals, moves and resets
        /// are ignored. Each new item is cast to PlayableScriptWebInstruction, so any other item
        /// type throws.
        /// </summary>
        private void NewGoogleExtensionInstructionAdd(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (PlayableScriptWebInstruction newInstruction in e.NewItems)
                {
                    SendMessage(GetInstructionRoute, new WebRecorderInstructionResult(newInstruction));
                }
            }
        }

        private void OnBrowserClose(bool isClosed)
        {
            // The content is the bool itself, so the client receives true or false.
            SendMessage(BrowserClosedRoute, isClosed);
        }

        /// <summary>
        /// Safely extracts the remote endpoint for logging. Does not throw if context or user endpoint is unavailable.
        /// </summary>
        private string SafeRemoteEndpoint()
        {
            // Falls back to "unknown" both when a value is null and when reading the endpoint
            // throws, so the rejection log in OnOpen cannot fail.
            try { return Context?.UserEndPoint?.ToString() ?? "unknown"; }
            catch (Exception) { return "unknown"; }
        }

        // Process when new WS connection is opened
        protected override void OnOpen()
        {
            // The token is read from the request URI query string and checked before anything is
            // subscribed.
            var token = WebSocketTokenManager.ExtractTokenFromQueryString(Context.RequestUri);
            if (!WebSocketTokenManager.ValidateToken(token))
            {
                Logger.Warn(LogCyvovelContext.GuiWebSocket, $"WebSocket connection rejected (recordedWebInstructions) - invalid token. RemoteIP: {SafeRemoteEndpoint()}");
                // Closing with PolicyViolation and returning here means a rejected client is never
                // subscribed to any queue.
                Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "Invalid authentication token");
                return;
            }

            Logger.Info(LogCyvovelContext.GuiWebSocket, "WebSocket authenticated successfully (recordedWebInstructions)");

            // Only a warning: each further session still subscribes its own handlers, and each
            // receives every message.
            if (Sessions.Count > 1)
            {
                Logger.Warn(LogCyvovelContext.GuiWebSocket, "More than one extension sessions are open.");
            }
            LoggerExtensions.Debug(Logger, LogCyvovelContext.GuiWebSocket, "Web Socket: Instructions channel is connected");

            // From here on, every action in the recorder's queue reaches NewWebInstructionAdd on
            // this session; each += must have a matching -= in OnClose.
            _recorderLogic.GetActionsQueue().ProcessEntityEvent += NewWebInstructionAdd;
            _recorderLogic.GetTempMessagesQueue().ProcessEntityEvent += NewTempMessageAdd;
            _recorderLogic.BrowserClosed.ProcessEntityEvent += OnBrowserClose;
            _webInstructionPlayer.GetInstructionIndicationQueue().ProcessEntityEvent += NewInstructionIndicationAdd;
            // The same handler serves both players, so indications from either one go out on the
            // same route.
            _sapGuiAIPlayer.GetInstructionIndicationQueue().ProcessEntityEvent += NewInstructionIndicationAdd;
        }

        // Process when WS connection is closed
        protected override void OnClose(CloseEventArgs e)
        {
            Logger.Debug(LogCyvovelContext.GuiWebSocket, $"WebSocket closed with code: {e.Code} and reason: {e.Reason}");

            // Clean handlers to avoid execute multiple times the same action when there are recordings after
            _recorderLogic.GetActionsQueue().ProcessEntityEvent -= NewWebInstructionAdd;
            // Each removal mirrors a subscription in OnOpen; a handler left attached would keep
            // sending to a closed session and duplicate messages in later recordings.
            _recorderLogic.GetTempMessagesQueue().ProcessEntityEvent -= NewTempMessageAdd;
            _recorderLogic.BrowserClosed.ProcessEntityEvent -= OnBrowserClose;
            _webInstructionPlayer.GetInstructionIndicationQueue().ProcessEntityEvent -= NewInstructionIndicationAdd;
            // Removed last, matching the order of the subscriptions in OnOpen.
            _sapGuiAIPlayer.GetInstructionIndicationQueue().ProcessEntityEvent -= NewInstructionIndicationAdd;
        }
    }
}
