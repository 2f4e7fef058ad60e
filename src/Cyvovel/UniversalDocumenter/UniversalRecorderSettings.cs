using System.Windows.Forms;
using TelraVan;
using WeltaRa.Utils.Image;

namespace Cyvovel.UniversalDocumenter
{
    /// <summary>
    /// What the universal recorder records: the screen it captures, whether the windows of
    /// Internet Explorer and Chrome are recorded too (the web recorder records them otherwise),
    /// and the black/white list state chosen for the recording.
    /// </summary>
    public class UniversalRecorderSettings
    {
        private readonly SingleScreenImageCaptureLogic.ScreenHolder recordedScreenHolder = new SingleScreenImageCaptureLogic.ScreenHolder();

        /// <summary>
        /// Shared with the screen marker and the defect capture, so they follow a change of the
        /// recorded screen.
        /// </summary>
        public SingleScreenImageCaptureLogic.ScreenHolder RecordedScreenHolder
        {
            get { return recordedScreenHolder; }
        }

        public Screen RecordedScreen
        {
            get { return recordedScreenHolder.Screen; }
            set { recordedScreenHolder.Screen = value; }
        }

        public bool ShouldRecordIE { get; set; }

        public bool ShouldRecordChrome { get; set; }

        public UniversalRecorderBlackWhiteState BlackWhiteState { get; set; }
    }
}
