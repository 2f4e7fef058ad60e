/*
 * Operators a binary expression node can hold: logical, comparison, arithmetic, bitwise and shift,
 * with Unknown last. And is 0, so an unset value reads as And, not Unknown.
 */
namespace WeltaRa.ExpressionResolver.Domain
{
    public enum BinaryExpressionType
    {
        And,
        Or,
        NotEqual,
        LesserOrEqual,
        GreaterOrEqual,
        Lesser,
        Greater,
        Equal,
        Minus,
        Plus,
        Modulo,
        Div,
        Times,
        BitwiseOr,
        BitwiseAnd,
        BitwiseXOr,
        LeftShift,
        RightShift,
        Unknown
    }
}
