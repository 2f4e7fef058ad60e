namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a set of SAP grid column selections.
    /// </summary>
    public interface ISapInstructionGridSelectColumnPlayer : ISapInstructionSetPlayer
    {
    }
}
