/*
 * Resolves one script instruction into the expression resolver's EvaluationResult.
 */
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces
{
    public interface IVariablesResolver
    {
        WeltaRa.ExpressionResolver.Cyvovel.EvaluationResult Resolve(PlayableScriptBaseInstruction instruction);
    }
}
