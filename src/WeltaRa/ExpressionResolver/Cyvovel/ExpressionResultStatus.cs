/*
 * Two-valued outcome of evaluating an expression: passed or failed.
 */
namespace WeltaRa.ExpressionResolver.Cyvovel
{
    public enum ExpressionResultStatus
    {
        PASSED, FAILED
    }
}
