namespace WeltaRa.ExpressionResolver.Cyvovel
{
    /// <summary>
    /// Outcome of resolving an expression: its status and, when there is one, the resulting
    /// text (the value when passed, the message for the user when failed).
    /// </summary>
    public class EvaluationResult
    {
        public EvaluationResult(ExpressionResultStatus status) : this(status, null)
        {
        }

        public EvaluationResult(ExpressionResultStatus status, string result)
        {
            Status = status;
            Result = result;
        }

        public ExpressionResultStatus Status { get; private set; }

        public string Result { get; private set; }

        public override string ToString()
        {
            return Status + (Result == null ? string.Empty : ": " + Result);
        }
    }
}
