/*
 * Declares a callback that receives a parameter name and the NCalc ParameterArgs to fill.
 */
using NCalc;

namespace WeltaRa.ExpressionResolver
{
    public delegate void EvaluateParameterHandler(string name, ParameterArgs args);
}
