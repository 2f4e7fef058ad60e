using System;

namespace Cyvovel.UniversalDocumenter.UALogger
{
    /// <summary>
    /// The hook event a raw user action was made from: the Windows message, the virtual key,
    /// the point on the screen and the window and process it went to.
    /// </summary>
    [Serializable]
    public class RawEventDetails
    {
        public string EventName { get; set; }
        public int VkCode { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public long WindowHandle { get; set; }
        public int ProcessId { get; set; }
    }
}
