/*
 * SAP validation instruction whose IsValidation override returns true.
 */
namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptSapValidationInstruction : PlayableScriptSapInstruction
    {
        public override bool IsValidation { get { return true; } }
    }
}
