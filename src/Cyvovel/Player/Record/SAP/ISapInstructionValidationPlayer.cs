namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a SAP field validation: compares the actual value with the expected one.
    /// </summary>
    public interface ISapInstructionValidationPlayer : ISapInstructionPlayer
    {
    }
}
