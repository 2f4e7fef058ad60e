namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of SAP tree node instructions.
    /// </summary>
    public interface ISapInstructionTreeNodeSetPlayer : ISapInstructionSetPlayer
    {
    }
}
