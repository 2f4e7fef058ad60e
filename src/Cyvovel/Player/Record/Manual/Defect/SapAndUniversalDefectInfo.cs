/*
 * Passes each defect request to one of two IDefectInfo instances, choosing again on every call
 * from the recorder's current state. A description and a capture for the same report can therefore
 * come from different sources if that state changes between the two calls.
 */
using TelraVan.Recorder.Manual;

namespace Cyvovel.Player.Record.Manual.Defect
{
    public class SapAndUniversalDefectInfo : IDefectInfo
    {
        private readonly IDefectInfo sapDefectInfo;
        private readonly IDefectInfo universalDefectInfo;

        public SapAndUniversalDefectInfo(IDefectInfo sapDefectInfo, IDefectInfo universalDefectInfo)
        {
            this.sapDefectInfo = sapDefectInfo;
            this.universalDefectInfo = universalDefectInfo;
        }

        public override string GetDefectDescription()
        {
            return getDefectInfo().GetDefectDescription();
        }

        public override string CaptureFromDefect()
        {
            return getDefectInfo().CaptureFromDefect();
        }

        /// <summary>
        /// When universal recording is paused, the SAP instance is used; otherwise the universal
        /// one is used.
        /// </summary>
        private IDefectInfo getDefectInfo()
        {
            if (RecorderMgr.getInstance().IsUniversalRecordingPaused())
            {
                return sapDefectInfo;
            }
            return universalDefectInfo;
        }
    }
}
