namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays the selection of a SAP tree item.
    /// </summary>
    public interface ISapInstructionTreeSelectedItemPlayer : ISapInstructionPlayer
    {
    }
}
