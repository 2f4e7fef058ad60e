using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Cyvovel.Model;
using EventListener.Common;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;

namespace PlatformConnector
{
    /// <summary>
    /// What the mouse and keyboard event handlers of all browsers share: the click point relative
    /// to the browser's DOM window, the element's place in the screenshot and the fields every mouse
    /// or key-up raw event carries. The Windows calls only work on Windows.
    /// </summary>
    public class EventHandlerHelper
    {
        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);

        /// <summary>
        /// Turns a point on the screen into a point relative to the client area of the window.
        /// </summary>
        public POINT GetPointRelativeToWindow(IntPtr hwnd, POINT absolutePoint)
        {
            POINT relativePoint = new POINT(absolutePoint.x, absolutePoint.y);
            ScreenToClient(hwnd, ref relativePoint);
            return relativePoint;
        }

        /// <summary>
        /// Places the element (in all-screens coordinates) in the screenshot of the browser's top
        /// window. ScreenshotsManager cuts the screenshot out of the whole screen unless one of its
        /// other capture modes (PrintWindow, BitBlt..., CopyFromScreen) is configured.
        /// </summary>
        public Rectangle GetElementSectionRelativeToScreenshot(Rectangle elementBorderRelativeToAllScreens, IntPtr foregroundBrowserHwnd)
        {
            string screenshotBehavior = WebContext.CurrentContext != null ? WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.ScreenshotBehavior : null;
            var shouldCutAppScreenshot = screenshotBehavior == null ||
                !(screenshotBehavior == "PrintWindow" || screenshotBehavior.StartsWith("BitBlt") || screenshotBehavior == "CopyFromScreen");
            return WindowsGraphicsUtils.GetElementSectionRelativeToScreenshot(elementBorderRelativeToAllScreens, foregroundBrowserHwnd, shouldCutAppScreenshot);
        }

        /// <summary>
        /// Creates a mouse raw event with the fields taken from the hook's event; the caller adds
        /// the page and element.
        /// </summary>
        public WebRawEvent CreateMouseRawEvent(WinMouseDownEventParams eventParams, WebRecorderBrowserType browserType)
        {
            return new WebRawEvent
            {
                RawEventType = eventParams.EventString,
                DomBrowserHwnd = eventParams.GuiThreadInfo.DomBrowserHwnd.ToString(),
                KeyPressed = "",
                EventDateTime = DateTime.Now,
                ElapsedTimeMilliseconds = (long)(DateTime.UtcNow - eventParams.EventElapsedTimeBeginTime).TotalMilliseconds,
                BrowserType = browserType,
                BrowserTypeAndVersion = browserType.ToString(),
                ZoomRatio = WebContext.CurrentContext != null ? WebContext.CurrentContext.WindowsScalingFactor : 1f,
                ClickX = eventParams.AbsolutePoint.x,
                ClickY = eventParams.AbsolutePoint.y,
                Screenshot = eventParams.CapturedScreenshot,
                WinEventIdentifier = eventParams.WinEventIdentifier,
                IsMouseScrollEvent = eventParams.IsScrollEvent,
                IsOperationOutsideHtml = false
            };
        }

        /// <summary>
        /// Creates a key-up raw event with the fields taken from the hook's event; the caller adds
        /// the page and the focused element.
        /// </summary>
        public WebRawEvent CreateKeyUpRawEvent(GuiThreadInfo guiThreadInfo, string keyPressed, Screenshot screenshot, string winEventIdentifier)
        {
            return new WebRawEvent
            {
                RawEventType = EventListenerConsts.KEYUP_STR,
                DomBrowserHwnd = guiThreadInfo.DomBrowserHwnd.ToString(),
                KeyPressed = keyPressed,
                EventDateTime = DateTime.Now,
                BrowserType = guiThreadInfo.BrowserType,
                BrowserTypeAndVersion = guiThreadInfo.BrowserType.ToString(),
                ZoomRatio = WebContext.CurrentContext != null ? WebContext.CurrentContext.WindowsScalingFactor : 1f,
                Screenshot = screenshot,
                WinEventIdentifier = winEventIdentifier,
                IsOperationOutsideHtml = false
            };
        }
    
        /// <summary>
        /// Applies the select element states to a click. The first click on a select opens it and
        /// is recorded; a click on one of its options (outside the select's rectangle) is not
        /// recorded itself, the select's chosen value is recorded instead
        /// (createSelectedRawEvent).
        /// </summary>
        public List<WebRawEvent> HandleSelectElementState(SelectElementHandler selectElementHandler, WebRawEvent rawEvent, string innerText,
            POINT relativePoint, Point clickRelativeToScreenshot, IntPtr domHwnd, Func<WebRawEvent> createSelectedRawEvent)
        {
            var status = selectElementHandler.CalcSelectElementStatus(rawEvent.DomElementTagName, innerText, clickRelativeToScreenshot.X, clickRelativeToScreenshot.Y);
            rawEvent.SelectElementStatus = status;
            if (status == MouseClickOnSelectStatus.IgnoreClick)
            {
                selectElementHandler.SetEventIsClickOnOption(true);
                var selectedRawEvent = createSelectedRawEvent();
                return selectedRawEvent != null ? new List<WebRawEvent> { selectedRawEvent } : new List<WebRawEvent>();
            }
            if (status == MouseClickOnSelectStatus.SelectClick_ChangeState)
            {
                selectElementHandler.InitSelectElementData(rawEvent, relativePoint, innerText, domHwnd);
            }
            selectElementHandler.SetEventIsClickOnOption(false);
            selectElementHandler.PrevRawEvent = rawEvent;
            return new List<WebRawEvent> { rawEvent };
        }
    }
}
