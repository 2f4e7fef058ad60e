/*
 * Finds the HTML element that a recorded event refers to in an Internet Explorer document and
 * fills a WebRawEvent from it. GetActiveElement and GetElementFromPoint go down through nested
 * frames one level at a time using GetFrameDocument2. At each level they add a frame identifier
 * string and add the frame's position to a running offset, so the EventObj ends up with the
 * innermost document, the element, the frame path and the offset.
 * GetElementBorderRelativeToAllScreens turns that offset and the element's bounding rectangle into
 * screen coordinates. Each instance keeps a list of input ids: AddCyvovelAttribute adds to it,
 * RefreshCyvovelValueAttributes keeps those inputs' cyvovel value attributes current, and
 * FillRawEventFromElement adds the marker attributes, reads the page HTML and removes them in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using EventListener.Common;
using mshtml;
using NLog;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;

namespace PlatformConnector.IE
{
    /// <summary>
    /// The class holds instance state (the tracked input id list), so a refresh covers only ids
    /// added through that same instance.
    /// </summary>
    public class MshtmlUtils
    {
        /// <summary>
        /// Both ids are passed by ref to QueryService in GetFrameIHTMLDocument2, and C# does not
        /// allow a readonly field to be passed by ref outside a constructor. That call is the
        /// fallback route to a frame's document when reading window.document is denied.
        /// </summary>
        private static Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
        private static Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E");
        
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The one placeholder is filled with the name of the method that writes the log entry.
        /// </summary>
        private const string UnauthorizedFrameAccessMessage = "One of the frames cannot be accessed due to IE cross domain security feature - {0}";
        private const string UnauthorizedAccessMessage = "One of the elements cannot be accessed";
        
        /// <summary>
        /// Public lookup by focus. It starts with a zero offset and an empty frame path, sets the
        /// top document's url on the result, and logs any exception as a warning and returns null.
        /// </summary>
        public EventObj GetActiveElement(IHTMLDocument2 doc)
        {
            try
            {
                var activeElementOffset = new POINT(0, 0);
                var frameList = new List<string>();
                var evenObj = GetActiveElement(doc, frameList, ref activeElementOffset);
                // Url is always the top-level document's url, even when the element was found
                // inside a nested frame.
                evenObj.Url = doc.url;
                return evenObj;
            }
            catch (Exception e)
            {
                logger.Warn("Exception happend in GetActiveElement", e);
                return null;
            }
        }

        /// <summary>
        /// Recursive step. It reads the focused element. If that element is a FRAME or IFRAME, it
        /// resolves the frame's document, adds the frame identifier to frameList and recurses with
        /// the offset moved by the frame's rectangle. Otherwise it returns the element with true.
        /// The recursion goes as deep as the frames are nested.
        /// </summary>
        private EventObj GetActiveElement(IHTMLDocument2 doc, List<string> frameList, ref POINT activeElementOffset)
        {
            IHTMLDocument2 frameDoc = doc;
            //Find the active element:
            var activeElement = doc.activeElement;
            if (activeElement == null)
            {
                return null;
            }
            
            // The tag check ignores case here, unlike the exact "INPUT" and "BODY" comparisons
            // further down.
            if ((activeElement.tagName.ToUpperInvariant() == "IFRAME" || activeElement.tagName.ToUpperInvariant() == "FRAME"))
            {
                var tuFrame = GetFrameDocument2(doc, activeElement);
                frameDoc = tuFrame.Item1;
                string frameIdentifier = tuFrame.Item2;
                frameList.Add(frameIdentifier);
                //if we were unable to get frame document's it only mean that we were unable to get all the siblings frames
                if (tuFrame.Item3==false)
                {
                    // When the frame's document cannot be resolved, the result holds the frame
                    // element itself, whatever document GetFrameDocument2 returned, and false, so
                    // the caller can tell the frame path stopped early.
                    return new EventObj(frameDoc, activeElement, frameList, activeElementOffset, false);
                }
                //Do a recursive call in order to get the element inside frame
                IHTMLRect activeElementRect = ((IHTMLElement2)activeElement).getBoundingClientRect();
                // getBoundingClientRect is relative to the containing document, so offsets add up
                // level by level: a frame at 100,50 inside a frame at 10,20 gives an offset of
                // 110,70 for elements in the inner document.
                activeElementOffset = new POINT(activeElementRect.left + activeElementOffset.x, activeElementRect.top + activeElementOffset.y);
                return GetActiveElement(frameDoc, frameList, ref activeElementOffset);
            }
            return new EventObj(frameDoc, activeElement, frameList, activeElementOffset, true);
        }

        /// <summary>
        /// Same as GetActiveElement but finds the element under a point given in the top document's
        /// client coordinates. Unlike GetActiveElement it has no catch, so exceptions reach the
        /// caller.
        /// </summary>
        public EventObj GetElementFromPoint(IHTMLDocument2 doc, POINT point)
        {
            POINT activeElementOffset = new POINT(0, 0);
            var frameList = new List<string>();
            EventObj eventObj = GetElementFromPoint(doc, point, frameList, ref activeElementOffset);
            // A null result from the inner call is returned as it is.
            if (eventObj != null)
                eventObj.Url = doc.url;
            return eventObj;
        }

        /// <summary>
        /// Recursive step. The point is moved into each frame's own coordinates before searching
        /// that frame's document, and the total offset of the frames is kept for later conversion
        /// to screen coordinates.
        /// </summary>
        private EventObj GetElementFromPoint(IHTMLDocument2 doc, POINT point, List<string> frameList, ref POINT activeElementOffset)
        {
            IHTMLDocument2 frameDoc = doc;
            POINT internalPoint = point;
            //Find the clicked element:
            var clickedElement = doc.elementFromPoint(point.x, point.y);
            if (clickedElement == null)
            {
                return null;
            }
            if (clickedElement.tagName.ToUpperInvariant() == "IFRAME" ||
                clickedElement.tagName.ToUpperInvariant() == "FRAME")
            {
                var tuFrame = GetFrameDocument2(doc, clickedElement);
                frameDoc = tuFrame.Item1;
                string frameIdentifier = tuFrame.Item2;
                frameList.Add(frameIdentifier);
                //if we were unable to get frame document's it only mean that we were unable to get all the siblings frames
                if (tuFrame.Item3==false)
                {
                    return new EventObj(frameDoc, clickedElement, frameList, activeElementOffset, false);
                }
                
                //Do a recursive call in order to get the element inside frame
                IHTMLRect clickedElementRect = ((IHTMLElement2)clickedElement).getBoundingClientRect();

                // For example, a click at 300,200 on an iframe whose rectangle starts at 100,50
                // becomes 200,150 inside the frame, and the running offset grows by 100,50.
                internalPoint = new POINT(point.x - clickedElementRect.left, point.y - clickedElementRect.top);
                activeElementOffset = new POINT(clickedElementRect.left + activeElementOffset.x, clickedElementRect.top + activeElementOffset.y);
                return GetElementFromPoint(frameDoc, internalPoint, frameList, ref activeElementOffset);
            }
            return new EventObj(frameDoc, clickedElement, frameList, activeElementOffset, true);
        }

        /// <summary>
        /// Builds "key:value;" pairs from the values that are not empty, in the fixed order id,
        /// name, title, class. With only id "main" and class "x" set it returns "id:main;class:x;".
        /// If all four are empty it returns an empty string.
        /// </summary>
        private string AppendFrameProperties(string frameId, string frameName, string frameTitle, string frameClass)
        {
            var sb = string.Empty;
            sb += !string.IsNullOrEmpty(frameId) ? "id:" + frameId + ";" : string.Empty;
            sb += !string.IsNullOrEmpty(frameName) ? "name:" + frameName + ";" : string.Empty;
            sb += !string.IsNullOrEmpty(frameTitle) ? "title:" + frameTitle + ";" : string.Empty;
            sb += !string.IsNullOrEmpty(frameClass) ? "class:" + frameClass + ";" : string.Empty;
            return sb;
        }

        /// <summary>
        /// Returns the frame element's document (Item1), an identifier for the frame (Item2), and
        /// whether Item1 really is that frame's document (Item3). On failure Item1 is the outer doc
        /// and Item3 is false. It tries the element's contentWindow first. Only if that is null
        /// does it try, in order: the only frame when there is exactly one; a frame matched by name
        /// or src; then the first frame that has focus on something other than BODY or whose url
        /// query is found in the element's src.
        /// </summary>
        private Triple<IHTMLDocument2, string, bool> GetFrameDocument2(IHTMLDocument2 doc, IHTMLElement frameElement)
        {
            var frameIdentifier = string.Empty;

            var clickedFrameWindow2 = frameElement.getAttribute("contentWindow", 0) as IHTMLWindow2;
            var frameId = frameElement.getAttribute("id", 0);
            var frameName = frameElement.getAttribute("name", 0);
            var frameTitle = frameElement.getAttribute("title", 0);
            var frameClass = frameElement.getAttribute("className", 0);
            // An identifier built from attributes wins. The positional "index:N;" form is computed
            // only when id, name, title and class are all empty.
            if (!string.IsNullOrEmpty(frameId) || !string.IsNullOrEmpty(frameName) || !string.IsNullOrEmpty(frameTitle) || !string.IsNullOrEmpty(frameClass))
            {
                frameIdentifier = AppendFrameProperties(frameId, frameName, frameTitle, frameClass);
            }
            else if (clickedFrameWindow2 != null)
            {
                var frameCount = doc.frames.length;
                // Frames are compared by the documents reached through both windows, using == on
                // the references. If no frame matches, the identifier stays empty.
                for (int i = 0; i < frameCount; i++)
                {
                    var currentFrame = (IHTMLWindow2)doc.frames.item(i);
                    if (GetFrameIHTMLDocument2(clickedFrameWindow2) == GetFrameIHTMLDocument2(currentFrame))
                    {
                        frameIdentifier += "index:" + i + ";";
                        break;
                    }
                }
            }
            // When contentWindow is available, the result is decided here: the frame's document,
            // or the outer doc with false if the document cannot be read. The searches below run
            // only when contentWindow was null.
            if (clickedFrameWindow2 != null)
            {
                var clickedFrameDocument2 = GetFrameIHTMLDocument2(clickedFrameWindow2);
                if (clickedFrameDocument2 == null)
                    return new Triple<IHTMLDocument2, string, bool>(doc, frameIdentifier, false);
                return new Triple<IHTMLDocument2, string, bool>(clickedFrameDocument2, frameIdentifier, true);
            }

            var areThereFramesWithUnauthorizedError = false;
            // The name attribute is the key to match on. Only when it is null is the src attribute
            // used instead, compared by path and query. An empty name still uses name matching.
            var sourceIdentifier = frameName;
            Func<string, IHTMLWindow2, bool> frameIdentifierMatchingFunc = IsFrameNameTheSame;
            if (frameName == null)
            {
                sourceIdentifier = frameElement.getAttribute("src", 0);
                frameIdentifierMatchingFunc = IsFrameSrcTheSame;
            }

            var numberOfFrames = doc.frames.length;
            // A single frame is accepted without checking that it matches the element.
            if (numberOfFrames == 1)
            {
                var frameWindow = (IHTMLWindow2)doc.frames.item(0);
                var singleFrameDocument = GetFrameIHTMLDocument2(frameWindow);
                if (singleFrameDocument == null)
                    return new Triple<IHTMLDocument2, string, bool>(doc, frameIdentifier, false);
                return new Triple<IHTMLDocument2, string, bool>(singleFrameDocument, frameIdentifier, true);
            }
            for (int i = 0; i < numberOfFrames; i++)
            {
                var currentFrame = (IHTMLWindow2)doc.frames.item(i);

                // A null key is compared as an empty string.
                if (frameIdentifierMatchingFunc(sourceIdentifier != null ? sourceIdentifier.ToString() : string.Empty, currentFrame))
                {
                    // This match reads currentFrame.document directly, without the QueryService
                    // fallback used elsewhere.
                    return new Triple<IHTMLDocument2, string, bool>(currentFrame.document, frameIdentifier, true);
                }
            }
            

            // Last resort: scan every frame for signs that it is the one the event happened in.
            for (int i = 0; i < numberOfFrames; i++)
            {
                var currentFrame = (IHTMLWindow2)doc.frames.item(i);
                try
                {
                    var frameDocument = GetFrameIHTMLDocument2(currentFrame);
                    if (frameDocument == null)
                        continue;
                    //Try to get the document's active element
                    IHTMLElement activeElement = frameDocument.activeElement;
                    if (activeElement != null)
                    {
                        // A focused element other than BODY is taken to mean this frame has focus.
                        // The tag comparison is case-sensitive.
                        if (activeElement.tagName != "BODY")
                        {
                            logger.Debug("We found the frame by active element, tag name - " + activeElement.tagName + ".");
                            return new Triple<IHTMLDocument2, string, bool>(frameDocument, frameIdentifier, true);    
                        }
                        
                    }

                    //Comparing the query (e.g. ?Id=1) Part of the URI from frame element src with the frame src
                    string queryStringFromTheWantedFrameURI = GetQueryFromURI(frameDocument.url);
                    // The query test runs only when matching by name. For a frame url ending in
                    // "?Id=1", the element's src must contain "?Id=1"; an empty query is never
                    // used.
                    if (frameIdentifierMatchingFunc.Method.Name == "IsFrameNameTheSame" && !string.IsNullOrEmpty(queryStringFromTheWantedFrameURI) && frameElement.getAttribute("src",0).ToString().Contains(queryStringFromTheWantedFrameURI))
                    {
                        return new Triple<IHTMLDocument2, string, bool>(frameDocument, frameIdentifier, true);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Records that at least one frame refused access. This only adds an extra
                    // error log line after the loop.
                    areThereFramesWithUnauthorizedError = true;
                    logger.Warn(string.Format(UnauthorizedFrameAccessMessage, "GetFrameDocument"), ex);
                }
            }
            if (areThereFramesWithUnauthorizedError)
            {
                logger.Error("The wanted frame cannot be accessed doe to IE cross domain security feature");
            }
            logger.Error("Couldn't find the relevant frame, frame identifier: " + frameIdentifier + ".");
            // Nothing matched. The outer document comes back with false, which makes callers build
            // an EventObj marked incomplete.
            return new Triple<IHTMLDocument2, string, bool>(doc, frameIdentifier, false);
        }

        private string GetQueryFromURI(string uriParameter)
        {
            var uri = new Uri(uriParameter);
            // Uri.Query includes the leading '?' and is empty when the url has no query.
            return uri.Query;
        }

        /// <summary>
        /// Reads the frame window's document. If that is denied, it asks the window as a service
        /// provider for its web browser object and returns that browser's Document. Returns null
        /// when both routes fail.
        /// </summary>
        private IHTMLDocument2 GetFrameIHTMLDocument2(IHTMLWindow2 currentFrame)
        {
            try
            {
                // Only UnauthorizedAccessException moves on to the fallback; other exceptions from
                // this read reach the caller.
                return currentFrame.document;
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.Warn(string.Format(UnauthorizedFrameAccessMessage, "GetFrameIHTMLDocument2"), ex);
            }
            
            try
            {
                object ob;
                ((IServiceProvider)currentFrame).QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out ob);        
                
                var wb = (SHDocVw.IWebBrowser2) ob;
                return (IHTMLDocument2)wb.Document;
            }
            catch (Exception ex)
            {
                logger.Warn("Cannot retrieve the frame's document after an UnauthorizedAccessException", ex);
            }
            return null;
        }

        /// <summary>
        /// Compares the frame's pathname plus search (such as "/page.aspx" + "?Id=1") with the src
        /// value, so it matches only when src is written in that same path-and-query form. A denied
        /// read counts as no match.
        /// </summary>
        private static bool IsFrameSrcTheSame(string frameIdentifier, IHTMLWindow2 frame)
        {
            try
            {
                if (frame.location.pathname + frame.location.search == frameIdentifier)
                {
                    return true;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.Warn("One of the frames cannot be accessed due to IE cross domain security feature - IsFrameSrcTheSame ", ex);
            }
            

            return false;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the window name. A denied read counts as no match.
        /// </summary>
        private static bool IsFrameNameTheSame(string frameName, IHTMLWindow2 frame)
        {
            try
            {
                if (frame.name == frameName)
                {
                    return true;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.Warn("One of the frames cannot be accessed due to IE cross domain security feature - IsFrameNameTheSame", ex);
            }
            

            return false;
        }

        /// <summary>
        /// When the title is empty it returns the url's text before the first '?', cut to its first
        /// 199 characters when it is 200 or longer. Any exception on that path gives "New Section".
        /// </summary>
        public string GetDocumentTitle(IHTMLDocument2 doc)
        {
            string title = "";

            //If doc.title is empty, the recording will not work, so we take part of the url (till the first '?')
            if (string.IsNullOrEmpty(doc.title))
            {
                try
                {
                    title = doc.url.Split(new char[] { '?' })[0]; //The title can't be the full URL (including parameters) - too long.
                    
                    //if the url is too long, shorten it, because it will be cut in the calling function and we want to see the end of the URL
                    if (title.Length >= 200)
                    {
                        title = title.Substring(0, 199);
                    }

                    return title;
                }
                catch (Exception err)
                {
                    logger.ErrorException("Web Recorder Faild to get Section Name From URL", err);
                }
                return "New Section";

            }

            return doc.title;
        }

        /// <summary>
        /// return the Rectangle of an IHTMLElement, relative to all screens.
        /// </summary>
        /// <param name="zoomRatio">if the zoom is different of 100% (1), we need to adjust the left and top properties because ClientToScreen doesn't take the zoom ratio into account.</param>
        /// <returns>left = -32000 if the HTML element is in minimized window (document.parentWindow.status = "minimized")</returns>
        public Rectangle GetElementBorderRelativeToAllScreens(IHTMLElement element, POINT activeFrameOffset, IntPtr hwnd, float zoomRatio, out POINT relativeToIeHwndPoint)
        {
            // The bounding rectangle is relative to the element's own frame document, so the
            // accumulated frame offset is added to place it in the top document's client area.
            IHTMLRect rec = ((IHTMLElement2)element).getBoundingClientRect();

            POINT p = new POINT(activeFrameOffset.x + rec.left, activeFrameOffset.y + rec.top);
            int width = rec.right - rec.left;
            int height = rec.bottom - rec.top;

            //If zoom is smaller or larger than 100%, need to modify the left and top.
            if (zoomRatio != 1)
            {
                // For example, with zoomRatio 1.25, a position of 100,40 becomes 125,50 and a
                // width of 80 becomes 100. Math.Round defaults to rounding halves to even, so 2.5
                // becomes 2.
                p.x = (int)Math.Round(((double)p.x) * zoomRatio);
                p.y = (int)Math.Round(((double)p.y) * zoomRatio);
                width = (int)Math.Round(((double)width) * zoomRatio);
                height = (int)Math.Round(((double)height) * zoomRatio);
            }
            // Copied before ClientToScreen changes p, so the out value stays relative to hwnd's
            // client area, zoom included.
            relativeToIeHwndPoint = new POINT(p.x, p.y);
            ExternalImports.ClientToScreen(hwnd, ref p);
            return new Rectangle(p.x, p.y, width, height);
        }

        /// <summary>
        /// Ids of INPUT elements that are not checkboxes and that received a cyvovel value
        /// attribute. An id stays here until a refresh cannot find it in the document it is given,
        /// so ids added from one frame are dropped when a refresh runs on a document that lacks
        /// them.
        /// </summary>
        private List<string> idsOfInputElementsWithCyvovelValue = new List<string>();
        public void AddCyvovelAttribute(IHTMLElement element, string eventStr, IHTMLDocument2 iDoc)
        {
            element.setAttribute(CommonConsts.CYVOVEL_EVENT_INDICATION, eventStr, 1);
            // The refresh runs before this element's id is added, so on the first event for an
            // input its value is written by the lines below, not by the refresh.
            RefreshCyvovelValueAttributes(iDoc);
            if (element.tagName == "INPUT")
            {
                if ((string)element.getAttribute("type", 0) == "checkbox")
                {
                    // A checkbox's checked state is copied to its own attribute, and checkbox ids
                    // are not tracked.
                    element.setAttribute(EventListenerConsts.CYVOVEL_CHECKED, element.getAttribute("checked", 0), 1);
                }
                else
                {
                    string value = (string)element.getAttribute("value", 0);
                    // A null value or the text "undefined" is stored as an empty string.
                    element.setAttribute(EventListenerConsts.CYVOVEL_VALUE, value != null && value != "undefined" ? value : "", 1);
                    // The refresh looks elements up by id, so elements whose id is null are not
                    // tracked, and duplicate ids are skipped.
                    if (element.id != null && !idsOfInputElementsWithCyvovelValue.Contains(element.id))
                    {
                        idsOfInputElementsWithCyvovelValue.Add(element.id);
                    }
                }
            }
        }

        /// <summary>
        /// In the Server side we can't get the latest input value, therefor, when we get too much messages from the client side
        /// (to know the latest value of the input element), we replace it with "cyvovelValue" attribute.
        /// In this function we make sure that all "cyvovelValue" attributes are updated in the DOM with the current value.
        /// </summary>
        public void RefreshCyvovelValueAttributes(IHTMLDocument2 doc)
        {
            // Cast to IHTMLDocument3 to get getElementById, which the tracked ids are looked up
            // with.
            IHTMLDocument3 doc3 = (IHTMLDocument3)doc;
            // Missing ids are collected and removed after the loop, because removing from a List
            // while enumerating it with foreach throws InvalidOperationException.
            var removeIds = new List<string>();
            foreach (string inputId in idsOfInputElementsWithCyvovelValue)
            {
                IHTMLElement inputElement = doc3.getElementById(inputId);

                if (null != inputElement)
                {
                    try
                    {
                        string value = (string)inputElement.getAttribute("value", 0);
                        inputElement.setAttribute(EventListenerConsts.CYVOVEL_VALUE, value != null && value != "undefined" ? value : "", 1);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        logger.Warn(string.Format(UnauthorizedAccessMessage, "RefreshCyvovelValueAttributes"), ex);
                    }
                    catch (Exception ex)
                    {
                        logger.Warn("Exception in GetElementAttribute", ex);
                    }
                }
                else
                {
                    removeIds.Add(inputId);
                }
            }
            foreach (string id in removeIds)
            {
                idsOfInputElementsWithCyvovelValue.Remove(id);
            }
        }

        /// <summary>
        /// Fills the raw event with the page and the element of eventObj; the element carries the
        /// cyvovel event attribute while the page's HTML is read.
        /// </summary>
        public void FillRawEventFromElement(WebRawEvent rawEvent, IHTMLDocument2 doc, EventObj eventObj, string eventString)
        {
            // The document and element come from eventObj, which is the innermost frame, while
            // TabTitle comes from doc, the document the caller passes in.
            IHTMLDocument2 ieDocument = eventObj.HtmlDom;
            IHTMLElement element = eventObj.HtmlElement;
            // The marker is added before outerHTML is read so the captured page HTML shows which
            // element had the event. The finally block removes it even if one of the reads throws.
            AddCyvovelAttribute(element, eventString, ieDocument);
            try
            {
                rawEvent.Url = ieDocument.url;
                rawEvent.TabTitle = GetDocumentTitle(doc);
                rawEvent.HtmlDom = ieDocument.body.outerHTML;
                rawEvent.HtmlDomElement = element.outerHTML;
                rawEvent.DomElementTagName = element.tagName;
                rawEvent.DomElementId = element.id;
                rawEvent.DomElementName = GetElementAttribute(element, "name");
                rawEvent.DomElementText = element.innerText;
                rawEvent.DomElementTitle = element.title;
                rawEvent.DomElementType = GetElementAttribute(element, "type");
                rawEvent.FrameList = eventObj.FrameList;
            }
            finally
            {
                RemoveCyvovelAttribute(element);
            }
        }

        /// <summary>
        /// Removes only the attributes AddCyvovelAttribute sets on this one element. The tracked id
        /// list and the value attributes on other inputs are left in place.
        /// </summary>
        public void RemoveCyvovelAttribute(IHTMLElement element)
        {
            element.removeAttribute(CommonConsts.CYVOVEL_EVENT_INDICATION, 1);
            if (element.tagName == "INPUT")
            {
                if ((string)element.getAttribute("type", 0) == "checkbox")
                {
                    element.removeAttribute(EventListenerConsts.CYVOVEL_CHECKED, 1);
                }
                else
                {
                    element.removeAttribute(EventListenerConsts.CYVOVEL_VALUE, 1);
                }
            }
        }

        /// <summary>
        /// Uses the cyvovel value attribute first, then innerText, then textContent, and returns an
        /// empty string when all of them are missing.
        /// </summary>
        public string GetElementInnerText(IHTMLElement element)
        {
            var innertText = string.Empty;

            var cyvovelValue = element.getAttribute(EventListenerConsts.CYVOVEL_VALUE, 0);
            if (cyvovelValue != null && cyvovelValue.ToString() != string.Empty)
            {
                innertText = cyvovelValue.ToString();
            }
            else if (!string.IsNullOrEmpty(element.innerText))
            {
                innertText = element.innerText;
            }
            else
            {
                innertText = (element.getAttribute("textContent", 0) ?? string.Empty).ToString();
            }

            return innertText;
        }

        /// <summary>
        /// Returns the attribute's text, or an empty string when it is null or when reading it
        /// throws. Access errors are logged as warnings and other errors as errors.
        /// </summary>
        public string GetElementAttribute(IHTMLElement element, string attribute)
        {
            var attributeValue = string.Empty;
            try
            {
                if (element.getAttribute(attribute, 0) != null)
                    attributeValue = element.getAttribute(attribute, 0).ToString();
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.Warn(string.Format(UnauthorizedAccessMessage, "GetElementAttribute"), ex);
            }
            catch (Exception ex)
            {
                logger.Error("Exception in GetElementAttribute", ex);
            }
            
            return attributeValue;
        }
    }
}
