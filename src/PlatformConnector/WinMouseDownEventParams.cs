using System;
using System.Windows.Forms;
using Cyvovel.Model;
using TelraVan.WebRecorder;

namespace PlatformConnector
{
    /// <summary>
    /// A mouse down (or scroll) event as the hook saw it, with the screenshot taken for it.
    /// </summary>
    public class WinMouseDownEventParams
    {
        public GuiThreadInfo GuiThreadInfo { get; set; }
        public string EventString { get; set; }
        public Screen ActiveScreen { get; set; }
        public Screenshot CapturedScreenshot { get; set; }
        public POINT AbsolutePoint { get; set; }
        public DateTime EventElapsedTimeBeginTime { get; set; }
        public string WinEventIdentifier { get; set; }
        public bool IsLastEventOutsideBrowser { get; set; }
        public bool IsPlayerSimulatedEvent { get; set; }
        public bool IsSimulatedPlayerSelectEvent { get; set; }
        public bool IsScrollEvent { get; set; }
    }
}
