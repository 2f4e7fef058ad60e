/*
 * Declares an instruction that carries a settable system message type.
 */
namespace TelraVan.Interfaces.Player
{
    public interface ISystemMessageInstruction
    {
        SystemMessageType MessageType { get; set; }
    }
}
