/*
 * Flags enum in which None is 1, not 0, so None combines with other flags like any bit.
 */
using System;

namespace WeltaRa.ExpressionResolver
{
    [Flags]
    public enum EvaluateOptions
    {
        None = 1,
        IgnoreCase = 2,
        NoCache = 4,
        IterateParameters = 8,
        RoundAwayFromZero = 16
    }
}
