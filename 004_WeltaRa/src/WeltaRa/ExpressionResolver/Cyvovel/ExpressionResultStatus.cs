namespace WeltaRa.ExpressionResolver.Cyvovel
{
    public enum ExpressionResultStatus
    {
        PASSED, FAILED,
        /// <summary>
        /// The name callers test for a failed resolve; the same value as FAILED.
        /// </summary>
        Error = FAILED
    }
}
