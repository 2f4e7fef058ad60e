using System;
using System.Threading.Tasks;
using EventListener.Common;
using EventListener.Common.ChromeExtension;
using Newtonsoft.Json;
using NLog;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace PlatformConnector.Chrome
{
    /// <summary>
    /// Talks to the web recorder's Chrome extension through the pipe of its native host: asks
    /// for the element at a point of a tab, for the element that has the focus, for a select
    /// element's chosen value, for a spied element, and checks that the extension is there.
    /// </summary>
    public class ChromeEventHandlerHelper : IChromeEventHandlerHelper
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised with the element the user picked while the recorder is in spy mode.
        /// </summary>
        public event EventHandler<WebRawEvent> OnEventResponseInSpyMode;

        public ChromeExtensionStatus ChromeExtensionStatus { get; private set; } = ChromeExtensionStatus.NOT_CHECKED;

        public ChromeEventDetails RequestChromeEventDetails(IntPtr domHwnd, POINT relativePoint, string eventString)
        {
            return RequestEventDetails("getElementFromPoint", domHwnd, relativePoint, eventString);
        }

        public ChromeEventDetails RequestSelectChromeEventDetails(IntPtr domHwnd, POINT relativePoint, string rawEventType)
        {
            return RequestEventDetails("getSelectedElement", domHwnd, relativePoint, rawEventType);
        }

        /// <summary>
        /// Asks the extension for the element that has the focus in the tab, for a key event.
        /// </summary>
        public ChromeEventDetails RequestActiveChromeEventDetails(IntPtr domHwnd, string eventString)
        {
            return RequestEventDetails("getActiveElement", domHwnd, new POINT(0, 0), eventString);
        }

        /// <summary>
        /// Asks the extension for the element the user picks in spy mode. The answer is raised
        /// through OnEventResponseInSpyMode; returns whether one came.
        /// </summary>
        public bool RequestSpyChromeEventDetails()
        {
            ChromeEventDetails details = Deserialize(SendRequest(JsonConvert.SerializeObject(new { type = "spy" })));
            if (details == null)
            {
                return false;
            }
            OnEventResponseInSpyMode?.Invoke(this, CreateWebRawEvent(details, EventListenerConsts.LEFT_CLICK));
            return true;
        }

        /// <summary>
        /// Builds a raw event from the details the extension sent.
        /// </summary>
        public WebRawEvent CreateWebRawEvent(ChromeEventDetails details, string rawEventType)
        {
            return new WebRawEvent
            {
                RawEventType = rawEventType,
                Url = details.Url,
                TabTitle = details.Title,
                HtmlDom = details.DomOuterHtml,
                HtmlDomElement = details.Element?.OuterHTML,
                DomElementTagName = details.Element?.TagName,
                DomElementId = details.Element?.Id,
                DomElementName = details.Element?.Name,
                DomElementText = details.Element?.InnerText,
                DomElementTitle = details.Element?.Title,
                DomElementType = details.Element?.Type,
                KeyPressed = "",
                FrameList = details.FramesList,
                EventDateTime = DateTime.Now,
                BrowserType = WebRecorderBrowserType.Chrome,
                BrowserTypeAndVersion = WebRecorderBrowserType.Chrome.ToString(),
                IsOperationOutsideHtml = false
            };
        }

        /// <summary>
        /// The extension counts as there when it is installed in Chrome's profile.
        /// </summary>
        public ChromeExtensionStatus ValidateChromeExtensionStatus()
        {
            bool installed = WebContext.CurrentContext != null &&
                ChromeWebRecorderExtensionUtils.IsExtensionInstalled(WebContext.CurrentContext.WebRecorderSettingsHolder);
            ChromeExtensionStatus = installed ? ChromeExtensionStatus.OK : ChromeExtensionStatus.FAILED;
            logger.Info("Chrome extension status: " + ChromeExtensionStatus);
            return ChromeExtensionStatus;
        }

        public bool GetExtensionConnectedToWebSocket()
        {
            return SendRequest(JsonConvert.SerializeObject(new { type = "ping" })) != null;
        }

        public Task<string> GetScreenshotFromExtension()
        {
            return Task.Run(() => SendRequest(JsonConvert.SerializeObject(new { type = "getScreenshot" })));
        }

        private ChromeEventDetails RequestEventDetails(string requestType, IntPtr domHwnd, POINT relativePoint, string eventString)
        {
            string request = JsonConvert.SerializeObject(new { type = requestType, hwnd = domHwnd.ToString(), x = relativePoint.x, y = relativePoint.y, eventType = eventString });
            return Deserialize(SendRequest(request));
        }

        private string SendRequest(string request)
        {
            return new PipeClient(EventListenerConsts.CHROME_REQUEST_PIPE_NAME).RequestDataFromServer(request);
        }

        private ChromeEventDetails Deserialize(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<ChromeEventDetails>(response);
            }
            catch (JsonException e)
            {
                logger.Warn(e, "Unexpected answer from the Chrome extension: " + response);
                return null;
            }
        }
    }
}
