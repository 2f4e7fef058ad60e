namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of SAP tab instructions.
    /// </summary>
    public interface ISapInstructionTabPlayer : ISapInstructionSetPlayer
    {
    }
}
