/*
 * Routes browser recording events and instruction requests into the web recorder's queue. The
 * constructor resolves the recorder, the recorder logic, a mouse event handler and the integrators
 * repository from the IoC container, and builds its own keyboard event handler. Most handlers
 * stamp the incoming details or request with the Playwright flag, convert it into a raw event or
 * web action through the mouse or keyboard handler, attach a screenshot, and queue the result.
 * Navigation and tab closing also update the tab tracking kept in the integrators repository.
 */
namespace WebRecorder.Playwright
{
    public class PlaywrightRecordingEventRouter
    {
        private readonly TelraVan.Interfaces.IWebRecorder _webRecorder;
        private readonly PlayerLogic.Interfaces.IRecorderLogic _recorderLogic;
        private readonly PlatformConnector.IWebMouseEventHandler _chromeWebMouseEventHandler;
        private readonly PlatformConnector.IWebKeyboardEventHandler _chromeWebKeyboardEventHandler;
        private readonly PlayerLogic.Interfaces.WebPlayer.IWebAutomationIntegratorsRepository _webAutomationIntegratorsRepository;
        /// <summary>
        /// Set once at construction and copied onto each event details object, and onto switch-tab
        /// requests, before conversion; it defaults to false.
        /// </summary>
        private readonly bool _isPlaywrightRecording;

        public PlaywrightRecordingEventRouter(bool isPlaywrightRecording = false)
        {
            _isPlaywrightRecording = isPlaywrightRecording;
            _webRecorder = WeltaRa.IoC.IocContainer.Resolve<TelraVan.Interfaces.IWebRecorder>();
            _recorderLogic = WeltaRa.IoC.IocContainer.Resolve<PlayerLogic.Interfaces.IRecorderLogic>();

            var webRecorderHandlers = WeltaRa.IoC.IocContainer.Resolve<PlatformConnector.IWebRecorderHandlers>();
            _chromeWebMouseEventHandler = WeltaRa.IoC.IocContainer.Resolve<PlatformConnector.IWebMouseEventHandler>();
            // The resolved helper is cast to the concrete Chrome type, so construction throws an
            // InvalidCastException if a different implementation is registered.
            var chromeEventHandlerHelper = (PlatformConnector.Chrome.ChromeEventHandlerHelper)WeltaRa.IoC.IocContainer.Resolve<TelraVan.WebRecorder.IChromeEventHandlerHelper>();
            _webAutomationIntegratorsRepository = WeltaRa.IoC.IocContainer.Resolve<PlayerLogic.Interfaces.WebPlayer.IWebAutomationIntegratorsRepository>();
            // The keyboard handler is created here rather than resolved, so each router gets its
            // own instance, built on the same repository this router holds.
            _chromeWebKeyboardEventHandler = new PlatformConnector.Chrome.ChromeWebKeyboardEventHandler(
                webRecorderHandlers.SelectElementHandler,
                _webAutomationIntegratorsRepository,
                webRecorderHandlers.EventHandlerHelper,
                chromeEventHandlerHelper);
        }

        /// <summary>
        /// Builds a navigation action from the new URL, both tab ids and the page-load check flag,
        /// then copies the screenshot and the Sap fields onto its raw event. It marks the request's
        /// tab as the current record tab, removed on unload, before the action is queued.
        /// </summary>
        public void HandleAddGoToUrlInstruction(TelraVan.Player.Requests.AddGoToUrlInstructionRequest request)
        {
            var webAction = _chromeWebKeyboardEventHandler.CreateNavigationWebAction(request.NewUrl, request.TabId, request.OpenedTabId, request.CheckPageLoad);

            webAction.WebEvent.RawEvent.ScreenshotBlob = request.Screenshot;
            webAction.WebEvent.RawEvent.SapTcodeDisplay = request.SapTcodeDisplay;
            webAction.WebEvent.RawEvent.SapAppType = request.SapAppType;
            _webAutomationIntegratorsRepository.SetCurrentRecordTabId(request.TabId, removeOnUnload: true);

            _webRecorder.PassEventOrActionToQueue(webAction);
        }

        public void HandleKeyboardPressed(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            // This writes to the caller's details object, so the caller also sees the changed
            // flag.
            chromeEventDetails.IsPlaywrightSourced = _isPlaywrightRecording;
            var webRawEvent = _chromeWebKeyboardEventHandler.CreateWebRawEvent(chromeEventDetails);
            // The stored screenshot is the one returned by the border renderer, which is given the
            // element details to draw the border around.
            webRawEvent.ScreenshotBlob = PlatformConnector.Chrome.ScreenshotBorderRenderer.DrawBorderOnElement(chromeEventDetails.Screenshot, chromeEventDetails);
            _webRecorder.PassEventOrActionToQueue(webRawEvent);
        }

        public void HandleEditableElementValueChanged(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            // A value change in an editable element is recorded exactly as a key press.
            HandleKeyboardPressed(chromeEventDetails);
        }

        public void HandleElementClicked(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            chromeEventDetails.IsPlaywrightSourced = _isPlaywrightRecording;
            var webRawEvent = _chromeWebMouseEventHandler.CreateWebRawEvent(chromeEventDetails);
            webRawEvent.ScreenshotBlob = PlatformConnector.Chrome.ScreenshotBorderRenderer.DrawBorderOnElement(chromeEventDetails.Screenshot, chromeEventDetails);
            _webRecorder.PassEventOrActionToQueue(webRawEvent);
        }

        public void HandleOptionSelected(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            // Selecting an option is recorded exactly as a click.
            HandleElementClicked(chromeEventDetails);
        }

        public void HandleEnrichmentActionTriggered(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            chromeEventDetails.IsPlaywrightSourced = _isPlaywrightRecording;
            var webRawEvent = _chromeWebMouseEventHandler.CreateWebRawEvent(chromeEventDetails);
            webRawEvent.ScreenshotBlob = PlatformConnector.Chrome.ScreenshotBorderRenderer.DrawBorderOnElement(chromeEventDetails.Screenshot, chromeEventDetails);
            // The enrichment queues are ensured initialized before the event is queued, so they
            // exist by the time the recorder handles it.
            _recorderLogic.EnsureEnrichmentQueuesInitialized();
            _webRecorder.PassEventOrActionToQueue(webRawEvent);
        }

        public void HandleDialogConfirm(TelraVan.Player.Requests.ConfirmMessageInstructionRequest request)
        {
            var webAction = _chromeWebKeyboardEventHandler.CreateConfirmWebAction(request.Result, request.Message);

            webAction.WebEvent.RawEvent.ScreenshotBlob = request.Screenshot;
            _webRecorder.PassEventOrActionToQueue(webAction);
        }

        public void HandleCaptureElement(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            chromeEventDetails.IsPlaywrightSourced = _isPlaywrightRecording;
            var webRawEvent = _chromeWebMouseEventHandler.CreateWebRawEvent(chromeEventDetails);
            // Only this handler checks the converted event for null; when the mouse handler
            // returns null, nothing is queued.
            if (webRawEvent != null)
            {
                webRawEvent.ScreenshotBlob = PlatformConnector.Chrome.ScreenshotBorderRenderer.DrawBorderOnElement(chromeEventDetails.Screenshot, chromeEventDetails);
                webRawEvent.IsCaptureElement = true;
                _webRecorder.PassEventOrActionToQueue(webRawEvent);
            }
        }

        public void HandleCreateRuleWithAI(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            chromeEventDetails.IsPlaywrightSourced = _isPlaywrightRecording;
            var webRawEvent = _chromeWebMouseEventHandler.CreateWebRawEvent(chromeEventDetails);
            // The screenshot is kept without a border, and the event is flagged so the recorder
            // can tell it apart from a plain click.
            webRawEvent.ScreenshotBlob = chromeEventDetails.Screenshot;
            webRawEvent.IsCreateRuleWithAI = true;
            _webRecorder.PassEventOrActionToQueue(webRawEvent);
        }

        public void HandleSwitchTab(TelraVan.Player.Requests.SwitchTabInstructionRequest request)
        {
            request.IsPlaywrightSourced = _isPlaywrightRecording;
            var webAction = _chromeWebKeyboardEventHandler.CreateSwitchTabWebAction(request);

            webAction.WebEvent.RawEvent.ScreenshotBlob = request.Screenshot;
            _webRecorder.PassEventOrActionToQueue(webAction);
        }

        public void HandleCloseTab(TelraVan.Player.Requests.CloseTabInstructionRequest request)
        {
            // A closed tab is removed from the repository only while recording; otherwise the
            // request is ignored, and nothing is queued in either case.
            if (_webRecorder.IsRecording)
            {
                _webAutomationIntegratorsRepository.RemoveTabFromCollection(request.closedTabId);
            }
        }

        public void HandleOpenLinkInNewTab(EventListener.Common.ChromeExtension.ChromeEventDetails chromeEventDetails)
        {
            chromeEventDetails.IsPlaywrightSourced = _isPlaywrightRecording;
            var webRawEvent = _chromeWebMouseEventHandler.CreateWebRawEvent(chromeEventDetails);
            // As with rule creation, the unbordered screenshot is used and a flag marks the event
            // as a right-click opening a link in a new tab.
            webRawEvent.ScreenshotBlob = chromeEventDetails.Screenshot;
            webRawEvent.IsRightClickAndOpenInNewTab = true;
            _webRecorder.PassEventOrActionToQueue(webRawEvent);
        }
    }
}
