/*
 * Contract that builds a ScriptRunResult from PreSaveData.
 */
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using TelraVan.Player;
using TelraVan.Player.ScriptRunResult;

namespace PlayerLogic.Interfaces
{
    public interface IRunResultGenerator
    {
        ScriptRunResult Generate(PreSaveData preSaveData);
    }
}
