using System.Collections.Generic;

namespace EventListener.Common.ChromeExtension
{
    /// <summary>
    /// Details of a browser event as the Chrome extension reports them (JSON): the page, its DOM,
    /// the frames leading to the element, the element itself and a screenshot (base64).
    /// </summary>
    public class ChromeEventDetails
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string DomOuterHtml { get; set; }
        public List<string> FramesList { get; set; }
        public ChromeElementDetails Element { get; set; }
        public string Screenshot { get; set; }
        public bool IsPlaywrightSourced { get; set; }
    }

    /// <summary>
    /// The element an event happened on.
    /// </summary>
    public class ChromeElementDetails
    {
        public string OuterHTML { get; set; }
        public string TagName { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string InnerText { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
