namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a SAP table cell validation.
    /// </summary>
    public interface ISapInstructionValidationCellPlayer : ISapInstructionPlayer
    {
    }
}
