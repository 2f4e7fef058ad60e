namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a SAP system message validation: compares the message shown with the expected one.
    /// </summary>
    public interface ISapInstructionSystemMessageValidationPlayer : ISapInstructionPlayer
    {
    }
}
