using System;

namespace WeltaRa.ExpressionResolver.Cyvovel
{
    /// <summary>
    /// Options of a comparison in a validation expression, as the playable script carries them.
    /// The player reads none of them.
    /// </summary>
    [Serializable]
    public class ComparisonOptions
    {
    }
}
