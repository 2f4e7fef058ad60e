using NLog;
using PlayerLogic.Interfaces.WebPlayer;
using TelraVan.Interfaces;
using TelraVan.WebRecorder;

namespace PlayerLogic.WebPlayer
{
    /// <summary>
    /// Tells the web recorder about the clicks the web player makes, so that a recording running
    /// beside the playback documents them as if the user had clicked. Does nothing while the
    /// recorder is not recording.
    /// </summary>
    public class WebRecorderEventSimulator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IWebRecorder webRecorder;

        public WebRecorderEventSimulator(IWebRecorder webRecorder)
        {
            this.webRecorder = webRecorder;
        }

        /// <summary>
        /// The click point is the element's screen location scaled by the integrator's screen
        /// ratio. isSelect marks a click that opens or picks a select element.
        /// </summary>
        public void SimulateMouseClick(IElementWrapper elementWrapper, IWebAutomationIntegrator webAutomationIntegrator, bool isSelect = false)
        {
            if (webRecorder == null || !webRecorder.IsRecording)
            {
                return;
            }

            var location = elementWrapper.GetLocation();
            double ratio = webAutomationIntegrator.GetScreenRatio();
            var clickPoint = new POINT((int)(location.X * ratio), (int)(location.Y * ratio));
            Logger.Info("Simulating web recorder mouse click at " + clickPoint.x + "," + clickPoint.y);
            webRecorder.SimulateMouseClick(clickPoint, isSelect);
        }
    }
}
