namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Plays a set of SAP row validations: finds the recorded row in its table. Implemented by the
    /// Player (Cyvovel.Player.Record.SAP.SapInstructionValidationRowPlayer), which plays it as one
    /// of its SAP instruction set players.
    /// </summary>
    public interface ISapInstructionValidationRowPlayer : Cyvovel.Player.Record.SAP.ISapInstructionSetPlayer
    {
    }
}
