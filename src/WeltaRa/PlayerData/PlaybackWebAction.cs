namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A recorded web action of a step and the DOM element it acted on.
    /// </summary>
    public class PlaybackWebAction
    {
        public int ActionOrder { get; set; }

        /// <summary>
        /// Order shown to the user; null when not set.
        /// </summary>
        public int? DisplayOrder { get; set; }

        public string BrowserType { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The frames leading to the element, as recorded.
        /// </summary>
        public string Iframes { get; set; }

        public string NavigationUrl { get; set; }

        public string SelectedValue { get; set; }

        public string DomBrowserHwnd { get; set; }

        /// <summary>
        /// The page's HTML, zipped.
        /// </summary>
        public byte[] DomHtmlZip { get; set; }

        public bool IsIgnoreRule { get; set; }

        public bool IsWebNavigation { get; set; }

        public PlaybackWebActionElement DomElement { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The recorded value once Value was replaced for the run; null while it was not.
        /// </summary>
        public string OriginalValue { get; set; }

        public TestStep TestStep { get; set; }
    }

    /// <summary>
    /// The DOM element of a web action.
    /// </summary>
    public class PlaybackWebActionElement
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string XPath { get; set; }

        public string TagName { get; set; }

        public string Type { get; set; }

        public string Html { get; set; }
    }
}
