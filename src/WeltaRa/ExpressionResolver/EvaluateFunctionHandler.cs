/*
 * Receives a function's name and its NCalc arguments, and reports the function's result through
 * args.
 */
using NCalc;

namespace WeltaRa.ExpressionResolver
{
    public delegate void EvaluateFunctionHandler(string name, FunctionArgs args);
}
