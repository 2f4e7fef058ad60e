/*
 * Exception type for evaluation failures, carrying a message and optionally the exception that
 * caused it.
 */
using System;

namespace WeltaRa.ExpressionResolver
{
    public class EvaluationException : ApplicationException
    {
        public EvaluationException(string message):base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying exception available through InnerException.
        /// </summary>
        public EvaluationException(String message, Exception innerException) 
            : base(message, innerException)
        {
        }
    }
}
