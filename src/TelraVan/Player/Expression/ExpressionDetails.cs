using TelraVan.Player.PlayableScript;
using WeltaRa.ExpressionResolver.Cyvovel;
using WeltaRa.System;

namespace TelraVan.Player.Expression
{
    /// <summary>
    /// Represents relevant details of the Expression to be converted.
    /// </summary>
    public class ExpressionDetails : PlayableInstructionBaseData
    {
        /// <summary>
        /// Gets or sets the expression to be converted.
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// Gets or sets the ComparisonOptions.
        /// </summary>
        public ComparisonOptions Options { get; set; }

        /// <summary>
        /// Gets or sets the result type of the expression.
        /// </summary>
        public PlayableScriptVariableType ResultType { get; set; }

        /// <summary>
        /// Gets or sets the system settings.
        /// </summary>
        public SystemSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the Cyvovel variables.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> CyvovelVariables { get; set; }
    }
}
