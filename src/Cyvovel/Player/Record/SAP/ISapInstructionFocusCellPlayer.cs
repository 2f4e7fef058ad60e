namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of instructions that set the focus on a SAP table cell.
    /// </summary>
    public interface ISapInstructionFocusCellPlayer : ISapInstructionSetPlayer
    {
    }
}
