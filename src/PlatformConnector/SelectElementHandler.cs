using System;
using System.Drawing;
using Cyvovel.Model;
using TelraVan.WebRecorder.Model;
using mshtml;
using PlatformConnector.Chrome;
using PlatformConnector.IE;
using TelraVan.WebRecorder;
using EventListener.Common;
using EventListener.Common.ChromeExtension;

namespace PlatformConnector
{
    public class SelectElementHandler
    {
        private POINT firstSelectRelativePoint;
        private string firstSelectInnerText;
        private IntPtr firstSelectDomHwnd;
        private WebRawEvent firstSelectRawEvent;
        private readonly MshtmlUtils mshtmlUtils;
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;
        private bool isPrevEventClickOnOption = false;
        public WebRawEvent PrevRawEvent { get; set; }

        public SelectElementHandler(MshtmlUtils mshtmlUtils, ChromeEventHandlerHelper chromeEventHandlerHelper)
        {
            this.mshtmlUtils = mshtmlUtils;
            this.chromeEventHandlerHelper = chromeEventHandlerHelper;
        }

        public WebRawEvent CreateSelectedRawEvent(WebRecorderBrowserType browserType,
            Screenshot capturedScreenshot, DateTime? eventElapsedTimeBeginTime, IntPtr browserDomHwnd, IHTMLDocument2 doc = null, EventObj currEventObj = null, POINT? eventObjPoint=null)
        {
            if (browserType == WebRecorderBrowserType.IE )
            {
                return CreateIESelectedRawEvent(capturedScreenshot, eventElapsedTimeBeginTime, browserDomHwnd, doc, currEventObj,eventObjPoint);
            }
            if (browserType == WebRecorderBrowserType.Chrome || browserType == WebRecorderBrowserType.FireFox)
            {
                return CreateChromeSelectedRawEvent(capturedScreenshot, eventElapsedTimeBeginTime, browserDomHwnd);
            }
            return null;
        }

        private WebRawEvent CreateIESelectedRawEvent(Screenshot capturedScreenshot,
            DateTime? eventElapsedTimeBeginTime, IntPtr ieHwnd, IHTMLDocument2 doc, EventObj currEventObj,POINT? eventObjPoint)
        {
            bool hwndChanged=false;
            if (ieHwnd != firstSelectDomHwnd || doc==null)
            {
                var ieConnector = new IEConnector();
                doc = ieConnector.DocumentFromDOM(firstSelectDomHwnd);
                hwndChanged = true;
            }
            EventObj eventObj;
            if (!hwndChanged && currEventObj != null && eventObjPoint != null  && eventObjPoint.Value.Equals(firstSelectRelativePoint))
            {	
                eventObj = currEventObj;
            }
            else
            {
                eventObj = mshtmlUtils.GetElementFromPoint(doc, firstSelectRelativePoint);
            }
            
            var ieDocument = eventObj.HtmlDom;
            var element = eventObj.HtmlElement;
            var elementName = mshtmlUtils.GetElementAttribute(element, "name");
            var elementType = mshtmlUtils.GetElementAttribute(element, "type");
            mshtmlUtils.AddCyvovelAttribute(element, PrevRawEvent.RawEventType, ieDocument);
            WebRawEvent rawEvent = new WebRawEvent
            {
                RawEventType = firstSelectRawEvent.RawEventType,
                DomBrowserHwnd = ieHwnd.ToString(),
                Url = ieDocument.url,
                TabTitle = mshtmlUtils.GetDocumentTitle(doc),
                HtmlDom = ieDocument.body.outerHTML,
                HtmlDomElement = element.outerHTML,
                DomElementTagName = element.tagName,
                DomElementId = element.id,
                DomElementName = elementName,
                DomElementText = element.innerText,
                DomElementTitle = element.title,
                DomElementType = elementType,
                KeyPressed = "",
                FrameList = eventObj.FrameList,
                EventDateTime = DateTime.Now,
                BrowserType = firstSelectRawEvent.BrowserType,
                BrowserTypeAndVersion = firstSelectRawEvent.BrowserTypeAndVersion,
                ZoomRatio = firstSelectRawEvent.ZoomRatio,
                ClickX = firstSelectRawEvent.ClickX,
                ClickY = firstSelectRawEvent.ClickY,
                ElementSectionRelativeToScreenshot = firstSelectRawEvent.ElementSectionRelativeToScreenshot,
                Screenshot = capturedScreenshot,
                IsOperationOutsideHtml = false,
                SelectElementStatus = MouseClickOnSelectStatus.SelectClick_ContinueTypingState
            };
            if (eventElapsedTimeBeginTime.HasValue)
            {
                rawEvent.ElapsedTimeMilliseconds = (long) (DateTime.UtcNow - eventElapsedTimeBeginTime).Value
                    .TotalMilliseconds;
            }
            PrevRawEvent = rawEvent;
            mshtmlUtils.RemoveCyvovelAttribute(element);
            return rawEvent;
        }

        WebRawEvent CreateChromeSelectedRawEvent(Screenshot capturedScreenshot, DateTime? eventElapsedTimeBeginTime, IntPtr domHwnd)
        {
            WebRawEvent result = null;
            ChromeEventDetails eventDetails = chromeEventHandlerHelper.RequestSelectChromeEventDetails(firstSelectDomHwnd, firstSelectRelativePoint,
                PrevRawEvent.RawEventType);
            if (eventDetails != null)
            {
                result = new WebRawEvent
                {
                    RawEventType = firstSelectRawEvent.RawEventType,
                    DomBrowserHwnd = domHwnd.ToString(),
                    Url = eventDetails.Url,
                    TabTitle = eventDetails.Title,
                    HtmlDom = eventDetails.DomOuterHtml,
                    HtmlDomElement = eventDetails.Element.OuterHTML,
                    DomElementTagName = eventDetails.Element.TagName,
                    DomElementId = eventDetails.Element.Id,
                    DomElementName = eventDetails.Element.Name,
                    DomElementText = eventDetails.Element.InnerText,
                    DomElementTitle = eventDetails.Element.Title,
                    DomElementType = eventDetails.Element.Type,
                    KeyPressed = "",
                    FrameList = eventDetails.FramesList,
                    EventDateTime = DateTime.Now,
                    BrowserType = firstSelectRawEvent.BrowserType,
                    BrowserTypeAndVersion = firstSelectRawEvent.BrowserTypeAndVersion,
                    ZoomRatio = firstSelectRawEvent.ZoomRatio,
                    ClickX = firstSelectRawEvent.ClickX,
                    ClickY = firstSelectRawEvent.ClickY,
                    ElementSectionRelativeToScreenshot = firstSelectRawEvent.ElementSectionRelativeToScreenshot,
                    Screenshot = capturedScreenshot,
                    IsOperationOutsideHtml = false,
                    SelectElementStatus = MouseClickOnSelectStatus.SelectClick_ContinueTypingState
                };
                if (eventElapsedTimeBeginTime.HasValue)
                {
                    result.ElapsedTimeMilliseconds = (long) (DateTime.UtcNow - eventElapsedTimeBeginTime).Value
                        .TotalMilliseconds;
                }

                PrevRawEvent = result;
            }
            SetEventIsClickOnOption(false);
            return result;
        }

        public MouseClickOnSelectStatus CalcSelectElementStatus(string elementTagName, string elementInnerText, int x, int y)
        {
            MouseClickOnSelectStatus status = MouseClickOnSelectStatus.NAN;
            if (elementTagName == EventListenerConsts.SELECT_ELEMENT)
            {
                var prevType = PrevRawEvent!=null?PrevRawEvent.SelectElementStatus :MouseClickOnSelectStatus.NAN;
                if (prevType == MouseClickOnSelectStatus.NAN  || prevType==MouseClickOnSelectStatus.SelectClick_ContinueTypingState)
                {
                    status = MouseClickOnSelectStatus.SelectClick_ChangeState;
                }
                else if (prevType == MouseClickOnSelectStatus.SelectClick_ChangeState)
                {
                    if (firstSelectInnerText == elementInnerText)
                    {
                        // Prevnt duplications when user presses the select elemtn - until he chooses something
                        var point = new Point(x, y);
                        if (PrevRawEvent != null)
                        {
                            if (!PrevRawEvent.ElementSectionRelativeToScreenshot.Contains(point))
                            {
                                status =MouseClickOnSelectStatus.IgnoreClick;
                            }
                            else
                            {
                                status = MouseClickOnSelectStatus.SelectClick_ChangeState;
                            }
                        }
                        else // should not be reached
                        {
                            status = MouseClickOnSelectStatus.SelectClick_ChangeState;
                        }
                    }
                    else
                    {
                        status = MouseClickOnSelectStatus.SelectClick_ChangeState;
                    }
                }
            }
            return status;
        }

        public void InitSelectElementData(WebRawEvent mouseRawEvent, POINT relativePoint, string innerText,
            IntPtr domHwnd)
        {
            firstSelectRawEvent = mouseRawEvent;
            firstSelectRelativePoint = relativePoint;
            firstSelectInnerText = innerText;
            firstSelectDomHwnd = domHwnd;
        }

        public bool PrevEventIsClickOnOption()
        {
            if (this.PrevRawEvent != null && this.PrevRawEvent.SelectElementStatus == MouseClickOnSelectStatus.IgnoreClick)
            {
                return true;
            }

            return isPrevEventClickOnOption;
        }

        public void SetEventIsClickOnOption(bool  eventIsClickOnOption)
        {
            isPrevEventClickOnOption = eventIsClickOnOption;
        }
    }
}
