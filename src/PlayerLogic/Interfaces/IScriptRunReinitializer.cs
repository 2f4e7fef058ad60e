/*
 * Clears run data for the whole script, for one section by index, or for one instruction or step
 * by location.
 */
using TelraVan.Player;

namespace PlayerLogic.Interfaces
{
    public interface IScriptRunReinitializer
    {
        void ResetScriptRunData();

        void ResetRunData(int sectionIndex);

        void ResetInstructionRunData(PlayLocation instructionLocation);

        void ResetStepRunData(PlayLocation stepLocation);
    }
}
