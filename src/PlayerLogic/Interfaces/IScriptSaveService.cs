/*
 * Builds a FinishPlaybackRequest from PreSaveData; UploadScript takes such a request and returns
 * an int array.
 */
using WeltaRa.PlayerData;
using TelraVan.Player.ScriptRunResult;

namespace PlayerLogic.Interfaces
{
    public interface IScriptSaveService
    {
        int[] UploadScript(FinishPlaybackRequest finishPlaybackRequest);

        FinishPlaybackRequest CreateFinishPlaybackRequest(PreSaveData preSaveData);
    }
}
