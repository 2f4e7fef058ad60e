/*
 * Adds a flag telling the caller whether to skip the following instruction; the status goes to the
 * base constructor and UserMessage stays null.
 */
using WeltaRa.Data.Enums;

namespace TelraVan.Player
{
    public class InstructionExecuteSkipNextInstructionCommandPluginResult : InstructionExecutePluginResult
    {
        public InstructionExecuteSkipNextInstructionCommandPluginResult(InstructionRunStatus status, bool skipNextInstruction)
            : base(status)
        {
            SkipNextInstruction = skipNextInstruction;
        }

        public bool SkipNextInstruction { get; set; }
    }
}
