/*
 * Declares asynchronous validation and evaluation of expression details, both returning an
 * instruction plugin result and taking a cancellation token.
 */
using TelraVan.Player;
using TelraVan.Player.Expression;
using System.Threading;
using System.Threading.Tasks;

namespace TelraVan.Interfaces
{
    public interface IExpressionEvaluator
    {
        Task<InstructionExecutePluginResult> Validate(ExpressionDetails expressionDetails, CancellationToken token);
        Task<InstructionExecutePluginResult> Evaluate(ExpressionDetails expressionDetails, CancellationToken token);
    }
}
