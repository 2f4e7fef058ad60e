namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a SAP screen instruction: checks that the expected screen is shown.
    /// </summary>
    public interface ISapInstructionScreenPlayer : ISapInstructionPlayer
    {
    }
}
