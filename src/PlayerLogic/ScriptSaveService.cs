/*
 * Ends a playback and hands its result to the recorder manager. CreateFinishPlaybackRequest stops
 * recording first, builds the run result from the pre-save data and wraps it in a finish request.
 * UploadScript then passes that request to FinishTestSync and returns the integers the call
 * yields.
 */
using WeltaRa.PlayerData;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player.ScriptRunResult;
using PlayerLogic.Interfaces;

namespace PlayerLogic
{
    public class ScriptSaveService : IScriptSaveService
    {
        private readonly IRecorderMgr recorderMgr;
        private readonly IRunResultGenerator runResultGenerator;

        public ScriptSaveService(IRecorderMgr recorderMgr, IRunResultGenerator runResultGenerator)
        {
            this.recorderMgr = recorderMgr;
            this.runResultGenerator = runResultGenerator;
        }

        public int[] UploadScript(FinishPlaybackRequest finishPlaybackRequest)
        {
            return recorderMgr.FinishTestSync(finishPlaybackRequest);
        }

        public FinishPlaybackRequest CreateFinishPlaybackRequest(PreSaveData preSaveData)
        {
            recorderMgr.StopRecording(true);
            ScriptRunResult runResult = runResultGenerator.Generate(preSaveData);

            return recorderMgr.CreateFinishPlaybackRequest(runResult);
        }
    }
}
