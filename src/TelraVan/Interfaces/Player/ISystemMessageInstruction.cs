/*
 * Declares a settable system message type for an instruction.
 */
namespace TelraVan.Interfaces.Player
{
    public interface ISystemMessageInstruction
    {
        SystemMessageType MessageType { get; set; }
    }
}
