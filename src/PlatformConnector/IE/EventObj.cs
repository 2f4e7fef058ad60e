using System.Collections.Generic;
using mshtml;
using TelraVan.WebRecorder;

namespace PlatformConnector.IE
{
    /// <summary>
    /// An element found in an Internet Explorer page: the document holding it (a frame's document
    /// when it is inside frames), the frames leading to it, the frames' offset in the top document
    /// and whether the innermost frame's document could be reached.
    /// </summary>
    public class EventObj
    {
        public EventObj(IHTMLDocument2 htmlDom, IHTMLElement htmlElement, List<string> frameList, POINT elementOffset, bool isFrameDocumentFound)
        {
            HtmlDom = htmlDom;
            HtmlElement = htmlElement;
            FrameList = frameList;
            ElementOffset = elementOffset;
            IsFrameDocumentFound = isFrameDocumentFound;
        }

        public string Url { get; set; }
        public IHTMLDocument2 HtmlDom { get; private set; }
        public IHTMLElement HtmlElement { get; private set; }
        public List<string> FrameList { get; private set; }
        public POINT ElementOffset { get; private set; }
        public bool IsFrameDocumentFound { get; private set; }
    }
}
