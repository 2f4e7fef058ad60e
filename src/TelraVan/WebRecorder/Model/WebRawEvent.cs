using System;
using System.Collections.Generic;
using System.Drawing;
using Cyvovel.Model;

namespace TelraVan.WebRecorder.Model
{
    /// <summary>
    /// One event as the browser reported it: the DOM at the time of the event, the element it hit,
    /// the keys or click position and the screenshot taken with it.
    /// </summary>
    public class WebRawEvent : IActionOrRawEvent
    {
        public string RawEventType { get; set; }
        public string WinEventIdentifier { get; set; }
        public string DomBrowserHwnd { get; set; }
        public string Url { get; set; }
        public string TabTitle { get; set; }
        public string HtmlDom { get; set; }
        public string HtmlDomElement { get; set; }
        public string DomElementTagName { get; set; }
        public string DomElementId { get; set; }
        public string DomElementName { get; set; }
        public string DomElementText { get; set; }
        public string DomElementTitle { get; set; }
        public string DomElementType { get; set; }
        public string DomElementXPath { get; set; }
        public string KeyPressed { get; set; }
        public List<string> FrameList { get; set; }
        public DateTime EventDateTime { get; set; }
        public long ElapsedTimeMilliseconds { get; set; }
        public WebRecorderBrowserType BrowserType { get; set; }
        public string BrowserTypeAndVersion { get; set; }
        public float ZoomRatio { get; set; }
        public int ClickX { get; set; }
        public int ClickY { get; set; }

        /// <summary>
        /// Where the element lies in the screenshot, in screenshot pixels.
        /// </summary>
        public Rectangle ElementSectionRelativeToScreenshot { get; set; }
        public Screenshot Screenshot { get; set; }

        /// <summary>
        /// Screenshot of the first key event typed into the same input, kept when later key events
        /// of that input are merged into one.
        /// </summary>
        public Screenshot FirstInputEventScreenshot { get; set; }
        public string InputInitialTextValue { get; set; }
        public bool InputInitialTextValueExists { get; set; }
        public MouseClickOnSelectStatus SelectElementStatus { get; set; }
        public bool IsOperationOutsideHtml { get; set; }
        public bool IsMouseScrollEvent { get; set; }
        public bool IsBrowserScrollBarClick { get; set; }
        public bool IsWebFallback { get; set; }
        public DummyReason DummyReason { get; set; }

        /// <summary>
        /// Set on a stop event that comes right after the last window event, so that the stop
        /// does not add a step of its own.
        /// </summary>
        public bool IsStopEventNeedToBeIgnored { get; set; }

        /// <summary>
        /// The element's section cut to the bounds of the given screenshot; null when nothing of
        /// it lies inside the screenshot.
        /// </summary>
        public Rectangle? GetFixedElementSectionRelativeToScreenshot(Bitmap screenshot)
        {
            Rectangle section = Rectangle.Intersect(ElementSectionRelativeToScreenshot, new Rectangle(0, 0, screenshot.Width, screenshot.Height));
            return section.IsEmpty ? (Rectangle?)null : section;
        }

        public override string ToString()
        {
            return string.Format("WebRawEvent {0} ({1}) on <{2}> id={3} at ({4},{5}) url={6}",
                RawEventType, WinEventIdentifier, DomElementTagName, DomElementId, ClickX, ClickY, Url);
        }
    }
}
