/*
 * Exception type carrying a message and optionally the exception that caused it; both constructors
 * pass their arguments unchanged to System.Exception.
 */
using System;
namespace Cyvovel.Player.SapGui
{
    /// <summary>
    /// Summary description for SapInstructionPlayerException.
    /// </summary>
    public class SapInstructionPlayerException : Exception
    {
        public SapInstructionPlayerException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// The causing exception stays reachable through InnerException, so its details and stack
        /// trace are not lost.
        /// </summary>
        public SapInstructionPlayerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
