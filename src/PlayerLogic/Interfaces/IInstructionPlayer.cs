using TelraVan.Player.PlayableScript;
using PlayerLogic.DataTypes;

namespace PlayerLogic.Interfaces
{
    /// <summary>
    /// responsible to play an instruction
    /// </summary>
    public interface IInstructionPlayer
    {
        /// <summary>
        /// Returns the completed result for a single instruction, including its status and its
        /// location.
        /// </summary>
        InstructionRunCompletedResult Play(PlayableScriptBaseInstruction instruction);
    }
}
