/*
 * A thin facade for external player actions: bringing the player to the front for the current
 * script's plugin types, and reporting a defect. Each call is forwarded to an injected
 * collaborator with no added logic.
 */
using WeltaRa.Data;
using TelraVan.Interfaces.Recorder;
using PlayerLogic.Interfaces;

namespace PlayerLogic
{
    public class PlayerExternalActions : IPlayerExternalActions
    {
        private readonly IPlayRunner playRunner;
        private readonly IScriptAccessor scriptAccessor;
        private readonly IRecorderMgr recorderMgrWrapper;
        private readonly PlayerDefectReporter defectReporter;

        public PlayerExternalActions(IPlayRunner playRunner, IScriptAccessor scriptAccessor,
                                     IRecorderMgr recorderMgrWrapper, PlayerDefectReporter defectReporter)
        {
            this.playRunner = playRunner;
            this.scriptAccessor = scriptAccessor;
            this.recorderMgrWrapper = recorderMgrWrapper;
            this.defectReporter = defectReporter;
        }

        public void BringToFront()
        {
            // Plugin types are read from the script accessor at call time, so they reflect the
            // script currently loaded.
            playRunner.BringToFront(scriptAccessor.GetPluginTypes());
        }

        public void ReportDefect(DefectData defect)
        {
            defectReporter.ReportDefect(defect);
        }
    }
}
