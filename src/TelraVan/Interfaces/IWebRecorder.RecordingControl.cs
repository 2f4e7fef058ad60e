using System.Collections.ObjectModel;
using WeltaRa.Data.Enums;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
namespace TelraVan.Interfaces
{
    /// <summary>
    /// IWebRecorder interface. 
    /// </summary>
    public partial interface IWebRecorder
    {
        /// <summary>
        /// Start the web recorder.
        /// </summary>
        void Start();

        /// <summary>
        /// resumes recoriding.
        /// </summary>
        void Resume();

        /// <summary>
        /// stops recording.
        /// </summary>
        /// <param name="keepRecord">if set to <c>true</c> keept record data.</param>
        /// <param name="isGenerateStopEvent">if set to <c>true</c> generate a stop event.</param>
        void Stop(bool keepRecord, bool isGenerateStopEvent);

        /// <summary>
        /// Simulates the mouse click.
        /// </summary>
        /// <param name="clickPoint">Simulated click point.</param>
        /// <param name="isSelectSimulatedEvent">Is the current click point relates to a select element in SAP</param>
        void SimulateMouseClick(POINT clickPoint, bool isSelectSimulatedEvent = false);

        /// <summary>
        /// Simulates the keyboard press.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        /// <param name="relativeToScreenElementPoint">The relative to screen element point.</param>
        void SimulateKeyboardPress(uint keyCode, POINT relativeToScreenElementPoint);
       
        /// <summary>
        /// Checks if the Chrome Exteansion was added and if it's running.
        /// </summary>
        ChromeExtensionStatus validateChromeExtensionStatus();
       
        /// <summary>
        /// Each list raises change notifications, so replacing the whole collection through the
        /// setter bypasses handlers attached to the previous instance.
        /// </summary>
        ObservableCollection<string> EvidenceList { get; set; }
        ObservableCollection<string> RuleFileName { get; set; }
        ObservableCollection<string> UsedRule { get; set; }
    }
}
