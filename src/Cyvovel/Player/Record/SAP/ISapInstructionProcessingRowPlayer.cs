namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of instructions on a processed SAP table row.
    /// </summary>
    public interface ISapInstructionProcessingRowPlayer : ISapInstructionSetPlayer
    {
    }
}
