namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// Plays a recorded SAP operation (button, menu, toolbar, tab, tree or grid).
    /// </summary>
    public interface ISapInstructionOperationPlayer : ISapInstructionPlayer
    {
    }
}
