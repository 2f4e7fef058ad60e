namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a recorded SAP input: writes the value into its field.
    /// </summary>
    public interface ISapInstructionInputPlayer : ISapInstructionPlayer
    {
    }
}
