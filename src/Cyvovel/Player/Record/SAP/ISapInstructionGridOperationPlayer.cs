namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of SAP grid operations.
    /// </summary>
    public interface ISapInstructionGridOperationPlayer : ISapInstructionSetPlayer
    {
    }
}
