/*
 * Exception type with an optional message and no data beyond the base Exception.
 */
using System;

namespace Cyvovel.Player.Record
{
    public class InitializationException : Exception
    {
        public InitializationException()
        {
        }

        public InitializationException(string message)
            : base(message)
        {
        }
    }
}
