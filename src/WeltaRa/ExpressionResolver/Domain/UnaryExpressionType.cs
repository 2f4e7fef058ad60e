/*
 * Unary operators: logical not, numeric negation and bitwise complement.
 */
namespace WeltaRa.ExpressionResolver.Domain
{
    public enum UnaryExpressionType
    {
        Not,
        Negate,
        BitwiseNot
    }
}
