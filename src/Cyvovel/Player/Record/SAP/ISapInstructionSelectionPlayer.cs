namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of SAP selection instructions (rows, cells and columns of a table).
    /// </summary>
    public interface ISapInstructionSelectionPlayer : ISapInstructionSetPlayer
    {
    }
}
